/*
 * Main hub screen. Each activation restores the full-version flag from PlayerPrefs, runs one-time
 * service setup, shows the audio icon and animates in. Each button handler then sets nextState and
 * animates out toward another screen. Handlers act only when exitState is 0. The Facebook invite
 * raises it to 5 while the dialog is open, and its callback drops it back.
 */
using UnityEngine;
using System;
using System.Collections;

public class MainMenuState : NBaseState
{
	public StoreDiceSet[] cubeSets;
	public StoreDiceSet[] pipSets;
	public string[] cubeSetNames;
	public string[] pipSetNames;
	public PackedSprite audioSprite;
	
	public MainMenuState()
	{
	}

	/// <summary>
	/// Static, so it is shared by every instance and the setup block runs only on the first
	/// activation of any MainMenuState.
	/// </summary>
	static private bool firstRun = true;
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		
		// This key is written by HelpState after a successful purchase.
		if (PlayerPrefs.HasKey(NGameController.GetCustomIdent()+"full"))
		{
			GameVersion.gameVersion = GameVersion.GameVersionType.FullVersion;
		}
		
		if (firstRun)
		{
			Facebook.Startup("FACEBOOK_APP_ID", OnFacebookStartupComplete);

			Apsalar.Startup("APSALAR_API_KEY", "APSALAR_SECRET", false);
			
			// Hands the configured set names to GameSettings once, before any customize screen
			// asks for a current set.
			GameSettings.instance.SetDiceCubeSets(cubeSetNames);
			GameSettings.instance.SetDicePipSets(pipSetNames);
			
			firstRun = false;
		}
		
		AudioControl.instance.ShowAudioIcon();
		transform.localPosition = Vector3.zero;
		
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
	
	private void OnFacebookStartupComplete(string a_result)
	{
		Debug.Log("Facebook Login Complete: "+a_result);
	}
	
	private void OnSelectMode()
	{
		// The analytics event is logged before the guard, so it also counts clicks that are then
		// ignored.
		Apsalar.LogEvent("Selected Play");
		
		if (exitState != 0)
			return;

		stateMachine.PlayButtonClick(0);
		nextState = "SelectMode";
		AnimateOut(null);
	}
	
	private void OnRankings()
	{
		Apsalar.LogEvent("Selected Rankings");
		if (exitState != 0)
			return;

		stateMachine.PlayButtonClick(0);
		nextState = "Rankings";
		AnimateOut(null);
	}
	
	private void OnBestTimes()
	{
	}
	
	private void OnStatisticsType()
	{
		Apsalar.LogEvent("Selected Statistics");
		if (exitState != 0)
			return;

		stateMachine.PlayButtonClick(0);
		nextState = "StatisticsType";
		AnimateOut(null);
	}
	
	private void OnHelp()
	{
		Apsalar.LogEvent("Selected Help");
		if (exitState != 0)
			return;

		stateMachine.PlayButtonClick(0);
		nextState = "Help";
		AnimateOut(null);
	}
	
	private void OnInviteComplete(String a_result)
	{
		exitState = 0;
	}
	
	private void OnInviteLoginComplete(String a_result)
	{
		exitState = 0;
				
		// The login result arrives as JSON. A failed decode or an "error" key ends the flow;
		// otherwise the invite is attempted again now that login finished.
		Hashtable loginResult = JSON.JsonDecode(a_result) as Hashtable;
		
		if (loginResult == null || loginResult.Contains("error"))
		{
			return;
		}
		
		OnInviteFriends();
	}
	
	private void OnInviteFriends()
	{
	    Apsalar.LogEvent("Invited Friends");
		if (exitState != 0)
			return;

		stateMachine.PlayButtonClick(0);

		// A logged-out player logs in first, and OnInviteLoginComplete calls back into this
		// method. exitState stays 0 during login.
		if (!Facebook.IsLoggedIn())
		{
			Facebook.Login(null, OnInviteLoginComplete);
		}
		else
		{
			if (Facebook.InviteFriends(null, "Hey, come join me in the TENZI frenzy!  Download the TENZI dice game app and see how fast you can roll ten of the same number!", OnInviteComplete))
			{
				// 5 blocks the other buttons until OnInviteComplete resets it.
				exitState = 5;
			}
		}
	}
	
	private void OnSelectDice()
	{
		if (exitState != 0)
			return;

		stateMachine.PlayButtonClick(0);
		
		Apsalar.LogEvent("Spice up your Dice");
		
		nextState = "PreCustomize";
		AnimateOut(null);
	}
	
	private void OnOpenURL()
	{
	    Apsalar.LogEvent("Visiting Website");
		Application.OpenURL(GameSettings.TENZI_URL);
	}
		
	private void OnSelectUsername()
	{
		if (exitState != 0)
			return;
		
		Apsalar.LogEvent("Clicked Username");
		
		stateMachine.PlayButtonClick(0);

		ProfileState.lastPage = 1;
		nextState = "Profile";
		AudioControl.instance.HideAudioIcon();
		AnimateOut(null);
	}
	
	private void OnAudioClick()
	{
		// Toggles mute. Animation 0 plays when sound is turned back on and 1 when it is muted.
		if (NAudioController.instance.IsMuted())
		{
			NAudioController.instance.Mute(false);
			audioSprite.PlayAnim(0);
		}
		else
		{
			NAudioController.instance.Mute(true);
			audioSprite.PlayAnim(1);
		}
	}
}
