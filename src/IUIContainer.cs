using UnityEngine;

/// <summary>
/// Interface defining the methods of a container.  A Draggable
/// is passed into the events so you can drop objects in the
/// container.  It's up to you to set the initial drop offset
/// of objects and to check if there's room for more than one
/// if you want.
/// </summary>
public interface IUIContainer : IEZDragDrop, IUIObject
{
	/// <summary>
	/// Add a child to the container
	/// </summary>
	/// <param name="go"> child to add </param>
	void AddChild( GameObject go );
	
	/// <summary>
	/// Remove a child and make it not a child of the container
	/// </summary>
	/// <param name="go"> child to remove </param>
	void RemoveChild( GameObject go );
	
	/// <summary>
	/// Get/Set the subject of the container.
	/// 
	/// When a sub-class container has a single developer created child
	/// (like scroll lists) that should be treated as the container and
	/// so that the container can be properly positioned when something
	/// is dropped in it, this function can be implemented to point to
	/// that child.
	/// </summary>
	void AddSubject( GameObject go );
	
	/// <summary>
	/// Remove the subject
	/// </summary>
	/// <param name="go"></param>
	void RemoveSubject( GameObject go );
}
