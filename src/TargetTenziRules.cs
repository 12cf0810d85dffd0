/*
 * Runs the Target Tenzi rules: a reset picks a random face and shows it, and a check succeeds once
 * ten locked dice all show that face. The timer runs from the first shake or lock.
 */
using UnityEngine;

public class TargetTenziRules : RuleSet
{
	private DiceTarget diceTarget;
	private int target;
	private bool gameOver = false;
	
	public int score = 0;
	
	public override void StartWithRules ()
	{
		gameOver = false;
	}
	
	public override void ResetRules (GameplayState a_gameplayState)
	{
		base.ResetRules(a_gameplayState);
		
		a_gameplayState.ShowModeInfo();
		
		// Drawn from 0 to 5 as a material index, then raised by one to the face value from 1 to 6
		// that CheckRules compares.
		target = Random.Range(0,6);	

		gameOver = false;
		a_gameplayState.diceTarget.SetTarget(target);
		
		target++;
	}
	
	public override bool CheckRules (GameplayState a_gameplayState,DiceSet a_diceSet)
	{
		// Before the first shake or lock, the timer shows zero and does not advance.
		if (currentTime == 0 && a_gameplayState.shakeId < 1 && a_diceSet.savedDice.Count == 0)
		{
			a_gameplayState.publicTimer.text = string.Format("{0:0.000}",currentTime);

			if (a_gameplayState.warningPulse.allowLoopInjection)
				a_gameplayState.warningPulse.StopPulse();
		
			return false;
		}
		
		base.updateTime();

		a_gameplayState.publicTimer.text = string.Format("{0:0.000}",currentTime);
		
		if (a_diceSet.savedDice.Count < 10)
		{
			a_gameplayState.OnHideTenzi();
			return false;
		}
		
		// Only the first ten saved dice are checked.
		for (int i=0;i < 10;i++)
		{
			if (a_diceSet.savedDice[i] == null) //easy fix to a small bug
			{
				a_gameplayState.OnHideTenzi();
				return false;
			} 
			else if (a_diceSet.savedDice[i].GetNumber() != target)
			{
				a_gameplayState.OnHideTenzi();
				return false;
			} 
		}
		
		Debug.Log("ALL RULES CLEAR!");
		
		a_gameplayState.OnShowTenzi();
		
		return true;
	}
	
	public override bool IsGameOver ()
	{
		return gameOver;
	}
	
	public override float GetFinalTime ()
	{
		return currentTime;
	}
}
