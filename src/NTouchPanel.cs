using UnityEngine;

/** 
 * NTouchPanel.cs
 * NitroLib TouchPanel 
 *  
 * NTouchInput provides interactions with touch gestures.  Such as dragging and touching.  The check
 * is done within the OnInput part of the input system.
 **/ 
public class NTouchPanel : NUIObject {
	/// <summary>
	/// Single-bit flags, so several can be set together in SetFlags.
	/// </summary>
	public const int FLAG_MOVED = 0x00000001;
	public const int FLAG_DRAGGED = 0x00000002;
	public const int FLAG_RELEASED = 0x00000004;
	public const int FLAG_PRESSED = 0x00000008;
	public const int FLAG_SWIPED = 0x00000010;
	public const int FLAG_TAPPED = 0x00000020;
	
	[HideInInspector]
	public long SetFlags;
	
	// Used to help derive swipes.
	private float pressStartTime;
	
	[HideInInspector]
	public POINTER_INFO pointerInfo;
	// when the Touch panel routes the input into the OnMButton function for example, the 
	// input parameter defines the POINTER_INFO what about when we decide to save this for use 
	// later in a ScrollList for example?
	public bool saveLastPosition;
	
	// swipe gesture detection
	public bool detectSwipe = true;
	public float swipeMinimumDistance = 10;
	public float swipeMinimumTime = 0.1f;
	/**
	 * NTouchPanel
	 * Constructor
	 **/
	public NTouchPanel() {

	}
	/**
	 * void OnInput
	 * Called when the given NUIObject receives input from the NGUIController
	 **/
	public override void OnInput(POINTER_INFO ptr) {
		// A disabled control passes input to the base class without setting any flags.
		if(!m_controlIsEnabled) {
			base.OnInput(ptr);
			return;
		}
		// bit mask the pointer_info
		if(inputDelegate != null) {
			// The delegate can change ptr before the flags are worked out.
			inputDelegate(ref ptr);
		}
		// Flags only describe the latest event, never earlier ones.
		SetFlags = 0;
		switch(ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.MOVE:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				SetFlags |= FLAG_MOVED;
				break;
			case POINTER_INFO.INPUT_EVENT.DRAG:
				SetFlags |= FLAG_DRAGGED;
			break;
			case POINTER_INFO.INPUT_EVENT.PRESS:
				SetFlags |= FLAG_PRESSED;
				// Used to help derive swipes.
				pressStartTime = Time.time;
            break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				SetFlags |= FLAG_RELEASED;
				// When using swipe detection, check time from init and length from start point
				if(detectSwipe) {
					// A swipe is a fast release: at most swipeMinimumTime seconds after the press
					// (0.1 by default) and more than swipeMinimumDistance (10) from the start
					// point.
					if((Time.time - pressStartTime <= swipeMinimumTime) &&
						MathS.Distance(ptr.devicePos, ptr.origPos) > swipeMinimumDistance) {
						SetFlags |= FLAG_SWIPED;
					}
				}
			break;
			case POINTER_INFO.INPUT_EVENT.TAP:
                SetFlags |= FLAG_TAPPED;
			break;
		}
        // Saved after the delegate has changed it, so later readers see the adjusted pointer.
        pointerInfo = ptr;
        
        base.OnInput(ptr);
    }
}
