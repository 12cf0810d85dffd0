using UnityEngine;
using System.Collections.Generic;

/**
 * NISGrid - Isometric Scene Grid
 * A floor of square cells in the grid's local x/z plane; cell (0,0) starts at the grid's origin.
 * The grid's objects are the NISObjects among its children: it keeps which one stands on each
 * cell, places them on their cells and passes the pointer's hover and clicks on to them.
 **/
[AddComponentMenu("Nitro/Base/Isometric Grid")]
public class NISGrid : MonoBehaviour {
	public string gridName;
	/* the group holding the grid's objects; the scene adds it each time the grid is enabled */
	public NISGroupObject rootGroup;
	[HideInInspector]
	public bool rootGroupEnabled;
	/* keeps the scene's camera between minLimit and maxLimit, in grid-local x and z */
	public bool enforceCameraLimits;
	public Vector3 minLimit;
	public Vector3 maxLimit;
	/* the side of one cell */
	public float cellSize = 1.0f;
	
	/* the grid matrix: cell key to the object standing on it */
	private Dictionary<string, NISObject> cells = new Dictionary<string, NISObject>();
	private List<NISObject> objects = new List<NISObject>();
	/* the object under the pointer */
	private NISObject highlighted;
	private NIsometricScene scene;
	
	/**
	 * Shows or hides the grid's objects.
	 **/
	public void EnableContents(bool a_enable) {
		foreach(NISObject o in GetContents()) {
			o.gameObject.SetActiveRecursively(a_enable);
		}
		if(!a_enable) {
			SetHighlighted(null);
			rootGroupEnabled = false;
		}
	}
	
	/**
	 * Clears the grid matrix and places the grid's objects again from their grid positions.
	 **/
	public void Reload(NIsometricScene a_scene) {
		scene = a_scene;
		SetHighlighted(null);
		cells.Clear();
		objects.Clear();
		foreach(NISObject o in GetContents()) {
			Place(o, o.xGridPosition, o.zGridPosition);
		}
	}
	
	public void AddObject(NISObject a_object) {
		if(a_object == null) return;
		AddObject(a_object, a_object.xGridPosition, a_object.zGridPosition);
	}
	
	/**
	 * Places the object with its first cell at (a_x, a_z), then lets it add its own parts.
	 **/
	public void AddObject(NISObject a_object, int a_x, int a_z) {
		Place(a_object, a_x, a_z);
		a_object.OnAddComplete();
	}
	
	/**
	 * Hover: the object on the cell under a_point (a world point) becomes the highlighted one.
	 * Only objects that recieve highlight events are told.
	 **/
	public void HighlightPoint(Vector3 a_point) {
		Vector3 local = transform.InverseTransformPoint(a_point);
		int x = (int)System.Math.Floor(local.x / cellSize);
		int z = (int)System.Math.Floor(local.z / cellSize);
		NISObject o = null;
		cells.TryGetValue(CellKey(x, z), out o);
		SetHighlighted(o);
	}
	
	/**
	 * Updates the grid's objects; a click on the highlighted object runs its default action, or
	 * opens the scene's action list for it.
	 **/
	public void UpdateGrid() {
		for(int i = 0; i < objects.Count; i++) {
			objects[i].UpdateObject();
		}
		
		if(highlighted == null || NGameController.ignoreRemainingClicksInCycle || !Input.GetMouseButtonDown(0))
			return;
		
		NGameController.ignoreRemainingClicksInCycle = true;
		NISAction action = highlighted.defaultAction;
		if(action != null) {
			action.PerformAction(action.source != null ? action.source : highlighted, highlighted);
		}
		else if(scene != null && scene.actionList != null) {
			scene.actionList.Render(highlighted, highlighted);
		}
	}
	
	void Place(NISObject a_object, int a_x, int a_z) {
		RemoveCells(a_object);
		
		a_object.parentGrid = this;
		a_object.xGridPosition = a_x;
		a_object.zGridPosition = a_z;
		a_object.gridKey = CellKey(a_x, a_z);
		for(int x = 0; x < a_object.xCount; x++) {
			for(int z = 0; z < a_object.zCount; z++) {
				cells[CellKey(a_x + x, a_z + z)] = a_object;
			}
		}
		if(!objects.Contains(a_object))
			objects.Add(a_object);
		
		// Centred on its cells, then moved by the offset of the way it faces.
		if(a_object.transform.parent != transform)
			a_object.transform.parent = transform;
		Vector3 p = DirectionOffset(a_object);
		p.x += (a_x + a_object.xCount * 0.5f) * cellSize;
		p.z += (a_z + a_object.zCount * 0.5f) * cellSize;
		a_object.transform.localPosition = p;
	}
	
	void RemoveCells(NISObject a_object) {
		List<string> keys = new List<string>();
		foreach(KeyValuePair<string, NISObject> cell in cells) {
			if(cell.Value == a_object)
				keys.Add(cell.Key);
		}
		for(int i = 0; i < keys.Count; i++) {
			cells.Remove(keys[i]);
		}
	}
	
	void SetHighlighted(NISObject a_object) {
		if(a_object == highlighted) return;
		
		if(highlighted != null && highlighted.recieveHighlightEvents)
			highlighted.ClearHighlight();
		highlighted = a_object;
		if(highlighted != null && highlighted.recieveHighlightEvents)
			highlighted.OnHighlight();
	}
	
	/* the NISObjects among the grid's children, and the root group */
	List<NISObject> GetContents() {
		List<NISObject> contents = new List<NISObject>();
		foreach(Transform child in transform) {
			NISObject o = child.GetComponent("NISObject") as NISObject;
			if(o != null)
				contents.Add(o);
		}
		if(rootGroup != null && !contents.Contains(rootGroup))
			contents.Add(rootGroup);
		return contents;
	}
	
	static Vector3 DirectionOffset(NISObject a_object) {
		switch(a_object.direction) {
			case 1: return a_object.directionOffset1;
			case 2: return a_object.directionOffset2;
			case 3: return a_object.directionOffset3;
			default: return a_object.directionOffset0;
		}
	}
	
	static string CellKey(int a_x, int a_z) {
		return a_x + "," + a_z;
	}
}
