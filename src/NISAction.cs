/*
 * A base component for an action offered in the isometric action menu; subclasses override
 * PerformAction, and NISActionList filters actions by operationalDist, where 0 means any distance.
 */
using UnityEngine;

public class NISAction : MonoBehaviour {

	public string actionName;
	public NISObject source;
	public int operationalDist;
	
	/// <summary>
	/// Receives the button's source and the receiving object; the default does nothing.
	/// </summary>
	public virtual void PerformAction (NISObject a_source, NISObject a_isometricObject) {
	
	}
}
