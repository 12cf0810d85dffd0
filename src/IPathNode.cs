using UnityEngine;

/// <summary>
/// Interface for nodes that PathFinder interacts with.
/// TUserContext is used to pass in extra info to the
/// interface.  If you want more than one value, pass
/// in a class or struct with the extra info.
/// </summary>
public interface IPathNode<TUserContext>
{
    /// <summary>
    /// The context carries any extra data the node needs to decide whether it can be walked.
    /// </summary>
    bool IsWalkable(TUserContext inContext);
}
