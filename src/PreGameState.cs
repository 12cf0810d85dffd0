/*
 * Shows the pre-game screen for the mode stored in GameSettings. On activation it moves to the
 * origin, picks the full or free content, shows the audio icon and sets the mode title. Each
 * button handler plays a click, stores the target screen in nextState and calls AnimateOut. The
 * handlers ignore presses unless exitState is EXIT_NONE, so only one exit can start. RunState
 * reports done once exitState reaches 2, and EndState parks the view at outOfView.
 */
using UnityEngine;

public class PreGameState : NBaseState
{
	public TextMesh titleText;
	
	public GameObject fullVersionContent;
	public GameObject freeVersionContent;
	
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		transform.localPosition = Vector3.zero;
		
		// Full content shows in the full version and, in any version, for every mode except ADDZI
		// and TIMEDTENZI. For example, the free version playing TENZI still gets the full content.
		if (GameVersion.gameVersion == GameVersion.GameVersionType.FullVersion
		    || (GameSettings.instance.gameplayMode != GameSettings.GameplayMode.GM_ADDZI
			    && GameSettings.instance.gameplayMode != GameSettings.GameplayMode.GM_TIMEDTENZI))
		{
			if (fullVersionContent != null)
			{
				fullVersionContent.SetActiveRecursively(true);
			}
			if (freeVersionContent != null)
			{
				freeVersionContent.SetActiveRecursively(false);
			}
		}
		else
		{
			if (fullVersionContent != null)
			{
				fullVersionContent.SetActiveRecursively(false);
			}
			if (freeVersionContent != null)
			{
				freeVersionContent.SetActiveRecursively(true);
			}
		}
		
		AudioControl.instance.ShowAudioIcon();
		// Modes missing from this switch keep whatever title text was left from before.
		switch(GameSettings.instance.gameplayMode)
		{
		case GameSettings.GameplayMode.GM_ADDZI: 
			titleText.text = "ADDZI"; 
			break;
		case GameSettings.GameplayMode.GM_SPLITZI:
			titleText.text = "SPLITZI";
			break;
		case GameSettings.GameplayMode.GM_TARGETTENZI:
			titleText.text = "TARGET TENZI";
			break;
		case GameSettings.GameplayMode.GM_TENZI:
			titleText.text = "TENZI";
			break;
		case GameSettings.GameplayMode.GM_TIMEDTENZI:
			titleText.text = "TIMED TENZI";
			break;
		}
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
	
	void OnHelp()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		nextState = "Help";
		AudioControl.instance.HideAudioIcon();
		AnimateOut(null);
	}
	
	void OnTimeBonus()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		nextState = "TimeBonus";
		AudioControl.instance.HideAudioIcon();
		AnimateOut(null);
	}
	
	void OnStartGame()
	{
		if (exitState != EXIT_NONE)
			return;

		stateMachine.PlayButtonClick(0);
		GameplayState.activationMode = GameplayState.ACTIVATE_NEW;
		// Timed Tenzi goes through the bet screen before gameplay, while other modes start
		// gameplay directly.
		if (GameSettings.instance.gameplayMode == GameSettings.GameplayMode.GM_TIMEDTENZI)
		{
			nextState = "SelectGamble";
		}
		else
		{
			nextState = "Gameplay";
		}
		AnimateOut(null);
		AudioControl.instance.HideAudioIcon();
	}

	void OnReturn()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		
		nextState = "SelectMode";
		AnimateOut(null);
	}	
	
	/// <summary>
	/// Only plays the click. It has no exitState guard and changes no state.
	/// </summary>
	void OnOpenStore()
	{
		stateMachine.PlayButtonClick(0);
	}
}
