/*
 * Does the same job as the cube screen, but for the pip design set. A button with an owned design
 * becomes the current pips set. A button with an unowned design opens the BuyConfirmState child
 * and moves this screen out of view. onChildResult reverses that swap and refreshes highlights.
 * exitState 0 accepts input and 10 marks the open purchase dialog.
 */
using UnityEngine;

public class CustomizePipsState : NBaseState
{
	public Transform highlighter;
	public BuyConfirmState buyConfirmState;
	public StoreDiceButton[] diceButtons;
	
	public CustomizePipsState()
	{
	}
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		transform.localPosition = Vector3.zero;
		base.ActivateState(a_stateMachine);
		SetHighlights();
		AnimateIn("OnEnterComplete");
	}

	public override bool RunState()
	{
		return exitState == 2;
	}
	
	public override void EndState()
	{
		transform.localPosition = outOfView;
		
		base.EndState();
	}
	
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public void SetHighlights()
	{
		StoreDiceSet pipSet = GameSettings.instance.GetCurrentSet(StoreDiceSet.StoreType.Pips);

		// When no pips set is current, the method returns before touching the highlighter or any
		// icon.
		if (pipSet == null)
			return;
		
		Debug.Log("SELECTED PIPS:"+pipSet.diceId);
		
		for (int i=0; i<diceButtons.Length; ++i)
		{
			// Buttons without an id are placeholders and are skipped.
			if (diceButtons[i].diceId.Length == 0)
				continue;
			
			Debug.Log("CHECKING "+pipSet.diceId+" against "+diceButtons[i].diceId);	
				
			if (pipSet.diceId == diceButtons[i].diceId)
			{			
				highlighter.transform.parent = diceButtons[i].transform;
				// Keeps the highlighter's z while centring it on the chosen button.
				highlighter.transform.localPosition = new Vector3(0,0,highlighter.transform.localPosition.z);
			}
			
			// Owned designs have their buy icon hidden, if the button has one. Icons are never
			// re-shown here.
			if (GameSettings.instance.HasDice(diceButtons[i].diceId))
			{
				Debug.Log("HASDICE "+diceButtons[i].diceId);
				if (diceButtons[i].buyIcon != null)
				{
					diceButtons[i].buyIcon.Hide(true);
				}
			}
		}
	}
	
	public override void onChildResult(int a_result)
	{
		// Back to idle after the dialog closes, whether it bought or cancelled, then the swap is
		// undone and icons refresh so a new purchase shows as owned.
		exitState = 0;
		buyConfirmState.gameObject.SetActiveRecursively(false);
		gameObject.transform.localPosition = Vector3.zero;
		buyConfirmState.transform.localPosition = new Vector3(0, 500, 0);
		SetHighlights();
		base.onChildResult(a_result);
	}
	
	public void OnSelect(StoreDiceButton a_dice)
	{
		if (exitState != 0)
			return;
			
		if (a_dice.diceId == null || a_dice.diceId.Length == 0)
			return;

		stateMachine.PlayButtonClick(1);
		
		// Unowned designs go through the purchase dialog and owned ones are selected directly.
		if (!GameSettings.instance.HasDice(a_dice.diceId))
		{
			exitState = 10;
			Debug.Log("OPENING BUYCONFIRM");
			buyConfirmState.gameObject.SetActiveRecursively(true);
			buyConfirmState.storeDice = a_dice;
			gameObject.transform.localPosition = new Vector3(0, 500, 0);
			buyConfirmState.transform.localPosition = Vector3.zero;
			buyConfirmState.ActivateChildState(stateMachine, this);
		}
		else
		{
			Apsalar.LogEvent("Selected new pips");
			GameSettings.instance.SetCurrentSet(a_dice.diceId, a_dice.type);
						
			SetHighlights();
		}
	}	
	
	private void OnReturn()
	{
		if (exitState != 0)
			return;
			
		stateMachine.PlayButtonClick(0);
		nextState = "PreCustomize";
		AnimateOut(null);
	}
}
