using UnityEngine;
using System.Collections.Generic;

 /** 
 * NIsometricScene.cs
 * NitroLib IsometricScene 
 * The Isometric Scene directs the Isometric Grid lists and the action lists  
 **/ 

[AddComponentMenu("Nitro/Base/Isometric Scene")]
public class NIsometricScene : NBaseScene {

    /* generated grid map data */
	public List<NISGrid> grids;
    /* the starting location for the scene */
	public string firstGridName;

	// configure this emtpy if you're using a different camera.
    /* the camera to track */
	public Camera actionCamera;
	/// <summary>
	/// Transform the camera follows when allowTracking is set.
	/// </summary>
	public Transform trackingObject;
	
	// where it comes back to if it ails
	// #cameraReturning
    /* sometimes the camera needs to come back to the point of origin */
	public Vector3 cameraResetPosition;
	public Vector3 cameraResetRotation;
	/// <summary>
	/// When true, SetTrackingObject snaps the camera to cameraResetPosition relative to the new
	/// target.
	/// </summary>
	public bool resetCameraToTracking = true;
    public bool allowTracking;

	/// <summary>
	/// The only grid that is shown and updated; EnableGrid changes it.
	/// </summary>
	protected NISGrid currentGrid;
	/*
	 The tracking of the camera grid
	 */
	public GameObject dropLocator;
	public Transform dropLocatorPivot;
	/*
	 Is the scene during the course of the game mobile? As opposed to static
	 */
	public bool mobilePlatform;
	// #dataInitialization
	[HideInInspector]
    /* the layer of the grid */
    public int _gridLayer;
    /* the layer of the action */
	[HideInInspector]
	public int _actionLayer;
    /* create a layer mask for the layers */
	public int gridLayer = 15;
	/// <summary>
	/// These are layer indices, not masks; StartupGrids turns them into masks.
	/// </summary>
	public int actionLayer = 16;
    /* the action list we are showing */
	public NISActionList actionList;
    /* determine if the camera is on the grid? */
	[HideInInspector]
	public bool onGrid;
	/*
	 Raycasting information used to find out the grid object the pointer is under
	 */
	public RaycastHit hitInfo = new RaycastHit();

	// #tracking
	private Vector3 trackingSourcePosition;
	/// <summary>
	/// trackingFinalPosition is the camera goal: its start point plus the total movement of the
	/// target.
	/// </summary>
	private Vector3 trackingFinalPosition;
	private Vector3 trackingSourceDelta;
	private Vector3 newPosition;

