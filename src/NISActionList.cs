/*
 * Shows a pop-up menu of an object's actions near the mouse, then runs the action that is clicked.
 * Render fills buttons, reusing cached ones, and then scales the menu up. UpdateList raycasts
 * clicks onto the buttons, runs the chosen action and calls Close. exitState is non-zero while a
 * scale animation runs, which blocks both Render and UpdateList. isActive blocks Render until the
 * closing animation finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NISActionList : MonoBehaviour {

	
	public NISActionButton buttonTemplate;
	public float maxX = 45f;
	public float minX = -70f;
	public float maxY = 0f;
	public float minY = -27.5f;
    /// <summary>
    /// Render subtracts this from y for each button, so -7 places buttons at y 0, 7, 14 and so on.
    /// </summary>
    public float offset = -7;
	
	
	[HideInInspector]
	public bool isActive = false;
	[HideInInspector]
	public NIsometricScene isometricScene;
	
	private RaycastHit hitInfo = new RaycastHit();
	
	private List<NISActionButton> cachedButtons = new List<NISActionButton>(0);
	
	/// <summary>
	/// 1 while a scale tween is running; OnEnterComplete and OnExitComplete reset it to 0.
	/// </summary>
	private int exitState = 0;
	
	private Hashtable tempArgs = new Hashtable();
	
	// Use this for initialization
	
	public void Start () {
	
		this.buttonTemplate.gameObject.SetActiveRecursively(false);
	}
	
	public void Render(NISObject a_object, NISObject a_reciever)
	{

        if (this.isActive || this.exitState != 0) return;

        Vector3 buttonPos = Vector3.zero;
        base.gameObject.active = true;

        //get actions from object and render them appropriately
        NISAction[] actions = a_object.FetchActions();

        // Grid distance is the sum of the x and z gaps. For example, (2,5) to (4,1) gives 2 + 4 =
        // 6, which hides an action whose operationalDist is 5.
        int diffX = Mathf.Abs(a_object.xGridPosition - a_reciever.xGridPosition);
        int diffZ = Mathf.Abs(a_object.zGridPosition - a_reciever.zGridPosition);
        int dist = diffX + diffZ;

		for(int i = 0; i < actions.Length; i++)
		{

            //dont render if dist is bigger than practically plausible
            if (actions[i].operationalDist > 0 && dist > actions[i].operationalDist) continue;


               

			Debug.Log("RENDERING ACTION: " + actions[i].actionName);
			
			NISActionButton b = null;
			
			// Cached buttons are matched by action index, so a skipped action leaves its cached
			// button unchanged.
			if(i < this.cachedButtons.Count)
			{
				b = this.cachedButtons[i];
			}
			else
			{
				GameObject g = Instantiate(this.buttonTemplate.gameObject) as GameObject;
				g.gameObject.transform.parent = this.transform;
				b = g.GetComponent("NISActionButton") as NISActionButton;
				g.transform.localScale = Vector3.one;
				this.cachedButtons.Add(b);				
			}
			
			b.label.text = actions[i].actionName;

			
			b.gameObject.transform.localPosition = buttonPos;
			b.action = actions[i];
            b.reciever = a_reciever;
            // An action's own source takes precedence over the object that was clicked.
            b.source = actions[i].source == null ? a_object : actions[i].source;
			buttonPos.y -= this.offset;
            
            b.gameObject.SetActiveRecursively(true);
			
		}

        if (this.isometricScene.actionCamera != null)
        {
            Vector3 v = this.isometricScene.actionCamera.ScreenToWorldPoint(Input.mousePosition);
            v.z = this.transform.position.z;

            // Keeps the menu inside the bounds. For example, a mouse point at x 60 is clamped to
            // maxX 45.
            if (v.x > this.maxX) v.x = this.maxX;
            if (v.x < this.minX) v.x = this.minX;
            if (v.y > this.maxY) v.y = this.maxY;
            if (v.y < this.minY) v.y = this.minY;

            this.transform.position = v;
        }
        else
        {
            Debug.LogWarning("No action camera is set for the isometric scene.");
        }
		this.isActive = true;
				
		// The menu starts at zero scale and springs to full size over 0.4 s; exitState stays 1
		// until OnEnterComplete.
		this.transform.localScale = Vector3.zero;
		this.exitState = 1;
		
		this.tempArgs.Clear();
		this.tempArgs["scale"] = Vector3.one;
		this.tempArgs["time"] = 0.4f;
		this.tempArgs["easetype"] = iTween.EaseType.spring;
		this.tempArgs["oncomplete"] = "OnEnterComplete";
		this.tempArgs["oncompletetarget"] = this.gameObject;
			
		iTween.ScaleTo(this.gameObject, this.tempArgs);
		
	}
	
	public void UpdateList()
	{
		if(this.exitState != 0) return;
		
        if (Input.GetMouseButtonDown(0))
		{
			Ray r = this.isometricScene.actionCamera.ScreenPointToRay(Input.mousePosition);
			
			// Only colliders on the action layer are hit; the button component sits on the
			// collider's parent object.
			if(Physics.Raycast(r, out this.hitInfo, this.isometricScene.actionCamera.farClipPlane, isometricScene._actionLayer))
			{
				if(this.hitInfo.collider.transform.parent != null)
				{
					NISActionButton b = this.hitInfo.collider.transform.parent.gameObject.GetComponent("NISActionButton") as NISActionButton;
					
					if(b != null)
					{

                        
                        // Sets the controller's static flag before the action runs, then closes
                        // the menu.
                        NGameController.ignoreRemainingClicksInCycle = true;
						Debug.Log ("CLICKED ON ACTION: " + b.action.actionName);
                        b.action.PerformAction(b.source, b.reciever);
						this.Close();
					}
				}
			}
		}
	}
	
	public void Close()
	{
		this.exitState = 1;
			
			this.tempArgs.Clear();
			this.tempArgs["scale"] = Vector3.zero;
			this.tempArgs["time"] = 0.4f;
			this.tempArgs["easetype"] = iTween.EaseType.spring;
			this.tempArgs["oncomplete"] = "OnExitComplete";
			this.tempArgs["oncompletetarget"] = this.gameObject;
			
			// OnExitComplete runs after the menu has shrunk to zero, and only then can Render open
			// it again.
			iTween.ScaleTo(this.gameObject, this.tempArgs);
	}
	
	public void OnEnterComplete()
	{
		this.exitState = 0;
		
		
	}
	
	public void OnExitComplete()
	{
		for(int i = 0; i < this.cachedButtons.Count; i++)
		{
			this.cachedButtons[i].gameObject.SetActiveRecursively(false);
		}
		
		this.exitState = 0;
		this.isActive = false;
	}
}
