/*
 * Minimal screen whose only navigation is back to the main menu. The two invite handlers only
 * write log lines.
 */
using UnityEngine;

public class InviteFriendsState : NBaseState
{
	public InviteFriendsState()
	{
	}
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		AnimateIn("OnEnterComplete");
	}

	public override bool RunState()
	{
		return exitState == 2;
	}
	
	public override void EndState()
	{
		base.EndState();
	}

	private void OnReturn()
	{
		if (exitState != 0)
			return;
			
		// Handled only from the idle exitState 0.
		nextState = "MainMenu";
		AnimateOut(null);
	}
	
	private void OnFacebookInvite()
	{
		Debug.Log("*** FACEBOOK INVITE ****");
	}
	
	private void OnOpenfeintInvite()
	{
		Debug.Log("*** OPENFEINT INVITE ****");
	}
}
