/*
 * Leaderboard screen that loads scores for one of five ranked modes and shows them five rows per
 * page. Changing boards requests scores asynchronously and sets exitState to 5, so every button
 * handler ignores input until the loaded or failed callback sets it back to 0. Loaded scores are
 * copied into rankItems, and DisplayPage renders the current page from that list, with
 * placeholders for missing rows.
 */
using UnityEngine;
using System.Collections.Generic;
using Scoreloop.CoreSocial.API;
using Scoreloop.CoreSocial.API.Model;

public class WorldRankingState : NBaseState
{
	public TextMesh currentBoardName;
	/// <summary>
	/// The values are the mode numbers sent with the score request. Next/previous cycling relies on
	/// them running consecutively from 10 to 14.
	/// </summary>
	public enum RankTable
	{
		TenziRank = 10,
		SplitziRank=11,
		TargetTenziRank =12,
		AddziRank=13,
		TimedTenziRank=14
	}
	private Vector3 outOfView = new Vector3(0,500,0);
	/// <summary>
	/// Each array needs five assigned entries, because DisplayPage writes indices 0 to 4.
	/// </summary>
	public TextMesh[] rankName = new TextMesh[5];
	public TextMesh[] rankScore = new TextMesh[5];
	
	public class RankItem
	{
		public string name;
		public float score;
		public float time;
	}
	public List<RankItem> rankItems = new List<RankItem>();
	
	/// <summary>
	/// Chooses between showing a time with two decimals and showing an integer score. It is read
	/// both when results are stored and when they are displayed.
	/// </summary>
	private bool timeMode;
	
	public PackedSprite loadingSpinner;
	
	public override void ActivateState (NBaseScene a_stateMachine)
	{
		transform.localPosition = Vector3.zero;
		Apsalar.LogEvent("Opened world rankings ");
		base.ActivateState(a_stateMachine);
		
		OnChangeRankTable();
		
		AnimateIn("OnEnterComplete");
	}
	
	public RankTable currentRankTable;
	public void OnChangeRankTable()
	{
		if(exitState != 0)
			return;
		
		IScoresController scorecontroller = ScoreLoopMarshal.getClient().CreateScoresController();
		scorecontroller.ScoresLoaded += new System.EventHandler< RequestControllerEventArgs<IScoresController> >(HandleScoresControllerScoresLoaded);
		scorecontroller.RequestFailed += new System.EventHandler< RequestControllerEventArgs<IRequestController> >(HandleScoresControllerRequestFailed);
		ScoreSearchList searchList = scorecontroller.CreateScoreSearchList( ScoreSearchListTimeScope.AllTime );
		
		// Marks a load in progress; both callbacks reset this to 0.
		exitState = 5;
		
		Debug.Log("LOADING SCORE WITH MODE "+(int)currentRankTable);
		
		// Shows placeholder rows while the new board loads.
		DisplayPage(true);
		
		loadingSpinner.Hide(false);
		
		scorecontroller.LoadScores(searchList,new Range(0,50),(int)currentRankTable);
		
		// Every listed table sets timeMode, so its results are stored and shown as times.
		switch(currentRankTable)
		{
		case RankTable.TenziRank:
			currentBoardName.text = "TENZI";
			timeMode = true;
			break;
		case RankTable.SplitziRank:
			currentBoardName.text = "SPLITZI";
			timeMode = true;
			break;
		case RankTable.TargetTenziRank:
			currentBoardName.text = "TARGET TENZI";
			timeMode = true;
			break;
		case RankTable.AddziRank:
			currentBoardName.text = "ADDZI";
			timeMode = true;
			break;
		case RankTable.TimedTenziRank:
			currentBoardName.text = "TIMED TENZI";
			timeMode = true;
			break;
		}
	}
	
