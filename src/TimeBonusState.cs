/*
 * Time bonus page that shows the timed or regular panel, depending on whether the current mode is
 * Timed Tenzi, and returns to PreGame.
 */
using UnityEngine;

public class TimeBonusState : NBaseState
{
	public TextMesh titleText;
	
	public GameObject regularBonus;
	public GameObject timedBonus;
	
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		transform.localPosition = Vector3.zero;
		
		// Exactly one of the two panels is active after this.
		if (GameSettings.instance.gameplayMode == GameSettings.GameplayMode.GM_TIMEDTENZI)
		{
			regularBonus.SetActiveRecursively(false);
			timedBonus.SetActiveRecursively(true);
		}
		else
		{
			regularBonus.SetActiveRecursively(true);
			timedBonus.SetActiveRecursively(false);
		}
		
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
		nextState = "PreGame";
		AnimateOut(null);
	}	
}
