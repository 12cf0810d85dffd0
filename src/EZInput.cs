using UnityEngine;

/// <summary>
/// on-screen keyboard info
/// </summary>
public struct KEYBOARD_INFO
{
	/// <summary>
	/// Default functionality of a keyboard.  Determines what
	/// keys are displayed on Mobile OS.  See Unity documentation
	/// for more info
	/// </summary>
	public TouchScreenKeyboardType type;
	
	/// <summary>
	/// Auto-correct text?
	/// </summary>
	public bool autoCorrect;
	
	/// <summary>
	/// Multiple lines of input?
	/// </summary>
	public bool multiline;
	
	/// <summary>
	/// Is the input secure?  (e.g. password)
	/// </summary>
	public bool secure;
	
	/// <summary>
	/// Has an alert keyboard already been shown?
	/// </summary>
	public bool alert;
	
	/// <summary>
	/// Hide what is typed?
	/// </summary>
	public bool hideInput;
	
	/// <summary>
	/// Location to place typed characters in the text
	/// being edited.
	/// </summary>
	public int insert;
}

/// <summary>
/// Generic input delegate
/// </summary>
/// <param name="ptr">
/// A reference to the current input state.
/// </param>
public delegate void EZInputDelegate( ref POINTER_INFO ptr );

/// <summary>
/// Delegate that fires when the key focus changes and the
/// currently focused control has new keyboard info.  This
/// event is fired to inform you of the control with the new
/// keyboard focus and what you should be doing to set up
/// a keyboard for it.
/// </summary>
/// <param name="control">
/// Type IKeyFocusable.  The control that is now receiving
/// key focus.  Has new keyboard info.
/// </param>
public delegate void EZKeyboardCommitDelegate( IKeyFocusable control );
