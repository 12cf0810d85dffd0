/*
 * Runs the Splitzi rules: the timer advances from the first shake or lock, and the round is won
 * when the ten locked dice show exactly two numbers, five of each.
 */
using UnityEngine;

public class SplitziRules : RuleSet
{
	public int score = 0;

	private int[] typeCounts = new int[6]; //for lack of a better word
	
	public override void StartWithRules ()
	{
		base.StartWithRules();
		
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
		
		base.updateTime();

		a_gameplayState.publicTimer.text = string.Format("{0:0.000}",currentTime);
		
		if (a_diceSet.savedDice.Count < 10)
		{
			a_gameplayState.OnHideTenzi();
			return false;
		}
		
		// The counts are reset on every call, since the saved dice can change between calls.
		typeCounts[0] =
		typeCounts[1] =
		typeCounts[2] =
		typeCounts[3] =
		typeCounts[4] =
		typeCounts[5] = 0;
	
		int typesCounted = 0;
	
		for (int i=0;i < 10;i++)
		{
			// Ten dice with at most two numbers and at most five of each must split five and five.
			// Six 3s fail at the sixth 3, and 1, 2, 3 fail at the third distinct number.
			if (++typeCounts[a_diceSet.savedDice[i].GetNumber()-1] > 5)
			{
				a_gameplayState.OnHideTenzi();
				return false;
			}
			
			if (typeCounts[a_diceSet.savedDice[i].GetNumber()-1] == 1)
				typesCounted++;
				
			if (typesCounted > 2)
			{
				a_gameplayState.OnHideTenzi();
				return false;
			}
		}
		
		a_gameplayState.OnShowTenzi();
		
		return true;
	}
	
	public override bool IsGameOver ()
	{
		return false;
	}
}
