/*
 * Customization menu that also sells point packs through the shared GenericMarket. A buy handler
 * records the chosen pack in buyType, shows the spinner and starts a purchase. While exitState is
 * EXIT_GENERIC, RunState polls the market each frame; on success it adds points to the total and
 * saves. EndBuy closes out any finished or failed purchase so the screen accepts input again.
 */
using UnityEngine;

public class SelectCustomizationState : NBaseState
{
	public PackedSprite loadingSpinner;
	
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	/// <summary>
	/// -1 means no purchase. 1 and 2 are the pack codes set by the buy handlers and read in
	/// RunState.
	/// </summary>
	private int buyType = -1;
	
	public void Start()
	{
		// The market is kept in a static on GameSettings, so it is created once and reused by any
		// later instance.
		if (GameSettings.market == null)
		{
			GameSettings.market = GenericMarket.CreateMarket(GameSettings.MARKET_PRODUCT_KEY);
		}
	}

	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		AudioControl.instance.ShowAudioIcon();
		transform.localPosition = Vector3.zero;
		loadingSpinner.Hide(true);
		AnimateIn("OnEnterComplete");
		
		buyType = -1;
	}
	
	public override bool RunState()
	{
		if (exitState == EXIT_GENERIC)
		{
			if (!loadingSpinner.IsHidden())
			{
				loadingSpinner.transform.Rotate(0, 0, 15);
			}

			switch (GameSettings.market.CheckStatus())
			{
			case GenericMarket.StatusType.StRunning:
				break;
			case GenericMarket.StatusType.StCanceled:
			case GenericMarket.StatusType.StFailed:
				// A cancelled or failed purchase only hides the spinner and re-enables input, and
				// no points change.
				EndBuy();
				break;
			case GenericMarket.StatusType.StSuccess:
				EndBuy();
				// Code 1, set by OnBuy50Credits, adds 500 points; code 2, set by OnBuy100Credits,
				// adds 1500.
				switch (buyType)
				{
				case 1:
					GameSettings.instance.pointTotal += 500;
					GameSettings.instance.Save();
					break;
				case 2:
					GameSettings.instance.pointTotal += 1500;
					GameSettings.instance.Save();
					break;
				}
				break;
			}
		}
		return exitState == EXIT_COMPLETE;
	}
	
	public override void EndState()
	{
		transform.localPosition = outOfView;
		base.EndState();
	}
	
	void OnReturn()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		
		nextState = "MainMenu";
		AnimateOut(null);
	}	
	
	void OnCustomizeCube()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		AudioControl.instance.HideAudioIcon();
		Apsalar.LogEvent("Customize Cube");
		nextState = "SelectDice";
		AnimateOut(null);
	}
	
	void OnCustomizePips()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		AudioControl.instance.HideAudioIcon();
		Apsalar.LogEvent("Customize Pips");
		nextState = "SelectPips";
		AnimateOut(null);
	}
	
	public void EndBuy()
	{
		loadingSpinner.Hide(true);
		// Resetting to EXIT_NONE stops the polling in RunState and lets the buttons respond again.
		exitState = EXIT_NONE;
	}
	
	public void StartBuy()
	{
	}

	void OnBuy100Credits()
	{
		if (exitState != EXIT_NONE)
			return;
		
		Apsalar.LogEvent("Buy 100 Credits");
		stateMachine.PlayButtonClick(0);
		
		if (GameSettings.market != null)
		{
			buyType = 2;
			loadingSpinner.Hide(false);
			string product = GameSettings.BUY_100_CREDITS;
			Debug.Log("PURCHASING WITH VERSION " + product);
			// exitState moves to EXIT_GENERIC only when the market accepts the request.
			if (GameSettings.market.Purchase(product, ""))
			{
				StartBuy();
				exitState = EXIT_GENERIC;
			}
		}
	}

	void OnBuy50Credits()
	{
		if (exitState != EXIT_NONE)
			return;
		
		Apsalar.LogEvent("Buy 50 Credits");
		stateMachine.PlayButtonClick(0);
		
		if (GameSettings.market != null)
		{       
			buyType = 1;
			loadingSpinner.Hide(false);
			string product = GameSettings.BUY_50_CREDITS;
			Debug.Log("PURCHASING WITH VERSION " + product);
			if (GameSettings.market.Purchase(product, ""))
			{
				StartBuy();
				exitState = EXIT_GENERIC;
			}
		}
	}
}
