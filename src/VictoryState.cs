/*
 * Results screen shown after a game, which reports to a parent state instead of naming a next
 * screen. ActivateState reads the finished rules from GameplayState to fill in time, points and
 * rank. It records a new result on success and settles a lost bet on failure. Each exit button
 * sets stateResult and animates out, after which OnExitComplete clears loaded, ends the state and
 * passes stateResult to parentState. The challenge button posts a Facebook invite, logging in
 * first when needed.
 */
using UnityEngine;
using System.Collections;


public class VictoryState : NBaseState
{	
	private int stateResult = 0;
	
	public static string[] VictoryGrades = new string[] {
		"Tenzi Master",
		"Dice Dragon",
		"Rockin' Roller",
		"Tumbler in Training",
		" Cubie Newbie"
	};
	
	public PackedSprite rankBackground;
	
	public TextMesh timeText;
	public TextMesh pointText;
	public TextMesh rankText;
	
	public GameplayState gameplayState;
	
	/// <summary>
	/// Set once the results are shown. While it is set, ActivateState returns at once, so results
	/// are not recomputed or recorded twice. Only OnExitComplete clears it.
	/// </summary>
	private bool loaded = false;
	
	private string _rank;
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		if (loaded)
			return;
		
		exitState = EXIT_NONE;
		base.ActivateState(a_stateMachine);
		
		gameplayState.diceTarget.DisableInfo();
		
		AnimateIn("OnEnterComplete");
		
		float time = gameplayState.rules.GetFinalTime();
		
		if (!gameplayState.rules.DidSucceed())
		{
			// A failed Timed Tenzi game costs the bet, which is shown as a negative amount and
			// settled by LostGamble.
			if (GameSettings.instance.gameplayMode == GameSettings.GameplayMode.GM_TIMEDTENZI)
			{
				pointText.text = "-" + GameSettings.instance.gamble;
				GameSettings.instance.LostGamble();
			}
			else
			{
				pointText.text = "0";
			}
			timeText.text = "N/A";
			rankText.renderer.enabled = true;
			rankText.text = "Failure";
			loaded = true;
			return;
		}
		
		// A negative score records nothing.
		if (gameplayState.rules.GetFinalScore() < 0)
		{
			pointText.text = "NO POINTS";
			timeText.text = "FAILED";
		}
		else
		{
			timeText.text = "" + string.Format("{0:0.000}", gameplayState.rules.GetFinalTime());
			if (GameSettings.instance.gameplayMode == GameSettings.GameplayMode.GM_TIMEDTENZI)
			{
				// Timed Tenzi shows the net gain: a score of 300 with a bet of 100 shows 200.
				pointText.text = "" + (gameplayState.rules.GetFinalScore()-GameSettings.instance.gamble);
			}
			else
			{
				pointText.text = "" + gameplayState.rules.GetFinalScore();
			}
			GameSettings.instance.AddNewRecord(gameplayState.rules.GetFinalScore(),
				                                   time, gameplayState.rules.GetRolls());
		}
		if (GameSettings.instance.gameplayMode == GameSettings.GameplayMode.GM_TIMEDTENZI)
		{
			_rank = "Cubie Newbie";
			// Rank comes from ten-second time bands. For example, 25.3 s falls under 30 and gives
			// Rockin' Roller, while 40 s or more stays Cubie Newbie. The rank is shown only in
			// Timed Tenzi, including after a negative score.
			if (time < 10)
				_rank = "Tenzi Master";
			else if (time < 20)
				_rank = "Dice Dragon";
			else if (time < 30)
				_rank = "Rockin' Roller";
			else if (time < 40)
				_rank = "Tumbler in Training";
			rankText.renderer.enabled = true;
			rankBackground.Hide(false);
			rankBackground.gameObject.SetActiveRecursively(true);
			rankText.text = "Rank: " + _rank;
		}
		else
		{
			rankBackground.Hide(true);
			rankBackground.gameObject.SetActiveRecursively(false);
			rankText.renderer.enabled = false;
		}
		
		loaded = true;
	}
	
	public override bool RunState()
	{
		return exitState == EXIT_COMPLETE;
	}
	
	public void OnExitComplete()
	{
		loaded = false;
		base.EndState();
		// Results 1, 3, 4 and 5 come from the best-times, profile, replay and quit buttons.
		parentState.onChildResult(stateResult);
	}
	
	public void OnBestTimes()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		Debug.Log ("ON BEST TIMES");
		stateResult = 1;
		AnimateOut("OnExitComplete");
	}
	
	private void OnChallengeComplete(string a_result)
	{
		exitState = EXIT_NONE;
	}
	
	private void OnChallengeLoginComplete(string a_result)
	{
		// Reset before OnChallenge so that its EXIT_NONE guard lets the retry through. A missing
		// response or an "error" key ends the attempt instead.
		exitState = EXIT_NONE;
		
		Hashtable response = JSON.JsonDecode(a_result) as Hashtable;
		
		if (response == null)
			return;
		
		if (response.Contains("error"))
			return;
		
		OnChallenge();
	}
	
	public void OnChallenge()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		Debug.Log ("ON CHALLENGE");
		string msg = "Come join the TENZI frenzy!  Download the TENZI dice game app and see how fast you can roll ten of the same number.  I just got a time of  " + timeText.text + " seconds!";
		
		if (!Facebook.IsLoggedIn())
		{
			Facebook.Login(null, OnChallengeLoginComplete);
		}
		else
		{
			// exitState stays at EXIT_GENERIC, blocking the other buttons, until
			// OnChallengeComplete resets it.
			if (Facebook.InviteFriends(null, msg, OnChallengeComplete))
				exitState = EXIT_GENERIC;
		}
	}
	
	public void OnProfile()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		stateResult = 3;
		AnimateOut("OnExitComplete");
	}
	
	public void OnReplay()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		stateResult = 4;
		AnimateOut("OnExitComplete");
	}
	
	public void OnQuit()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		stateResult = 5;
		AnimateOut("OnExitComplete");
	}
}
