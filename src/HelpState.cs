/*
 * Shows the rules for the current gameplay mode and offers a full-version purchase. ActivateState
 * picks which content block is visible and loads localized rules text. OnOpenStore starts a
 * purchase through the shared GameSettings.market and sets exitState 5. After that, RunState polls
 * the market on every call until the purchase ends. A success is stored in PlayerPrefs under the
 * custom ident plus "full", the key MainMenuState checks on activation.
 */
using UnityEngine;

public class HelpState : NBaseState
{
	public TextMesh titleText;
	public NText textInfo;
	public GameObject fullVersionContent;
	public GameObject freeVersionContent;
	public PackedSprite loadingSpinner;
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public HelpState()
	{
	}

	public void Start()
	{
		// The market is a static shared by all states, so only the first HelpState to start with
		// none set creates it.
		if (GameSettings.market == null)
		{
			GameSettings.market = GenericMarket.CreateMarket(GameSettings.MARKET_PRODUCT_KEY);
		}			
	}

	public override void ActivateState(NBaseScene a_stateMachine)
	{
		loadingSpinner.Hide(true);
		transform.localPosition = Vector3.zero;

		// Full content shows in the full version, or in any mode other than ADDZI and TIMEDTENZI.
		// The free content appears only for those two modes in the free version.
		if (GameVersion.gameVersion == GameVersion.GameVersionType.FullVersion || (GameSettings.instance.gameplayMode != GameSettings.GameplayMode.GM_ADDZI && GameSettings.instance.gameplayMode != GameSettings.GameplayMode.GM_TIMEDTENZI))
		{
			if (fullVersionContent != null)
				fullVersionContent.SetActiveRecursively(true);
			if (freeVersionContent != null)
				freeVersionContent.SetActiveRecursively(false);
		}
		else
		{
			if (fullVersionContent != null)
				fullVersionContent.SetActiveRecursively(false);
			if (freeVersionContent != null)
				freeVersionContent.SetActiveRecursively(true);
		}
		
		base.ActivateState(a_stateMachine);

		// Each mode sets title, line length and character size together. Longer lines pair with
		// smaller text, for example 40 at 1.16 for TENZI against 30 at 1.5 for ADDZI.
		switch (GameSettings.instance.gameplayMode)
		{
		case GameSettings.GameplayMode.GM_TENZI:
			titleText.text = "TENZI RULES";
			textInfo.lineLength = 40;
			textInfo.Text = NLocaleController.instance.GetString("TENZI");

			textInfo.textMesh.characterSize = 1.16f;
			break;
		case GameSettings.GameplayMode.GM_ADDZI:
			titleText.text = "ADDZI RULES";
			textInfo.lineLength = 30;
			textInfo.Text = NLocaleController.instance.GetString("ADDZI");
			textInfo.textMesh.characterSize = 1.5f;
			break;
		case GameSettings.GameplayMode.GM_SPLITZI:
			titleText.text = "SPLITZI RULES";
			textInfo.lineLength = 30;
			textInfo.Text = NLocaleController.instance.GetString("SPLITZI");
			textInfo.textMesh.characterSize = 1.5f;
			break;		
		case GameSettings.GameplayMode.GM_TARGETTENZI:
			titleText.text = "TARGET TENZI RULES";
			textInfo.lineLength = 30;
			textInfo.Text = NLocaleController.instance.GetString("TARGET_TENZI");
			textInfo.textMesh.characterSize = 1.5f;
			break;
		case GameSettings.GameplayMode.GM_TIMEDTENZI:
			titleText.text = "TIMED TENZI RULES";
			textInfo.lineLength = 36;
			textInfo.textMesh.characterSize = 1.3f;
			textInfo.Text = NLocaleController.instance.GetString("TIMED_TENZI");
			// Turns literal backslash-n sequences in the rendered text into real line breaks. It
			// runs after Text is set, so it acts on the final mesh text.
			textInfo.textMesh.text = textInfo.textMesh.text.Replace("\\n","\n");
			break;
		}
		
		AnimateIn("OnEnterComplete");
	}

	public override bool RunState()
	{
		if (exitState == 5)
		{
			// Spins the spinner 15 degrees on every RunState call while the purchase runs.
			loadingSpinner.transform.Rotate(0,0,15);
			switch (GameSettings.market.CheckStatus())
			{
				case GenericMarket.StatusType.StRunning:
					break;
				case GenericMarket.StatusType.StCanceled:
				// Cancel and failure only hide the spinner and return exitState to idle.
				case GenericMarket.StatusType.StFailed:
					EndBuy();
					break;
				case GenericMarket.StatusType.StSuccess:
					EndBuy();
					PlayerPrefs.SetString(NGameController.GetCustomIdent()+"full","enabled");
					PlayerPrefs.Save();
					// Switches the version for this session, while the saved key restores it on
					// later launches.
					GameVersion.gameVersion = GameVersion.GameVersionType.FullVersion;
					exitState = 0;
					nextState = "MainMenu";
					AnimateOut(null);
					
					return exitState == 2;
			}
		}
		
		return exitState == 2;
	}
	
	public void EndBuy()
	{
		loadingSpinner.Hide(true);
		exitState = 0;
	}
	
	public override void EndState()
	{
		transform.localPosition = outOfView;

		base.EndState();
	}
	
	private void OnOpenStore()
	{
		Apsalar.LogEvent("Buy Full Version");
		stateMachine.PlayButtonClick(0);
		
		if (GameSettings.market != null)
		{
			loadingSpinner.Hide(false);
			
			// exitState becomes 5 only if the market accepts the purchase request.
			if (GameSettings.market.Purchase(GameSettings.BUY_FULL_VERSION, string.Empty))
			{
				exitState = 5;
			}
		}
	}

	private void OnReturn()
	{
		if (exitState != 0)
			return;

		stateMachine.PlayButtonClick(0);
		nextState = "PreGame";
		AnimateOut(null);
	}
}
