/*
 * A state component that a scene's state machine drives through ActivateState, RunState and
 * EndState, switching entranceActivators on at entry and exitDeactivators off at exit. exitState
 * tracks the entry and exit animations: 10 while AnimateIn runs with a callback, 1 while
 * AnimateOut runs, 2 once the exit is done and 0 when idle. NSimpleAnimation calls back into this
 * object by method name when the first animation of a set finishes. The virtual no-op hooks
 * HandleNotification and onChildResult, and RunState returning true, are the defaults that
 * subclasses override.
 */
using UnityEngine;

[AddComponentMenu("Nitro/Base State")]
public class NBaseState : MonoBehaviour
{
	public const int EXIT_NONE = 0;
	public const int EXIT_COMPLETE = 2;
	public const int EXIT_GENERIC = 5;
	
	protected NBaseScene stateMachine;
	public string stateName;
	public string nextState;
	public GameObject[] entranceActivators;
	public GameObject[] exitDeactivators;
	
	private bool isActive;
	protected int exitState;
	
	public NBaseState parentState;
	public bool childState;
	
	public NSimpleAnimation[] animateIn;
	public NSimpleAnimation[] animateOut;
	
	/// <summary>
	/// Sets exitState to a nonzero value so AnimateOut is refused until OnEnterComplete resets it
	/// to 0; only the first entry animation carries the completion callback. With no callback or
	/// no entry animation, exitState stays 0.
	/// </summary>
	protected void AnimateIn(string a_enterCompleteName) {
		exitState = (a_enterCompleteName != null && animateIn.Length > 0) ? 10 : 0;
		if (animateIn.Length > 0) {
			if (a_enterCompleteName != null) {
				animateIn[0].onCompleteMethodName = a_enterCompleteName;
				animateIn[0].onCompleteScript = this;
			}
			
			for (int x = 0; x < animateIn.Length; x++) {
				animateIn[x].StartAnimation();
			}
		}
	}
	
	public virtual void OnEnterComplete()
	{
		exitState = 0;
	}
	
	/// <summary>
	/// Refused while any entry or exit is under way (exitState 10 or 1) or already finished (2);
	/// only ActivateState or OnEnterComplete reopen it. With a caller-supplied callback exitState
	/// stays 1 until that method changes it; with no callback _ExitComplete sets it to 2.
	/// </summary>
	protected void AnimateOut(string a_exitCompleteName) {
		if (exitState != 0) {
			return;
		}
		exitState = 1;
		
		if (animateOut.Length > 0) {
			if (a_exitCompleteName != null) {
				animateOut[0].onCompleteMethodName = a_exitCompleteName;
				animateOut[0].onCompleteScript = this;
			}
			else {
				animateOut[0].onCompleteMethodName = "_ExitComplete";
				animateOut[0].onCompleteScript = this;
			}
			
			for (int x = 0; x < animateOut.Length; x++) {
				animateOut[x].StartAnimation();
			}
		}
		else {
			// With no exit animations the exit counts as complete at once.
			exitState = 2;
		}
	}
	
	/// <summary>
	/// Reached only by name, through animateOut[0].onCompleteMethodName.
	/// </summary>
	private void _ExitComplete()
	{
		exitState = 2;
	}
	
#region methods
	public virtual void ActivateChildState(NBaseScene a_stateMachine, NBaseState a_parentState)
	{
		// Parent and child flag are set before ActivateState so they are in place when an
		// overriding ActivateState runs.
		parentState = a_parentState;
		childState = true;
		
		ActivateState(a_stateMachine);
	}
	
	public virtual void ActivateState(NBaseScene a_stateMachine)
	{
		for (int i = 0; i < entranceActivators.Length; i++) {
			entranceActivators[i].SetActiveRecursively(true);
		}
		
		stateMachine = a_stateMachine;
		// Resetting to 0 lets AnimateOut run again after an earlier exit left exitState at 2.
		exitState = 0;
		isActive = true;
	}
	
	public bool Active()
	{
		return isActive;
	}
	
	public virtual void HandleNotification(string a_notification)
	{
		
	}
	
	public virtual bool RunState()
	{
		return true;
	}
	
	public virtual void EndState()
	{
		for (int i = 0; i < exitDeactivators.Length; i++) {
			exitDeactivators[i].SetActiveRecursively(false);
		}
		
		isActive = false;
	}
	
	public virtual void onChildResult(int a_result)
	{
		
	}
	
#endregion
}
