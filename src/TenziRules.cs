/*
 * Runs the Tenzi rules: once ten dice are locked, the round is won when all of them show the same
 * face as the first locked die. The timer runs from the first shake or lock, and the dice are
 * shown on the first timed call.
 */
using UnityEngine;

public class TenziRules : RuleSet
{
	private bool gameOver = false;
	
	public int score = 0;
	
	public override void StartWithRules ()
	{
		base.StartWithRules();
		
		gameOver = false;
		
		currentTime = 0;
	}
	
	public override float GetFinalTime ()
	{
		return currentTime;
	}

	public override void ResetRules (GameplayState a_gameplayState)
	{
		base.ResetRules(a_gameplayState);
		
		a_gameplayState.HideModeInfo();
		
		gameOver = false;
		currentTime = 0;
	}
	
	public override bool CheckRules (GameplayState a_gameplayState,DiceSet a_diceSet)
	{
		if (currentTime == 0 && a_gameplayState.shakeId < 1 && a_diceSet.savedDice.Count == 0)
		{
			a_gameplayState.publicTimer.text = string.Format("{0:0.000}",currentTime);

			if (a_gameplayState.warningPulse.allowLoopInjection)
				a_gameplayState.warningPulse.StopPulse();
		
			return false;
		}
		
		// currentTime is still zero only on the first call past the idle check, so the dice appear
		// as the round starts.
		if (currentTime == 0)
			a_diceSet.ShowDice();
		
		base.updateTime();

		a_gameplayState.publicTimer.text = string.Format("{0:0.000}",currentTime);
		
		if (a_diceSet.savedDice.Count < 10 || a_diceSet.savedDice[0] == null)
		{
			a_gameplayState.OnHideTenzi();
			return false;
		}
		
		// The first locked die sets the face that the other nine must match.
		int target = a_diceSet.savedDice[0].GetNumber();
		
		for (int i=1;i < 10;i++)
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
		
		return true;
	}
	
	public override bool IsGameOver ()
	{
		return gameOver;
	}
}
