using UnityEngine;
using System.Collections;

/** 
 * NSimpleAnimation.cs
 * NitroLib Simple Animation Component
 *  
 * The simple animation component is a major start to automating animations,  
 **/
// #pragmaIncomplete
[AddComponentMenu("Nitro/Base/Simple Animation")]
public class NSimpleAnimation : MonoBehaviour {
	public enum AnimationDirection {
		From, To
	}
	public string animationName;
	public MonoBehaviour onCompleteScript;
	
	// ie: OnMashComplete whereby OnMashComplete(NSimpleAnimation a_sim);
	public string onCompleteMethodName;
	
	public GameObject targetObject;
	public float delay;
	public float time = 1.0f;
    public iTween.EaseType easeType;
    public iTween.LoopType loopType;
	public AnimationDirection animationDirection;
	
	public bool startOnInit;
	
	public NSimpleAnimation nextAnimation;
	
	// transform specific
	public Space space;
	/// <summary>
	/// iTween type name used by StopAnimation; "none" is the default.
	/// </summary>
	protected string tweenType = "none";
	
	private iTween tweenInstance;
    public bool IsAnimating {
        get {
            // Only set when monitorTweenInstance was on at start time, so otherwise this is always
            // false.
            return (tweenInstance != null && tweenInstance.isRunning);
        }
    }
    // just a flag variable so that we conserve speed.
    public bool monitorTweenInstance;
    
	/// <summary>
	/// Subclasses set tweenFn to an iTween call; StartAnimation does nothing without it.
	/// </summary>
	public delegate void TweenFn(GameObject a_go, Hashtable a_args);
	protected TweenFn tweenFn;
	
	// generic args
	protected Hashtable tweenArgs = new Hashtable();
	
	
	/**
	 * NSimpleAnimation
	 * Constructor
	 **/
	public NSimpleAnimation() {

	}
	
	/**
	 * void Start
	 * Called by Unity's MonoBehaviour
	 **/
	void Start() {
		// Shared arguments must be filled in before OnStart lets a subclass add to them or set
		// tweenFn.
		DelayedStart();
		OnStart();
		if(startOnInit) StartAnimation();
	}
	/**
	 * void DelayedStart
	 * The difference with DelayedStart is that it's called when NSimpleAnimation is initialized from the 
	 * outside.  Since calling MonoBehaviour.Start will produce undesired results when called earlier than usual.
	 * Use this instead of Start when you need to intialize the animtion.
	 **/
	void DelayedStart() {
		SetTargetObject();
		
		tweenArgs["time"] = time;
		tweenArgs["delay"] = delay;
		
		tweenArgs["easetype"] = easeType;
		tweenArgs["looptype"] = loopType;
		
		// iTween calls the completion method on this component's object, not on the target.
		tweenArgs["oncompletetarget"] = base.gameObject;
		
		// Local space is sent only for Self; otherwise iTween uses its own default.
		if(space == Space.Self) {
			tweenArgs["islocal"] = true;
		}
		
		tweenArgs["oncomplete"] = "OnAnimationComplete";
	}
	/**
	 * void SetTargetObject()
	 * Basically treats the gameObject where the component resides in as the default target object.
	 * Override or replace, depending on your specific needs.
	 **/
	public virtual void SetTargetObject() {
		if(targetObject == null) targetObject = base.gameObject;
	}
	// When the script is initialized, this delivers the initial parameters to tween
	/**
	 * void OnStart
	 * Called when the in-child of NSimpleAnimation is done with its setup for the animation.
	 **/
	public virtual void OnStart() {
		
	}
	
	/**
	 * void OnAnimationComplete
	 * When ever the animation completes this will be called.  The animation performs informs the completion by calling
	 * the a global script function referred to by onCompletionScript and onComletionMethodName.
	 **/
	public virtual void OnAnimationComplete() {
		// Invoke finds the method by name with no arguments on the script; an empty name is
		// skipped.
		if(onCompleteScript != null && onCompleteMethodName != string.Empty) {
			onCompleteScript.Invoke(onCompleteMethodName, 0);
		}
		// Animations can be chained, and a chain that loops back on itself repeats forever.
		if(nextAnimation) 
			nextAnimation.StartAnimation();
	}
	
	/**
	 * void StartAnimation()
	 * TweenFn points to an iTween animation function
	 **/
	public void StartAnimation() {
		// Lets an animation start before Start has run. It is skipped once tweenFn is set, so
		// later changes to the fields are not picked up.
		if(tweenFn == null) {
			DelayedStart();
			OnStart();
		}
		if(tweenFn != null && targetObject != null) {
			// The target is made active because iTween does not run on inactive objects.
			targetObject.active = true;
			tweenFn(targetObject, tweenArgs);
            if (monitorTweenInstance)
                tweenInstance = targetObject.GetComponent("iTween") as iTween;
        }else{
			NDebug.Log("NO TWEEN FUNCTION!");
		}
	}
	
