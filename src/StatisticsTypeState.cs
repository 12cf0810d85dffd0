/*
 * Statistics menu that routes to personal stats, local rankings or world rankings, or back to the
 * main menu. Each route logs an analytics event and plays a button click.
 */
using UnityEngine;

public class StatisticsTypeState : NBaseState
{
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		AudioControl.instance.ShowAudioIcon();
		transform.localPosition = Vector3.zero;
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
	
	void OnPersonalStats()
	{
		if (exitState != EXIT_NONE)
			return;
		
		Apsalar.LogEvent("Display Personal Stats");
		
		stateMachine.PlayButtonClick(0);
		// Makes the profile screen's return come back here instead of going to the main menu.
		ProfileState.lastPage = 0;
		nextState = "Profile";
		// Only the profile route hides the audio icon; the rankings routes leave it shown.
		AudioControl.instance.HideAudioIcon();
		AnimateOut(null);
	}
	
	void OnLocalRankings()
	{
		if (exitState != EXIT_NONE)
			return;
		
		Apsalar.LogEvent("Show Local Rankings");
		
		stateMachine.PlayButtonClick(0);
		
		nextState = "Rankings";
		AnimateOut(null);
	}
	
	void OnWorldRankings()
	{
		if (exitState != EXIT_NONE)
			return;
		
		Apsalar.LogEvent("Show Global Rankings");
		
		stateMachine.PlayButtonClick(0);
		
		nextState = "WorldRankings";
		AnimateOut(null);
	}
}