    /// <summary>
    /// Static, so turning it off stops grid input in every scene.
    /// </summary>
    public static bool enabledGrid = true;
    /* the scene init */
    public override void Start() {
        // The base scene must finish starting before the grids are set up.
        base.Start();
        /* the start process begins from here */
        StartupGrids();
    }
    /* The grid intializer object */
    public void StartupGrids() {
        /* Initially set the other objects state to deactivated */
        for (int i = 0; i < grids.Count; i++) {
            // Every grid except the first is hidden before EnableGrid runs, so only one grid is
            // ever visible.
            NISGrid grid = (NISGrid)grids[i];
            /* if the parsed grid isn't the first one we're looking for, de-activate */
            if (grid != null && grid.gridName != firstGridName)
                grid.EnableContents(false);
        }
        // Runs before the layer masks are set, so anything that uses _gridLayer inside EnableGrid
        // still sees 0.
        EnableGrid(firstGridName);
        /* if the action list object isn't null, set the compartively*/
        if (actionList != null)
            actionList.isometricScene = this;
        /* we need to create a layermask */
        _gridLayer = 1 << gridLayer;
        // A layer number becomes a single-bit mask, for example layer 16 gives 1<<16 = 65536.
        _actionLayer = 1 << actionLayer;
        /* This creates a cross platform support */
        mobilePlatform = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer);
    }
	
    /**
     * Retrieve the grid from the grid list - works with internal grids as well
     **/
	public NISGrid GetGrid(string a_grid) {
		// A null or empty name finds no grid. If names repeat, the first match wins.
		if(a_grid == null || a_grid.Length == 0)
			return null;

		for(int i = 0; i < grids.Count; i++) {
			if (grids[i].gridName == a_grid) {
				return grids[i];
			}
		}
		return null;
	}

    /* get the current gride the camera is on */
	public NISGrid GetCurrentGrid() {
		return currentGrid;
	}
	/**
	 * Initializes a grid for all interactions and shows it, de-hards the others
	 **/
	public NISGrid EnableGrid(string a_grid) {
		// An empty or unknown name leaves the current grid unchanged.
		if(a_grid == null || a_grid.Length == 0)
			return currentGrid;
		
		NISGrid newGrid = GetGrid(a_grid);
		if(newGrid == null)
			return currentGrid;
        // Asking for the grid already shown skips the hide, show and reload steps.
        if (newGrid != null && newGrid != currentGrid) {
            /* if the current grid isn't emoty */
            if (currentGrid != null)
                currentGrid.EnableContents(false);

			newGrid.EnableContents(true);
            /* this is the dude that displays it */
            newGrid.Reload(this);
            currentGrid = newGrid;
        }
		// Runs even if the grid was already current, so the root group is added again each time.
		UnityEngine.Debug.Log("Adding root group from " + newGrid);
		newGrid.AddObject(newGrid.rootGroup);
		newGrid.rootGroupEnabled = true;

        /* set sa camera as parent of the grid */
		sceneCamera.transform.parent = currentGrid.transform;
		sceneCamera.gameObject.SetActiveRecursively(true);

		return currentGrid;
	}
	
	
	// cause the camera to dwell on an object
	/**
	 * Turns the camera to face the tracking object; assuming the camera is still connected
	 **/
	public void FocusCamera() {
		if(allowTracking && trackingObject != null)  {
			// Movement of the target since the last time its position was sampled.
			trackingSourceDelta.x = trackingObject.position.x-trackingSourcePosition.x;
			trackingSourceDelta.y = trackingObject.position.y-trackingSourcePosition.y;
			trackingSourceDelta.z = trackingObject.position.z-trackingSourcePosition.z;
			
			if(trackingSourceDelta != Vector3.zero) {
				// The camera goal moves by the same amount, keeping its offset from the target.
				trackingFinalPosition = trackingSourceDelta + trackingFinalPosition;
				trackingSourcePosition = trackingObject.position;
			}
			
			// Focusing snaps the camera straight to the goal, with no smoothing.
			sceneCamera.transform.position = trackingFinalPosition;
		}
	}
	/**
	 * [asset] void setTrackingObject
	 **/
	public void SetTrackingObject(Transform a_trackingObject){
		trackingObject = a_trackingObject;

		if(resetCameraToTracking) {
			// #cameraReturning
			
			Transform p =  sceneCamera.transform.parent;
			// The camera is briefly parented to the target so cameraResetPosition is read in
			// target space, then the old parent is restored.
			sceneCamera.transform.parent = trackingObject;
			sceneCamera.transform.localPosition = cameraResetPosition;
			sceneCamera.transform.parent = p;
			
		}
		// a_trackingObject must not be null. The current positions become the starting point for
		// later movement.
		trackingSourcePosition = a_trackingObject.position;
		
		trackingFinalPosition = sceneCamera.transform.position;
	}
	
    /**
     * update the camera position etc
     **/
	// #tracking
	public void UpdateCamera() {
		if(allowTracking && trackingObject != null) {
			// updating the origial mouse source delta
			trackingSourceDelta.x = trackingObject.position.x-trackingSourcePosition.x;
			trackingSourceDelta.y = trackingObject.position.y-trackingSourcePosition.y;
			trackingSourceDelta.z = trackingObject.position.z-trackingSourcePosition.z;
			
			if(trackingSourceDelta != Vector3.zero) {
				trackingFinalPosition = trackingSourceDelta + trackingFinalPosition;
				trackingSourcePosition = trackingObject.position;
			}

			// With no grid shown, the camera is not limited.
			if(currentGrid == null || !currentGrid.enforceCameraLimits) {
				// Using Time.deltaTime as the blend factor covers a fraction of the remaining
				// distance each frame, so the camera slows as it nears the goal.
				sceneCamera.transform.position = Vector3.Lerp(sceneCamera.transform.position,
                                                              trackingFinalPosition,
                                                              Time.deltaTime);

			}else{
				// CAMERA LIMITING CODE
				Vector3 finalLocal = currentGrid.transform.InverseTransformPoint(trackingFinalPosition);
				
				newPosition = Vector3.Lerp(sceneCamera.transform.localPosition, finalLocal, Time.deltaTime);
				// Only x and z are clamped; height is not limited.
				if(newPosition.x > currentGrid.maxLimit.x) {
					newPosition.x = currentGrid.maxLimit.x;
				}else if(newPosition.x < currentGrid.minLimit.x){
					newPosition.x = currentGrid.minLimit.x;
				}
				if(newPosition.z > currentGrid.maxLimit.z) {
					newPosition.z = currentGrid.maxLimit.z;
				}else if(newPosition.z < currentGrid.minLimit.z){
					newPosition.z = currentGrid.minLimit.z;
				}
				sceneCamera.transform.localPosition = newPosition;
			}
		}
	}
	// #gameLoop
    /*
     Core game loop
     */
	public override void OnGameLoopUpdate() {
        base.OnGameLoopUpdate();
		
		// The camera keeps following the target even while grid input is turned off.
		UpdateCamera();
		
		if(!enabledGrid) return;
		
		
		// check if the action lists are active
		if(actionList != null && actionList.isActive) {
			actionList.UpdateList();
		}
		// update the grid based on the mouse down position
		if(currentGrid != null) {

			// Mobile has no hover pointer, so the mouse-over raycast only runs on desktop.
			if(!mobilePlatform) {
				// For the PC, do the raycast at the mouse location
				Ray r = sceneCamera.ScreenPointToRay(Input.mousePosition);
				// The raycast only hits colliders on the grid layer, up to the camera's far clip
				// plane.
				if(Physics.Raycast(r, out hitInfo, sceneCamera.farClipPlane, _gridLayer)) {
					onGrid = true;
					// highlight is for the mouse over event -- calls only one for mouse over
					// moved to the grid
					currentGrid.HighlightPoint(hitInfo.point);
				}else{
					onGrid = false;
				}
			}
			currentGrid.UpdateGrid();
		}
		
		
	}
	

}
/* end nisometricscene */
