/*
 * Confirmation dialog for buying one store dice item with local coins. The parent screen sets
 * storeDice and activates this as a child, ActivateState fills in price, balance and preview, and
 * the buy or cancel handler stores a result code that OnExitComplete hands back to the parent.
 */
using UnityEngine;

public class BuyConfirmState : NBaseState
{
    public TextMesh creditText;
	public TextMesh pointsAvailable;
	public PackedSprite diceIcon;
	public PackedSprite disabledCredits;
	public StoreDiceButton storeDice;
	public Renderer preview;
	public GameObject previewBorder;
	/// <summary>
	/// Code reported to the parent: -1 until a choice is made, 1 after a successful purchase, 3
	/// after cancel.
	/// </summary>
	private int stateResult = -1;
	
    public BuyConfirmState()
	{
	}

    public override void ActivateState(NBaseScene a_stateMachine)
	{
		stateResult = -1;
        base.ActivateState(a_stateMachine);

		creditText.text = "USE "+storeDice.purchaseCredits+" COINS";

		pointsAvailable.text = GameSettings.instance.pointTotal+" COINS AVAILABLE";
		
		// The overlay is hidden when the balance covers the price: a price of 50 with 80 coins
		// hides it, and with 30 coins it shows.
		disabledCredits.Hide(storeDice.purchaseCredits <= GameSettings.instance.pointTotal);

		preview.material = storeDice.buyMaterial;
		previewBorder.active = storeDice.type == StoreDiceSet.StoreType.Cube;
    }

    public override bool RunState()
	{
        return exitState == 2;
	}
	
	public void EndBuy()
	{
		exitState = 0;
	}
	
	public void StartBuy()
	{
	}
	
	public override void EndState()
	{
        base.EndState();
	}

	public void OnBuyCredits()
	{
		Debug.Log("**** BUYING WITH LOCAL CREDITS ****");
	    Apsalar.LogEvent("Buy Dice with Credits");
		if (GameSettings.instance.BuyDice(storeDice, false))
		{
			stateMachine.PlayButtonClick(0);
			stateResult = 1;
			// With no out-animation configured the exit runs at once instead of waiting for the
			// animation callback.
			if (animateOut.Length > 0)
			{
				AnimateOut("OnExitComplete");
			}
			else
			{
				OnExitComplete();
			}
		}
	}
	
	public void OnExitComplete()
	{
		// exitState 2 makes RunState report this state as finished.
		exitState = 2;
		
		base.EndState();
		parentState.onChildResult(stateResult);
	}

	private void OnCancel()
	{
	    Debug.Log("ON BUY CANCEL "+exitState);
		if (exitState != 0)
			return;
	
		stateMachine.PlayButtonClick(0);
		stateResult = 3;
		if (animateOut.Length > 0)
		{
			AnimateOut("OnExitComplete");
		}
		else
		{
			OnExitComplete();
		}
	}
	
}
