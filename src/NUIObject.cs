using UnityEngine;

/**
 * NUIObject.cs
 * NitroLib UI Object
 *
 * Base of the Nitro controls that take input from the UI library as it delivers it to a control.
 **/
public class NUIObject : MonoBehaviour {
	// A disabled control still receives input but is meant to ignore it.
	protected bool m_controlIsEnabled = true;
	
	// Called with the pointer before the control works with it, and may change it.
	public EZInputDelegate inputDelegate;
	
	/**
	 * void OnInput
	 * Called when the control receives input; subclasses override it.
	 **/
	public virtual void OnInput(POINTER_INFO a_ptr) {
		
	}
}
