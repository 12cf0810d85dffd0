/*
 * Mode selection menu. Each play handler stores the chosen mode in GameSettings, hands the
 * matching RuleSet to the shared GameplayState, sets the activation mode to ACTIVATE_NEW and moves
 * to PreGame. PreGame reads the same mode for its title and content. Activation picks the full or
 * free content from the game version alone, and EndState parks the screen off view.
 */
using UnityEngine;

public class SelectModeState : NBaseState
{
	public RuleSet tenziRules;
	public RuleSet addziRules;
	public RuleSet timedTenziRules;
	public RuleSet splitziRules;
	public RuleSet targetTenziRules;
	
	/// <summary>
	/// Receives the chosen rules before the move to PreGame.
	/// </summary>
	public GameplayState gameplayState;
	
	public GameObject fullVersionContent;
	public GameObject freeVersionContent;
	
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		transform.localPosition = Vector3.zero;
		
		// Unlike PreGame, only the game version decides the content here, not the mode.
		if (GameVersion.gameVersion == GameVersion.GameVersionType.FullVersion)
		{
			fullVersionContent.SetActiveRecursively(true);
			freeVersionContent.SetActiveRecursively(false);
		}
		else
		{
			fullVersionContent.SetActiveRecursively(false);
			freeVersionContent.SetActiveRecursively(true);
		}
		exitState = 10;
		AnimateIn("OnEnterComplete");
	}
	
	public override bool RunState()
	{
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
	
	/// <summary>
	/// The mode stored in GameSettings must match the RuleSet given here, because PreGame and later
	/// screens read the mode while gameplay uses these rules.
	/// </summary>
	void OnPlaySplitzi()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		Apsalar.LogEvent("Play Splitzi");
		
		GameSettings.instance.gameplayMode = GameSettings.GameplayMode.GM_SPLITZI;
		gameplayState.rules = splitziRules;
		
		// Set here as well as in PreGame's start handler.
		GameplayState.activationMode =  GameplayState.ACTIVATE_NEW;
		nextState = "PreGame";
		AnimateOut(null);
	}
	
	void OnPlayAddzi()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		Apsalar.LogEvent("Play Addzi");
		
		GameSettings.instance.gameplayMode = GameSettings.GameplayMode.GM_ADDZI;
		gameplayState.rules = addziRules;
		
		GameplayState.activationMode =  GameplayState.ACTIVATE_NEW;
		nextState = "PreGame";
		AnimateOut(null);
	}

	void OnPlayTargetTenzi()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		Apsalar.LogEvent("Play TargetTenzi");
		
		GameSettings.instance.gameplayMode = GameSettings.GameplayMode.GM_TARGETTENZI;
		gameplayState.rules = targetTenziRules;
		
		GameplayState.activationMode =  GameplayState.ACTIVATE_NEW;
		nextState = "PreGame";
		AnimateOut(null);
	}

	void OnPlayTimedTenzi()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		GameSettings.instance.gameplayMode = GameSettings.GameplayMode.GM_TIMEDTENZI;
		gameplayState.rules = timedTenziRules;
		
		GameplayState.activationMode =  GameplayState.ACTIVATE_NEW;
		nextState = "PreGame";
		AnimateOut(null);
	}

	void OnPlayTenzi()
	{
		if (exitState != EXIT_NONE)
			return;
		
		Apsalar.LogEvent("Play Normal Tenzi");
		
		stateMachine.PlayButtonClick(0);
		
		GameSettings.instance.gameplayMode = GameSettings.GameplayMode.GM_TENZI;
		gameplayState.rules = tenziRules;
		
		GameplayState.activationMode =  GameplayState.ACTIVATE_NEW;
		nextState = "PreGame";
		AnimateOut(null);
	}
	
	void OnOpenStore()
	{
	}
}
