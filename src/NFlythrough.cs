/*
 * Flies the scene camera along pathPoints with iTween. Begin either moves a supplied pully
 * transform, or creates a "_CameraPully" object at the camera's pose and reparents the camera
 * under it. The path is then handed to iTween.MoveFrom with linear easing. When the tween
 * completes, OnFlythroughComplete returns the camera to its original parent and destroys the
 * internal pully. LoadMarkers is a separate step that fills pathPoints from groupContainer's
 * children; Start defaults groupContainer to this object's transform.
 */
using UnityEngine;
using System.Collections;

public class NFlythrough : MonoBehaviour
{
	public string groupName;
	public Transform groupContainer;
	
	public float timeToComplete = 10.0f;
	public bool startOnInit;
	
	public Transform[] pathPoints;
	
	private Transform cameraPully;
	private Transform originalParent;
	
	public bool moveToPath = true;
	public bool resetOnComplete = false;
	
	private Vector3 lastPosition;
	
	private NBaseScene scene;
	
	private bool isPullyInternal = true;
	
	void Start ()
	{
		if (groupContainer == null) {
			groupContainer = transform;
		}
	}
	
	private void OnSceneReady(NBaseScene a_scene)
	{
		scene = a_scene;
		
		if (startOnInit) {
			Begin(scene, null);
		}
	}
	
	public void LoadMarkers()
	{
		// Fills only an empty array, taking children in hierarchy order and deactivating each so
		// the markers stay hidden.
		if (pathPoints.Length == 0) {
			 // Load up the locations...
			pathPoints = new Transform[groupContainer.childCount];
			int i = 0;
            foreach (Transform child in groupContainer) {
				pathPoints[i++] = child;
				child.gameObject.active = false;
		    }
		}
	}
	
	private void OnFlythroughComplete()
	{
		if (isPullyInternal) {
			// Respare the camera transform...
			scene.cameraObject.transform.parent = originalParent;
			DestroyObject(cameraPully.gameObject);
		}
		
		NDebug.Log("FLYTHROUGH COMPLETE!!");
	}
	
	private void OnFlythroughStep()
	{
		Vector3 diff = cameraPully.position - lastPosition;
		
		NDebug.Log("STEP: " + diff);
	}
	
	public void Begin(NBaseScene a_scene, Transform a_pully)
	{
		// A null scene keeps the one stored earlier, for example by OnSceneReady, so the camera
		// lookup below needs one of them set.
		if (a_scene != null) {
			scene = a_scene;
		}
		
		if (a_pully != null) {
			// A supplied pully is neither reparented nor destroyed on completion; isPullyInternal
			// limits cleanup to the internal one.
			isPullyInternal = false;
			cameraPully = a_pully;
		}
		else {
			isPullyInternal = true;
			
			GameObject objInternal = new GameObject("_CameraPully");
			objInternal.transform.position = scene.cameraObject.transform.position;
			objInternal.transform.rotation = scene.cameraObject.transform.rotation;
			
			cameraPully = objInternal.transform;
			
			originalParent = scene.cameraObject.transform.parent;
			scene.cameraObject.transform.parent = cameraPully;
		}
		
		Hashtable flyParams = new Hashtable();
		flyParams["easetype"] = "linear";
		flyParams["time"] = timeToComplete;
		flyParams["path"] = pathPoints;
		flyParams["oncompletetarget"] = this.gameObject;
		flyParams["oncomplete"] = "OnFlythroughComplete";
		flyParams["movetopath"] = moveToPath;
		flyParams["stopatend"] = true;
		flyParams["lookinmovedir"] = true;
		flyParams["looptype"] = "none";
		
		iTween.MoveFrom(cameraPully.gameObject, flyParams);
		// Recorded after the tween is set up; OnFlythroughStep measures its difference from this
		// position.
		lastPosition = cameraPully.position;
	}
	
	public void EndFlythrough()
	{
		iTween.Stop(cameraPully.gameObject);
	}
	
	public void OnDrawGizmos()
	{
		// Draws the path as an editor gizmo only when markers are present.
		if (pathPoints.Length > 0) {
			iTween.DrawPath(pathPoints);
		}
	}
}
