/*
 * Runs the Addzi rules: each reset picks a target sum, and each CheckRules call advances the
 * shared RuleSet timer and totals the faces of the locked dice. It reports success once all ten
 * dice are locked and their faces add up to the target.
 */
using UnityEngine;

public class AddziRules : RuleSet
{
	public bool gameOver = false;
	public int targetScore;
	
	public override void StartWithRules ()
	{
		currentTime = 0;
	}
	
	public override bool AllowDiceClick ()
	{
		return true;
	}
	
	public override void ResetRules (GameplayState a_gameplayState)
	{
		base.ResetRules(a_gameplayState);
		
		Debug.Log("**** RESETTING ADDZI *****");
		
		currentTime = 0;
		
		a_gameplayState.ShowModeInfo();
		
		// The int overload leaves out its upper bound, so the target runs from 10 to 60, the full
		// range that ten six-sided dice can sum to.
		targetScore = (int)Random.Range(10,61);
		
		a_gameplayState.diceTarget.addziCurrentText.text = "0";
		a_gameplayState.diceTarget.addziTargetText.text = "Target: " + targetScore;
	}
	
	public override bool CheckRules (GameplayState a_gameplayState,DiceSet a_diceSet)
	{
		// Until the first shake or lock, the timer shows zero and does not advance.
		if (currentTime == 0 && a_gameplayState.shakeId < 1 && a_diceSet.savedDice.Count == 0)
		{
			a_gameplayState.publicTimer.text = string.Format("{0:0.000}",currentTime);
			
			if (a_gameplayState.warningPulse.allowLoopInjection)
				a_gameplayState.warningPulse.StopPulse();
			
			return false;
		}
		
		if (currentTime == 0)
			a_diceSet.ShowDice();
		
		base.updateTime();
		
		a_gameplayState.publicTimer.text = "" + string.Format("{0:0.000}",currentTime);
		
		int sum = 0;
			
		for (int i=0;i < a_diceSet.savedDice.Count;i++)
		{
			sum += a_diceSet.savedDice[i].GetNumber();
		}
		
		a_gameplayState.diceTarget.addziCurrentText.text = "Current: " + sum;
		
		if (a_diceSet.savedDice.Count < 10)
			return false;
		
		if (sum != targetScore)
			return false;
		
		return true;
	}
	
	public override bool IsGameOver ()
	{
		return false;
	}
	
	public override float GetFinalTime ()
	{
		return currentTime;
	}
}
