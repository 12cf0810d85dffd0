using UnityEngine;

using System.Collections.Generic;

/**
 * NISGroupObject : Isometric Group Object
 * A complex object composing of various other objects
 **/

/* composite class extends the NISObject */
public class NISGroupObject : NISObject {

	/*
	 List of child objects, which are actually NISObjects themselves
	 */
	public List<NISObject> children;

    /*
     Overriden virtual func, OnAddComplete.
     Called after the object has been successfully placed on the grid.  Works differently from Init()
     * In a composite object, iterate thru each sub-object, adding it to the grid.
     */
	public override void OnAddComplete() {
		// Child grid positions are offsets from the group's own cell, so a child at (1,2) in a
		// group at (4,4) lands on cell (5,6).
		foreach(NISObject o in children) {
			// Children are only placed once the group itself has been added, because parentGrid
			// and the group's position are needed first.
			parentGrid.AddObject(o, xGridPosition + o.xGridPosition, zGridPosition+o.zGridPosition);
		}
	}
	
    /* end OnAddComplete */
}
/* end NISGroupObject */
