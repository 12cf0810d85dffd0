/*
 * Shows the five best local finish times, with their dates, for one game mode at a time.
 * DisplayPage picks that mode's score list from GameSettings, sorts it and fills the rows. The
 * next and previous handlers change currentMode and redraw. currentMode keeps its value between
 * visits and starts at the enum's default value.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingState : NBaseState
{
	public TextMesh[] rankings = new TextMesh[5];
	public TextMesh[] rankingDates = new TextMesh[5];
	public TextMesh title;
	
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	private GameSettings.GameplayMode currentMode;
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		transform.localPosition = Vector3.zero;
		base.ActivateState(a_stateMachine);
		DisplayPage();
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
		
		
		nextState = "StatisticsType";
		AnimateOut(null);
	}
	
	void DisplayPage()
	{
		List<ScoreLine> list = null;
		switch(currentMode)
		{
		case GameSettings.GameplayMode.GM_TENZI:
			list = GameSettings.instance.tenziScoreLines;
			title.text = "TENZI";
			break;
		case GameSettings.GameplayMode.GM_SPLITZI:
			list = GameSettings.instance.splitziScoreLines;
			title.text = "SPLITZI";
			break;
		case GameSettings.GameplayMode.GM_ADDZI:
			list = GameSettings.instance.addziScoreLines;
			title.text = "ADDZI";
			break;
		case GameSettings.GameplayMode.GM_TARGETTENZI:
			list = GameSettings.instance.targetTenziScoreLines;
			title.text = "TARGET TENZI";
			break;
		case GameSettings.GameplayMode.GM_TIMEDTENZI:
			list = GameSettings.instance.timedTenziScoreLines;
			title.text = "TIMED TENZI";
			break;
		}
		
		// Sorts the shared GameSettings list in place with the fastest time first. For example,
		// times 12.5 and 9.1 give row one "1. 9.100".
		if (list != null)
			list.Sort(delegate(ScoreLine a, ScoreLine b) { return a.finishTime.CompareTo(b.finishTime); });
		
		// Rows beyond the list length show dashes, as do all rows when the mode has no list.
		for (int i = 0; i < rankings.Length; ++i)
		{
			if (list != null && i < list.Count)
			{
				rankings[i].text = (i+1) + ". " + (string.Format("{0:0.000}", list[i].finishTime));
				rankingDates[i].text = list[i].completionDate;
			}
			else
			{
				rankings[i].text = (i+1) + ". --";
				rankingDates[i].text = "--";
			}
		}
	}
	
	void OnNextLeaderboard()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(1);
		// Steps by the enum's integer value and wraps to GM_TENZI once currentMode is at or beyond
		// GM_TARGETTENZI. Which modes are visited depends on the enum's declared order, and a mode
		// with no case above shows empty rows.
		if (currentMode < GameSettings.GameplayMode.GM_TARGETTENZI)
			currentMode = (GameSettings.GameplayMode)((int)currentMode+1);
		else
			currentMode = GameSettings.GameplayMode.GM_TENZI;
		DisplayPage();
	}
	
	void OnPrevLeaderboard()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(1);
		// Works like OnNextLeaderboard in reverse, wrapping from GM_TENZI or below back to
		// GM_TARGETTENZI.
		if (currentMode > GameSettings.GameplayMode.GM_TENZI)
			currentMode = (GameSettings.GameplayMode)((int)currentMode-1);
		else
			currentMode = GameSettings.GameplayMode.GM_TARGETTENZI;
		DisplayPage();
	}
}
