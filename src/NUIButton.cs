using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NUIButton : UIButton {

	//used to execute other events
	[System.Serializable]
	public class DetachedEvent
	{
		public POINTER_INFO.INPUT_EVENT evt;
		public MonoBehaviour 			functionContext;
		public string 					functionName;
	}
	
	public List<DetachedEvent> userEvents = new List<DetachedEvent>();
	
	private bool   	_clicked;

	private Color 	originalColor;
	private float 	_elapsed;

	// Clicked for tap events
	public bool clickFlash = true;
	public Color clickedColor = Color.black;
	public float clickTime = 0.2f;

	/// <summary>
	/// Raises the input event.
	/// </summary>
	/// <param name='ptr'>
	/// Pointer events.
	/// directly interact with the system.
	/// </param>
	public override void OnInput (ref POINTER_INFO ptr)
	{
		// Only taps flash; other pointer events still reach the user events and the base button.
		if(clickFlash && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP){
			FlashButton();
		}
		
		foreach(DetachedEvent evtPair in userEvents){
			if(ptr.evt == evtPair.evt && evtPair.functionContext != null && evtPair.functionName.Length > 0)
			{
				Debug.Log("HIT EVENT " + ptr.evt);
				// DontRequireReceiver means a misspelled functionName fails with no error.
				evtPair.functionContext.SendMessage(evtPair.functionName, SendMessageOptions.DontRequireReceiver);
				
			}
		}
		
		base.OnInput (ref ptr);
	}
	
	//recover back to orignal color if deactivated
	protected override void OnDisable(){
		base.OnDisable();
		if(_clicked){
			SetColor(originalColor);
			_elapsed = 0;
			_clicked = false;	
		}
	}
	
	IEnumerator clearButton(){
		// Waiting one frame first keeps the flash visible for at least a frame even when clickTime
		// is tiny.
		yield return 0;
		while((_elapsed += Time.deltaTime) < clickTime)
			yield return 0;
		SetColor(originalColor);
		_elapsed = 0;
		_clicked = false;
	}
	
	//
	// public method for implementing button clicks, including mouse up/down
	//
	public void FlashButton(){
		// A repeated tap during a flash is ignored, so originalColor is not overwritten with
		// clickedColor.
		if(!_clicked){
			_elapsed = 0;
			_clicked = true;
			// originalColor is captured on each new flash, so OnDisable and clearButton restore
			// whatever color the button had then.
			originalColor = color;
			SetColor(clickedColor);
			gameObject.active = true;
			StartCoroutine(clearButton());
		}
	}
}