	/**
	 * void StopAnimation()
	 * Once called, any further animations are discarded
	 **/
	public virtual void StopAnimation() {
		// Stops iTween tweens of tweenType on the target, including ones started by other
		// components.
		if(targetObject != null) iTween.Stop(targetObject, tweenType);
	}


	/**
	 * void OnDestroy
	 **/
	void OnDestroy() {
		StopAnimation();
	}


	/**
	 * void OnDisable
	 **/
	void OnDisable() {
		StopAnimation();
	}


	// as a simple animation it should be able to reset
	/**
	 * void Reset()
	 **/
	public virtual void Reset() {
	
	}


	// common simple animations
	/**
	 * void FadeTo(GameObject, float, float, GameObject, string)
	 * Let's the specific object fade to a specific alpha value
	 **/
	public static void FadeTo(GameObject a_owner, float a_targetAlpha, float a_fadeTime, GameObject a_targetObject, string a_target) {
		Hashtable tweenArgs = new Hashtable();
		
		
		// Fading needs a renderer on the owner.
		tweenArgs["easetype"] = "linear";
		tweenArgs["alpha"] = a_targetAlpha;
		tweenArgs["time"] = a_fadeTime;
		if(a_targetObject != null) {
			tweenArgs["oncomplete"] = a_target;
			tweenArgs["oncompletetarget"] = a_targetObject;
		}
		// Without a target object, no completion callback is sent.
		iTween.FadeTo(a_owner, tweenArgs);
	}
	
	// only works on MESH renderers. no good for GUIText and TextMeshes
	/**
	 * void FadeFrom(GameObject, float, float, GameObject, string)
	 * Instantly sets the specified object's alpha transparency value and fades into the scene to the next defined transparency
	 **/
	public static void FadeFrom(GameObject a_owner, float a_initialAlpha, float a_fadeTime, GameObject a_targetObject, string a_target) {
		Hashtable tweenArgs = new Hashtable();
		
		
		tweenArgs["easetype"] = "linear";
		tweenArgs["alpha"] = a_initialAlpha;
		tweenArgs["time"] = a_fadeTime;
		if(a_targetObject != null) {
			tweenArgs["oncomplete"] = a_target;
			tweenArgs["oncompletetarget"] = a_targetObject;
		}	
		iTween.FadeFrom(a_owner, tweenArgs);
	}

	/**
	 * void ShakeObject(GameObject, Vector3, float)
	 * Shakes the specific object in the xyz directions
	 **/
	public static void ShakeObject(GameObject a_object, Vector3 a_shakeAmount, float a_time) {
		iTween.ShakePosition(a_object, a_shakeAmount, a_time);
	}

	/**
	 * void BlendPositionTo(GameObject, Vector3, Quaternion, float, GameObject, string)
	 * Brings the specified object to a spcified location over a specific amount of time
	 **/
	public static void BlendPositionTo(GameObject a_owner, Vector3 a_endPosition, Quaternion a_endRotation, float a_speed, GameObject a_targetObject, string a_target) {
		
		Hashtable tweenArgs = new Hashtable();
		
		tweenArgs["easetype"] = "linear";
		tweenArgs["time"] = a_speed;
		
		tweenArgs["x"] = a_endPosition.x;
		tweenArgs["y"] = a_endPosition.y;
		tweenArgs["z"] = a_endPosition.z;
		if(a_targetObject != null) {
			tweenArgs["oncomplete"] = a_target;
			tweenArgs["oncompletetarget"] = a_targetObject;
		}
		iTween.MoveTo(a_owner, tweenArgs);
		
		// The same table is reused for the rotation, so it is cleared first to drop the position
		// keys.
		tweenArgs.Clear();
		
		tweenArgs["easetype"] = "linear";
		tweenArgs["time"] = a_speed;
		
		tweenArgs["rotation"] = a_endRotation.eulerAngles;
		tweenArgs["space"] = Space.World;
		if(a_targetObject != null) {
			tweenArgs["oncomplete"] = a_target;
			tweenArgs["oncompletetarget"] = a_targetObject;
		}
		// Both tweens get the callback, so a_target runs twice when a target object is given.
		iTween.RotateTo(a_owner, tweenArgs);
	}
	/**
	 * void BlendPositionTo(GameObject, Transform, float, GameObject, string)
	 * convenience function for blend by transform
	 **/
	public static void BlendPositionTo(GameObject a_owner, Transform a_end, float a_speed, GameObject a_targetObject, string a_target) {
		// a_end must not be null.
		BlendPositionTo(a_owner, a_end.position, a_end.rotation, a_speed, a_targetObject, a_target);
	}
}
