/*
 * Runs Tenzi against a 60 second limit: the timer advances from the first shake or lock, reaching
 * 60 s ends the round as a failure, and ten matching locked dice end it as a success. score
 * records the outcome for DidSucceed, and GetFinalScore pays out the player's gamble by finish
 * time.
 */
using UnityEngine;

public class TimedTenziRules : RuleSet
{	
	public bool gameOver = false;
	private static float maxTime = 60f;
	
	/// <summary>
	/// -1 means the round failed or is not yet won; CheckRules sets 0 on a win.
	/// </summary>
	private int score = -1;
	
	public override void StartWithRules ()
	{	
		currentTime = 0;		
	}
	
	public override void ResetRules (GameplayState a_gameplayState)
	{
		base.ResetRules(a_gameplayState);
		
		a_gameplayState.HideModeInfo();
		
		currentTime = 0;
	}
	
	public override bool DidSucceed ()
	{
		return score >= 0;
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
		
		if (currentTime <= 60)
		{
			updateTime();
			
			a_gameplayState.publicTimer.text = "" + string.Format("{0:0.000}",currentTime);
			
			// Returning true here ends the round, as a win does, but score -1 makes DidSucceed
			// report failure.
			if (currentTime >= 60)
			{
				gameOver = true;
				score = -1;
				
				return true;
			}
			
			if (a_diceSet.savedDice.Count < 10 || a_diceSet.savedDice[0] == null)
			{
				a_gameplayState.OnHideTenzi();
				return false;
			}
			
			Debug.Log("10 DICE FOUND IN RULES");
					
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
			
			Debug.Log("ALL RULES CLEAR!");
			
			score = 0;
			return true;
		}
		else
		{
			gameOver = true;
		}
		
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
	
	public override int GetFinalScore ()
	{
		int finalScore = 0;
				
		float fin = GetFinalTime();

		if (fin < 10)
		{
			// Pays a multiple of the gamble by time tier: with a gamble of 10, a 15 s finish pays
			// 30 and a 45 s finish pays 5, since integer division rounds down.
			finalScore = GameSettings.instance.gamble * 11;
		}
		else if (fin < 20)
		{
			finalScore = GameSettings.instance.gamble * 3;
		}
		else if (fin < 30)
		{
			finalScore = GameSettings.instance.gamble * 2;
		}
		else if (fin < 40)
		{
			finalScore = GameSettings.instance.gamble;
		}
		else if (fin < 60)
		{
			finalScore = GameSettings.instance.gamble / 2;
		}
		else
		{
			finalScore = 0;
		}
		
		return finalScore;
	}
}
