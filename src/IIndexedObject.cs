using UnityEngine;

/// <summary>
/// Implemented by objects that carry an index.
/// </summary>
public interface IIndexedObject
{
	/// <summary>
	/// This object's index, which can be read and set.
	/// </summary>
	int Index { get; set; }
}
