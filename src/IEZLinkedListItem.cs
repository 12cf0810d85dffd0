using UnityEngine;

/// <summary>
/// Implemented by items that can be stored in a linked list.
/// </summary>
public interface IEZLinkedListItem<T>
{
	/// <summary>
	/// The previous and next links to neighbouring items in the list.
	/// </summary>
	T prev { get; set; }
	T next { get; set; }
}