	int currentPage = 0;
	void DisplayPage(bool a_clear)
	{
		int i = 0;
		// Row numbers start at page*5+1; for example, page 2 shows ranks 11–15.
		int offset = currentPage * 5;
		while(i<5)
		{
			rankName[i].text = (offset+1)+". --";
			rankScore[i].text = "--";
			
			i++;
			offset++;
		}
		
		if(a_clear)
			return;
		
		i = 0;
		offset = currentPage * 5;
		while(i<5)
		{
			// Stops at the end of the list, leaving the remaining rows as placeholders.
			if(offset < rankItems.Count)
			{
				rankName[i].text = (offset+1)+". "+rankItems[offset].name;
				if(!timeMode)
					rankScore[i].text = ""+((int)rankItems[offset].score);
				else
					rankScore[i].text = string.Format("{0:F2}",rankItems[offset].time);
			}
			else
				break;
			
			i++;
			offset++;
		}
	}
	
	void HandleScoresControllerScoresLoaded (object sender, RequestControllerEventArgs<IScoresController> e)
	{		
		Debug.Log("Scores Controller Response Recieved "+e.Controller.Scores.Length);
		Score[] returnedResults = e.Controller.Scores;
		rankItems.Clear();
		
		for(int i=0;i<returnedResults.Length;i++)
		{
			RankItem newRankItem = new RankItem();
			newRankItem.name = returnedResults[i].User.Login;
			// Each item gets only one of score or time, matching the field DisplayPage will read.
			if(!timeMode)
				newRankItem.score = (float)returnedResults[i].Result;
			else
				newRankItem.time = (float)returnedResults[i].MinorResult;
			
			rankItems.Add(newRankItem);	
			
			Debug.Log("Attached 1 score");
		}
		
		currentPage = 0;
		DisplayPage(false);
		loadingSpinner.Hide(true);
		exitState = 0;
	}
	
	/// <summary>
	/// Unlocks input but leaves the page showing the placeholders set when the request began.
	/// </summary>
	void HandleScoresControllerRequestFailed (object sender, RequestControllerEventArgs<IRequestController> e)
	{
		Debug.Log("Scores Controller Request Failed ");
		
		loadingSpinner.Hide(true);
		exitState = 0;
	}
	
	void HandleScoresControllerResponseReceived (object sender, RequestControllerEventArgs<IRequestController> e)
	{
	}
	
	void OnNextLeaderboard()
	{
		if(exitState != 0)
			return;
		stateMachine.PlayButtonClick(1);
		
		Debug.Log("Next leaderboard");
		// Wraps from 14 back to 10: TimedTenziRank+1 gives 15, which fails the test, so the board
		// returns to TenziRank.
		if(((int)currentRankTable)+1 < 15)
			currentRankTable = (RankTable)(((int)currentRankTable)+1);
		else
			currentRankTable = RankTable.TenziRank;
		
		OnChangeRankTable();
	}
	
	void OnPrevLeaderboard()
	{
		if(exitState != 0)
			return;
		stateMachine.PlayButtonClick(1);
		
		// Wraps from 10 to 14, mirroring the next-board logic.
		if(((int)currentRankTable)-1 > 9)
			currentRankTable = (RankTable)(((int)currentRankTable)-1);
		else
			currentRankTable = RankTable.TimedTenziRank;
		Debug.Log("Last Leaderboard");
		OnChangeRankTable();
	}
	
	void OnScrollUp()
	{
		if(exitState != 0)
			return;
		stateMachine.PlayButtonClick(1);
		if(currentPage > 0)
		{
			currentPage--;
			DisplayPage(false);
		}
	}
	
	void OnScrollDown()
	{
		if(exitState != 0)
			return;
		stateMachine.PlayButtonClick(1);
		// Pages 0–9 cover ranks 1–50.
		if(currentPage < 9)
		{
			currentPage++;
			DisplayPage(false);
		}
	}
	
	public override bool RunState()
	{
		// Turns the spinner 15 degrees per call while it is shown. The state reports completion
		// only when exitState is 2.
		if(!loadingSpinner.IsHidden())
			loadingSpinner.transform.Rotate(0,0,15);
		return exitState == 2;
	}
	
	public override void EndState ()
	{
		// Parks the screen 500 units up instead of disabling it.
		transform.localPosition = outOfView;
		base.EndState ();
	}
	
	void OnReturn()
	{
		if(exitState != 0)
			return;
		stateMachine.PlayButtonClick(0);
		
		nextState = "StatisticsType";
		AnimateOut(null);
	}
}
