/*
 * Keeps the dice in two lists, rolling ones in activeDice and locked ones in savedDice, plus a
 * ten-slot tank that gives each locked die its place. A click moves a die between the lists and
 * the slots, and Reset returns every die to rolling but hidden. RollAllDiceManual counts each
 * shake in gameplayState.shakeId, which the rule sets read to start their timers.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiceSet : MonoBehaviour
{
	public GameplayState gameplayState;
	
	public List<Dice> activeDice = new List<Dice>();
	public List<Dice> savedDice = new List<Dice>();
	
	public float baseTorque = 10;
	
	private int lastClickedDice = -1;
	private int clickedCounter = 0;
	
	// a dice is "active" when rolling
	// "inactive" when held in holder
	
	private Dice[] holdingTank = new Dice[10];
	public ForceMode forceMode;
	public Transform[] holdingTankPositions;
	
	public Vector3[] numberRotations = new Vector3[6];
	
	private void Start ()
	{
		
	}
	
	public void HideActiveDice()
	{
		// Rolling dice are frozen and moved 1000 units along their own z axis, out of view, rather
		// than deactivated.
		lastClickedDice = 0;
		clickedCounter = 0;
		
		foreach(Dice d in activeDice)
		{
			d.gameObject.rigidbody.isKinematic = true;
			d.gameObject.transform.Translate(0,0,1000f);
		}
	}
	
	public void HideDice()
	{
		if (rdts != null)
		{
			rdts.renderer.enabled = true;	
		}
	
		foreach(Dice d in activeDice)
		{
			d.gameObject.SetActiveRecursively(false);
		}
		
		foreach(Dice d in savedDice)
		{
			d.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void ShowDice()
	{
		if (rdts != null)
		{
			gameplayState.SetModeName();
		}
		
		foreach(Dice d in activeDice)
		{
			d.gameObject.SetActiveRecursively(true);
		}
	}
	
	public void Reset()
	{
		// Empties the tank, returns every locked die to the rolling list and then deactivates them
		// all; AddziRules and TenziRules show them again when their timer first advances.
		for (int i=0;i < holdingTank.Length;i++)
		{
			holdingTank[i] = null;	
		}
		
		foreach(Dice d in savedDice)
		{
			activeDice.Add(d);	
		}
		
		savedDice.Clear();
		
		foreach(Dice d in activeDice)
		{
			d.parentSet = this;

			// Start runs here on the first reset, so the die's cached components and original
			// transform exist before Reset uses them.
			if (!d.isReady())
				d.Start();
			else
				d.Reset();
				
			d.animationActive = false;
			d.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void OnDiceClick (Dice a_dice)
	{
			if (savedDice.Contains(a_dice))
			{
				UnlockDice(a_dice);
			}
			else
			{
				int n = a_dice.GetCurrentNumber();
				
				if (n != -1)
				{
					LockDice(a_dice);
					NAudioController.instance.PlayAudio(NGameController.instance.currentScene.extraSounds[7],NAudioController.SoundStreamType.Fx,false);
				}
				else
				{
					NAudioController.instance.PlayAudio(NGameController.instance.currentScene.extraSounds[8],NAudioController.SoundStreamType.Fx,false);
				}
			}
	}
	
	public void RollAllDiceShake(float a_x,float a_y,float a_z)
	{
		Debug.Log("DICE ROLL (RollAllDiceShake)");
		
		foreach(Dice d in activeDice)
		{
			d.Roll(a_x,a_y,a_z,ForceMode.Acceleration);	
		}
	}
	
	public void RollAllDiceManual()
	{
		// Only manual rolls are counted; RollAllDiceShake leaves shakeId unchanged.
		gameplayState.shakeId++;
		
		foreach(Dice d in activeDice)
		{
			// Random.Range on ints leaves out its upper bound, so the multiplier runs from 1 to 4,
			// rollType from 0 to 2 and mm is 2 or 3; with baseTorque 10, torq is about 1.43.
			float multiplierMultiplier = 1 * (Random.Range(1,5));
			float torq = baseTorque / 7;
			
			int rollType = Random.Range(0,3);
			
			switch(rollType)
			{
				case 0:
					d.Roll(((torq / 2) * multiplierMultiplier),torq,torq,forceMode);
					break;
				case 1:
					d.Roll(torq,torq,((torq / 2) * multiplierMultiplier),forceMode);		
					break;
				default:
					float mm = 1 * (Random.Range(2,4));
					d.Roll((torq * mm),torq / 2,((torq / 2) * mm),forceMode);		
					break;
			}
		}
	}
	
	public void StopAllSounds()
	{
		foreach(Dice d in activeDice)
		{
			d.StopRollSound();
		}
		
		foreach(Dice d in savedDice)
		{
			d.StopRollSound();
		}
	}
	
	private void LockDice (Dice a_dice)
	{
		a_dice.rigidbody.isKinematic = true;
		a_dice.rigidbody.detectCollisions = false;
		
		for (int i=0;i < holdingTank.Length;i++)
		{
			// Takes the first free slot, and the index stored in holding lets UnlockDice clear
			// that slot later.
			if (holdingTank[i] == null)
			{
				holdingTank[i] = a_dice;
				a_dice.holding = i;
				break;
			}
		}
		
		activeDice.Remove(a_dice);
		savedDice.Add(a_dice);
		a_dice.AddToTank();
	}
	
	private void UnlockDice (Dice a_dice)
	{
		Debug.Log("Removing dice from holding");
		holdingTank[a_dice.holding] = null;
		a_dice.holding = -1;
		
		savedDice.Remove(a_dice);
		activeDice.Add(a_dice);
		a_dice.RemoveFromTank();
	}
	
	public TextMesh rdts;
}
