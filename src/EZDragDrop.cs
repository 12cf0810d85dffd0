using UnityEngine;

/// <summary>
/// Delegate type for drag/drop events.  All of the info is stored in the param.
/// </summary>
public delegate void EZDragDropDelegate( EZDragDropParams parms );

/// <summary>
/// Drag and Drop event types
/// </summary>
public enum EZDragDropEvent
{
	/// <summary>
	/// Dragging began
	/// </summary>
	Begin,
	
	/// <summary>
	/// Drag and drop state was updated
	/// </summary>
	Update,
	
	/// <summary>
	/// Drag entered a new object
	/// </summary>
	DragEnter,
	
	/// <summary>
	/// Drag exited an old object
	/// </summary>
	DragExit,
	
	/// <summary>
	/// Drag cancel requested
	/// </summary>
	Cancelled,
	
	/// <summary>
	/// Drag canceled, back at orig. position
	/// Note: this only happens if there is an object to animate
	/// with.  If there is an animation, this is triggered
	/// when the animation finishes.  Otherwise, it's triggered
	/// when a "Cancelled" event is processed.
	/// </summary>
	CancelDone,
	
	/// <summary>
	/// The drag was released over an acceptable drop site
	/// </summary>
	Dropped,
}
