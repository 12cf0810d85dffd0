/*
 * Base for the game modes. It holds the round timer, which updateTime advances by the real time
 * elapsed since its previous call, and the default scoring by finish time. ResetRules zeros the
 * counters and recalibrates the baseline, so time before the round is not counted.
 */
using UnityEngine;

public class RuleSet : MonoBehaviour
{
	private int lastSelected = -1;
	private int lastShakeId = 0;
	private int repeat = 0;

	protected float timeAtLastDelta;
	protected float currentTime;
	
	//to be on the normal game timer
	[HideInInspector]
	public int extraPoints = 0;
	
	public virtual void StartWithRules ()
	{
	}

	public virtual bool DidSucceed ()
	{
		return true;
	}

	public virtual void ResetRules (GameplayState a_gameplayState)
	{
		currentTime = 0;
		extraPoints = 0;
		lastShakeId = 0;
		
		a_gameplayState.shakeId = 0;
		
		Recalibrate();
	}
	
	public virtual bool CheckRules (GameplayState a_gameplayState,DiceSet a_diceSet)
	{
		return false;
	}
	
	public virtual bool IsGameOver ()
	{
		return false;
	}
	
	public virtual bool AllowDiceClick ()
	{
		return true;
	}

	public virtual float GetFinalTime ()
	{
		return 0f;
	}
	
	/// <summary>
	/// Scores by time tier: a 15.2 s finish scores 20, and one of 60 s or more scores 1.
	/// </summary>
	public virtual int GetFinalScore ()
	{
		int finalScore = extraPoints;
		
		if (currentTime < 10)
		{
			return 40;
		}
		else if (currentTime < 20)
		{
			return 20;
		}
		else if (currentTime < 30)
		{
			return 10;
		}
		else if (currentTime < 40)
		{
			return 5;
		}
		else if (currentTime < 60)
		{
			return 3;
		}
		else
		{
			return 1;
		}
	}
	
	public int GetRolls ()
	{
		return lastShakeId;
	}
	
	public void Recalibrate ()
	{
		timeAtLastDelta = Time.realtimeSinceStartup;
	}
	
	public virtual void updateTimeReverse ()
	{
		if (timeAtLastDelta > 0)
			currentTime -= Time.realtimeSinceStartup - timeAtLastDelta;
			
		timeAtLastDelta = Time.realtimeSinceStartup;
	}
	
	public virtual void updateTime ()
	{
		// Real time ignores the time scale; when no baseline has been recorded yet, the first call
		// only records one.
		if (timeAtLastDelta > 0)
			currentTime += Time.realtimeSinceStartup - timeAtLastDelta;
			
		timeAtLastDelta = Time.realtimeSinceStartup;
	}
	
	public virtual void PostClick (Dice a_dice,GameplayState a_gameplayState)
	{
		// A new shake restarts the run count and updates lastShakeId, which GetRolls reports;
		// picking 4, 4, then 2 in one shake leaves repeat at 1, 2, then 1.
		if (a_gameplayState.shakeId != lastShakeId)
		{
			lastShakeId = a_gameplayState.shakeId;
			
			lastSelected = -1;
			
			repeat = 0;
		}
		
		int curNumber = a_dice.GetCurrentNumber();
		
		if (lastSelected == curNumber)
		{
			repeat++;
		}
		else
		{
			repeat = 1;
			lastSelected = curNumber;
		}
	}
}
