using UnityEngine;
using System.Collections;

/**
 * NMoveAnimation.cs
 * NitroLib Move Animation Component
 *
 * Moves the target to position (To) or from position back to where it is (From) with iTween,
 * in world space, or in its parent's space when space is Self.
 **/
[AddComponentMenu("Nitro/Base/Move Animation")]
public class NMoveAnimation : NSimpleAnimation {
	public Vector3 position;
	
	private Vector3 startPosition;
	private bool hasStartPosition;
	
	public NMoveAnimation() {
		tweenType = "move";
	}
	
	/**
	 * void OnStart
	 * The first call remembers where the target rests, so Reset can put it back there.
	 **/
	public override void OnStart() {
		RememberStart();
		
		tweenArgs["x"] = position.x;
		tweenArgs["y"] = position.y;
		tweenArgs["z"] = position.z;
		
		// MoveFrom jumps to position and ends where the target is when the animation starts.
		if(animationDirection == AnimationDirection.To)
			tweenFn = iTween.MoveTo;
		else
			tweenFn = iTween.MoveFrom;
	}
	
	/**
	 * void Reset()
	 * Stops the move and puts the target back where it was when the animation first started.
	 **/
	public override void Reset() {
		SetTargetObject();
		if(targetObject == null) return;
		
		if(!hasStartPosition) {
			RememberStart();
			return;
		}
		
		StopAnimation();
		if(space == Space.Self)
			targetObject.transform.localPosition = startPosition;
		else
			targetObject.transform.position = startPosition;
	}
	
	void RememberStart() {
		if(hasStartPosition || targetObject == null) return;
		
		startPosition = (space == Space.Self) ? targetObject.transform.localPosition : targetObject.transform.position;
		hasStartPosition = true;
	}
}
