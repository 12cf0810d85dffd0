/*
 * Turns raw touches into per-hand gestures (tap, double tap, swipe, hold, moving) and averages
 * tilt samples into one acceleration value. Start registers ControlUpdate in the game controller's
 * early loop, so it runs each frame before the normal and late members, even while the game is not
 * running. A touch that begins on the left half of the screen is tracked in leftTouch and one on
 * the right half in rightTouch. Later phases of a touch are matched back to its record by
 * fingerId. Callers poll the records through the getters or GUIHitTest instead of receiving
 * events, and tap and swipe results are cleared on the next update.
 */
using UnityEngine;

[AddComponentMenu("Nitro/Controllers/Touch Controller")]
public class NInputController : MonoBehaviour {
	
	enum ControlState {
		WaitingForTouch,
		SingleTouch,
		MultiTouch,
		Pinch,
		Expanding,
		WaitingForNoFingers
	}
	
	public enum GestureType {
		NoGesture,
		StartGesture,
		SwipeGesture,
		HoldGesture,
		MovingGesture,
		TapGesture,
		DoubleTapGesture,
		MultiRightTapGesture
	}
	
	public class TouchInfo {
		public int fingerDown;
		public Vector2 fingerStartPosition;
		public Vector2 fingerDownPosition;
		public int fingerDownFrame;
		public GestureType gesture;
		public float firstTouchTime;
		public Touch touch;
		public float lastReleaseTime;
		
		// GESTURE INFO
		public int gesturePointIdx;
		public float gestureTimeDelta;
		public bool usingGesture;
		public int pointCount;
		public float[] gesturePoints = new float[2];
	}		
	
	
		
	/// <summary>
	/// Starting in WaitingForNoFingers means the first update with no fingers down runs
	/// ResetControlState, which leaves every record with fingerDown -1 and NoGesture.
	/// </summary>
	ControlState state = ControlState.WaitingForNoFingers;
	/// <summary>
	/// The same three records are reused for every touch, so a reference returned by a getter keeps
	/// changing as new touches arrive.
	/// </summary>
	protected TouchInfo leftTouch = new TouchInfo();
	protected TouchInfo rightTouch = new TouchInfo();
	protected TouchInfo rightTouch2 = new TouchInfo();
	public TouchInfo singleTouch;
	/// <summary>
	/// Computed once when the component is created. For example, on a 960-pixel-wide screen it is
	/// 480, and a touch beginning at x = 480 counts as left-hand.
	/// </summary>
	private float screenHalfWidth = Screen.width/2f;
	private float screenHalfHeight = Screen.height/2f; 
	
	// Internal Variables
	public bool usingTouchInput = true;
	public bool usingDevice = true;
	public bool usingTiltInput = false;
	public Vector3 deviceAcceleration = Vector3.zero;
	public float swipeTimeLimit = 0.5f;
	public float tapTimeLimit = 0.2f;
	
	// Use this for initialization
	void Start () {		
		NDebug.Log("Screen Dimensions: " + screenHalfWidth + " * " + screenHalfHeight);
		NGameController.instance.AddToGameLoop("InputController", ControlUpdate, NGameController.LoopPriority.Early);			
	}

	/// <summary>
	/// Seeds the two-value gesture buffer with the finger's current position and resets the gesture
	/// timer. GetGesture only turns usingGesture off and always returns 0.
	/// </summary>
	public void StartGesture( TouchInfo a_info )
	{
		a_info.gesturePointIdx = 0;
		a_info.usingGesture = true;
		a_info.gestureTimeDelta = 0.0f;
		a_info.gesturePoints[0] = a_info.fingerDownPosition.x;
		a_info.gesturePoints[1] = a_info.fingerDownPosition.y;
	}
	
	public int GetGesture( TouchInfo a_info )
	{
		a_info.usingGesture = false;
		return 0;
	}
	
	
	
	public TouchInfo GetSingleTouch()
	{
		return singleTouch;
	}
		
	public TouchInfo GetLeftTouch()
	{
		return leftTouch;
	}

	public TouchInfo GetRightTouch()
	{
		return rightTouch;
	}
	
