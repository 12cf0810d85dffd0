using UnityEngine;

using System.Collections.Generic;

/**
 * NISObject - Isometric Scene Object
 * This is the standard update for the NObject component,
 * and this should be the base class for all your nis objects
 **/

public class NISObject : MonoBehaviour {

    /* the host grid for the isometric object */
    [HideInInspector]
    public NISGrid parentGrid;
    /* original action set for this isometric object */
	public NISAction[] actions;


	/*
	 Isometric Object Profile, contains meta information
	 */
	public NISObjectProfile profile;
	
	// if an object is docked, we combine both lists into one
	private List<NISAction> mergedList;
	private NISObject mergedDock;
	/*
	 Default action to initally call, when the object is clicked on
	 */
	public NISAction defaultAction;
	

    /*
     Is this object dragable? if so, place it on the grid
     */
	public bool ghost          = false;  /* is the object draggable? */

	/*
	 Is the object dock-able?  If so, you can docked things to it.
	 */

	// #dock
	public int containerId     = -1;     /* the item's container */

	// static properties
	/*
	 Where the object lies on the grid
	 */
	public int xGridPosition;    
	public int zGridPosition;

	/// <summary>
	/// Footprint in cells; an object with xCount 2 and zCount 3 covers six cells.
	/// </summary>
	public int xCount          = 1;      /* the number of grids it occupies, in the X direction */
	public int zCount          = 1;      /* the number of grids it occupies, in the Z direction */
	/// <summary>
	/// Each direction value pairs with directionOffset0 to directionOffset3.
	/// </summary>
	public int direction;                /* the direction the object is facing [0,3] - N,E,S,W */
	public bool isWall         = true;

	// if ghost is true, do not set this property.
    /* what's docked on the object */
	public NISObject docked;             /* whatever's currently docked on the object */

    /*
     Shadow properties
     The shadow component, which is a child of the parent, and
     * invisible to the grid, is invisible, but casts a shadow on the
     * the viewport
     */
    public UnityEngine.Transform shadow;      /* the parent object's shadow component; invisible to grid, but casts shadow. */
    /// <summary>
    /// Name used to find the shadow child object.
    /// </summary>
    public string shadowName        = "Shadow";

    /*
     In the case of virtual objects, we support grid oriented copy & paste and as such some values are stored
     * here and used internally for caluclation.
     * This property are the final difference between the object and its parent object
     */
    public int calculatedXCount;  /* used internally */
    /// <summary>
    /// Holds the size difference from the parent object for virtual copy and paste.
    /// </summary>
    public int calculatedZCount;  /* used internally */

    /*
     Used internally
     */
    [HideInInspector]
    public string gridKey;         /* the name of the key in the grid matrix relative to this object */

    /*
     the spacing to accommodate for the different object rotations (diagonal stacking)
     */
    public Vector3 directionOffset0 = Vector3.zero;    /* offset correction for the different grid angles; useful in centering the objects on the grid */
    public Vector3 directionOffset1 = Vector3.zero;
    public Vector3 directionOffset2 = Vector3.zero;
    public Vector3 directionOffset3 = Vector3.zero;

	/// <summary>
	/// Transform where a docked object is placed.
	/// </summary>
	public Transform dockPosition;     /* reference to the docking position transform */

	// event settings
	public bool recieveHighlightEvents;

	public string objectName;
	
	/// <summary>
	/// Empty by default; subclasses override it to react to highlighting.
	/// </summary>
	public virtual void OnHighlight() {

	}

    /* Called when ClearHighlight is called by the host object */
    public virtual void ClearHighlight() {

	}
	
	/**
	 * Called from the grid when movement is about to take place -- called by the grid object
	 **/
	public virtual void UpdateObject() {
		
	}
	
	/**
	 * Called after the object has been successfully placed on the grid.  Works differently from Init()
	 **/
	public virtual void OnAddComplete() {

	}
	/**
	 * Called before the object is to be removed from the grid.
	 **/
	public virtual void OnRemoveComplete() {

	}
	
	/**
	 * True indicates that of a dock is hovering the object and the return value indicates
	 * of a custom message has been dispatched
	 **/
	public virtual bool CustomInsertionEvent() {
		// send the action I wanna do
		return false;
	}
	/*
	 After the action is over, do what with a_successFn with it
	 */
	public virtual void RunCustomEvent(NGameController.VoidReturnFunction a_successFn, NGameController.VoidReturnFunction a_failedFn) {
		
	}
	/*
	 Call this function to get the object's current initial/dock-extended action list
	 */
	public virtual NISAction[] FetchActions() {
		// there is something docked, we merge!
		if(docked == null) {
			// With nothing docked, the object's own array is returned directly, so callers can
			// change the original actions.
			return actions;
		}
		
		// The merged list is built once for each docked object and cached. It is not rebuilt if
		// either actions array is changed afterwards.
		if(mergedList == null || mergedDock != docked) {
			mergedList = new List<NISAction>(actions);
			mergedDock = docked;
			
			// Each docked action's source is rewritten to point at the docked object, so the
			// action runs against its real owner rather than this host.
			for(int i = 0; i < docked.actions.Length; i++) {
				// compensate for the fact the actions is really owned by the docked object, not this object
				// update the NISAction source
				docked.actions[i].source = docked;
			}
			// The host's actions come first, followed by the docked object's actions.
			mergedList.AddRange(docked.actions);
		}
		
		// A fresh array is returned on each call, so callers cannot change the cached list.
		return mergedList.ToArray();
	}
}