	public TouchInfo GetRightTouch2()
	{
		return rightTouch2;
	}
	
	public void EnableTouchInput(bool a_enable)
	{
		usingTouchInput = a_enable;
	}

	public void EnableTiltInput(bool a_enable)
	{
		usingTiltInput = a_enable;
	}
	
	/// <summary>
	/// Without a device, only a mouse press made this frame is tested. With a device, the test uses
	/// the last position of the most recently started touch, and only while that finger is still
	/// down (fingerDown other than -1).
	/// </summary>
	public bool GUIHitTest( GUITexture a_object )
	{
		if(!usingDevice)
		{
			if(Input.GetMouseButtonDown(0))
			{
				return a_object.HitTest(Input.mousePosition);			
			}
			return false;
		}
		if(state != ControlState.WaitingForTouch)
		{
			if(singleTouch != null)
			{
				if(a_object != null && singleTouch.fingerDown != -1)
				{
					if(a_object.HitTest(singleTouch.fingerDownPosition))
					{
						return true;
					}
				}
			}
		}		
		return false;
	}
	

	// Update is called once per frame
	public void ControlUpdate()
	{
		if(usingTouchInput)
		{
			int numTouches = Input.touchCount;
			
			if(numTouches == 0 && state != ControlState.WaitingForTouch)
			{
				// Check for reset state, aka we are waiting for the last finger to be released....
				ResetControlState();
			return;
			}
			
			// Clear up Tap and swipe gestures
			if(leftTouch.gesture == GestureType.TapGesture || leftTouch.gesture == GestureType.SwipeGesture)
			{
				leftTouch.gesture = GestureType.NoGesture;
			}
			if(rightTouch.gesture == GestureType.TapGesture || rightTouch.gesture == GestureType.SwipeGesture)
			{
				rightTouch.gesture = GestureType.NoGesture;
			}
			
			if(rightTouch2.gesture == GestureType.TapGesture || rightTouch2.gesture == GestureType.SwipeGesture)
			{
					rightTouch2.gesture = GestureType.NoGesture;
			}
			else
			{
				if(numTouches == 1)
				{
					state = ControlState.SingleTouch;
				} else if(numTouches >= 2)
				{
					state = ControlState.MultiTouch;
				}
				
				int i = -1;
				foreach (Touch touch in Input.touches) {
					i++;
					if(touch.phase == TouchPhase.Began) 
					{					
						// Determine left hand or right hand control
						TouchInfo tInfo = ((touch.position.x <= screenHalfWidth) ? leftTouch : rightTouch);
						
						if(tInfo == rightTouch)
						{
							// A second right-hand touch that begins while rightTouch is still in
							// StartGesture (not yet moved or held) goes to rightTouch2 instead of
							// replacing rightTouch.
							if(tInfo.gesture == GestureType.StartGesture)
							{
								tInfo = rightTouch2;
							}
						}
						tInfo.firstTouchTime = Time.time;
						tInfo.gesture = GestureType.StartGesture;
						tInfo.fingerDown = touch.fingerId;
						tInfo.fingerStartPosition = touch.position;
						tInfo.fingerDownPosition = touch.position;					
						tInfo.fingerDownFrame = Time.frameCount;
						tInfo.touch = touch;
						// singleTouch refers to one of the three records, not a copy, so it
						// follows whichever touch began last.
						singleTouch = tInfo;
					} else if(touch.phase == TouchPhase.Moved) 
					{
						// Determine left hand or right hand control
						TouchInfo tInfo = ((touch.fingerId == leftTouch.fingerDown) ? leftTouch : (touch.fingerId == rightTouch2.fingerDown) ? rightTouch2 : rightTouch);
						tInfo.fingerDownPosition = touch.position;					
						tInfo.gesture = GestureType.MovingGesture;	
						tInfo.fingerDownFrame = Time.frameCount;
					} else if(touch.phase == TouchPhase.Stationary) 
					{
						
						// Determine left hand or right hand control
						TouchInfo tInfo = ((touch.fingerId == leftTouch.fingerDown) ? leftTouch : (touch.fingerId == rightTouch2.fingerDown) ? rightTouch2 : rightTouch);
						tInfo.fingerDownFrame = Time.frameCount;
						// for one frame we need to set it to hold...
						if(Time.time - tInfo.firstTouchTime > tapTimeLimit)
						{
							tInfo.gesture = GestureType.HoldGesture;			
						}
					} else {				
						// Any other phase, such as ended or canceled, is handled here as a
						// release.
						TouchInfo tInfo = ((touch.fingerId == leftTouch.fingerDown) ? leftTouch : (touch.fingerId == rightTouch2.fingerDown) ? rightTouch2 : rightTouch);
						
						tInfo.fingerDown = -1;					
						tInfo.fingerDownFrame = Time.frameCount;
						float distTime = Time.time - tInfo.firstTouchTime;
						// A swipe is a touch that moved and was released within swipeTimeLimit of its
						// first touch.
						if(tInfo.gesture == GestureType.MovingGesture && (distTime < swipeTimeLimit) )
						{
							// Determine if it was a swipe just after this...
							tInfo.fingerDownPosition = touch.position;
							tInfo.gesture = GestureType.SwipeGesture;
						} else if(tInfo.gesture == GestureType.StartGesture && (distTime < tapTimeLimit))
						{
							// Tap...

							if(tInfo.lastReleaseTime == 0.0f)
							{
								// If rightTouch2 is still in StartGesture when a tap is released,
								// both that tap and rightTouch2 are reported as
								// MultiRightTapGesture.
								if(rightTouch2.gesture == GestureType.StartGesture)
								{
									rightTouch2.gesture = GestureType.MultiRightTapGesture;
									tInfo.gesture = GestureType.MultiRightTapGesture;
								} else
								{	
									tInfo.gesture = GestureType.TapGesture;
								}
								tInfo.lastReleaseTime = Time.time;
							}
							else
							{
								// A lastReleaseTime of 0 means no earlier tap is waiting to be
								// paired. For example, a tap released at t = 1.0 stores 1.0. A
								// second tap released at 1.3 is 0.3 s later, under 0.4 s, so it
								// becomes a double tap and the stored time resets to 0. A tap at
								// 1.6 after one at 1.0 counts as a single tap and stores 1.6.
								if(Time.time - tInfo.lastReleaseTime < 0.4f)
								{
									tInfo.gesture = GestureType.DoubleTapGesture;
								}
								else
								{
									tInfo.gesture = GestureType.TapGesture;																
								}
								tInfo.lastReleaseTime = tInfo.gesture == GestureType.TapGesture ? Time.time : 0.0f;
							}
							
						} else {
							tInfo.gesture = GestureType.NoGesture;//Just let go
						}
						distTime = 0.0f;
					}
				}
			}
		}
		if(usingTiltInput)
		{
			// Samples weighted by their time are divided by the total sample time. With no events,
			// the value stays zero.
			deviceAcceleration.x = deviceAcceleration.y = deviceAcceleration.z = 0.0f;
			float accumulatedTime = 0.0f;
			foreach (AccelerationEvent accEvent in Input.accelerationEvents) 
			{
		        deviceAcceleration += accEvent.acceleration * accEvent.deltaTime;
				accumulatedTime += accEvent.deltaTime;
			}
			if(accumulatedTime > 0.0f)
			{
				// Example: one sample of (0,1,0) lasting 0.01 s and one of (0,0,0) lasting 0.03 s
				// sum to (0,0.01,0) over 0.04 s, giving y = 0.25.
				deviceAcceleration *= 1.0f/accumulatedTime;
			}
		}
		
	}
			
	/// <summary>
	/// Setting the state to WaitingForTouch stops ControlUpdate from resetting again on later
	/// frames with no fingers down.
	/// </summary>
	public void ResetControlState()
	{
		state = ControlState.WaitingForTouch;
		leftTouch.fingerDown = -1;
		rightTouch.fingerDown = -1;
		rightTouch2.fingerDown = -1;

		leftTouch.gesture = GestureType.NoGesture;			
		rightTouch.gesture = GestureType.NoGesture;			
		rightTouch2.gesture = GestureType.NoGesture;						
	}
}
