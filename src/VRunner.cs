using UnityEngine;

public class VRunner : MonoBehaviour
{
	public Visualizer visualizer;
	
	// Use this for initialization
	void Start () 
	{	
		// Build must run before UpdateVisuals. A null visualizer skips both.
		if ( visualizer != null )
			visualizer.Build();
		
		Debug.Log("VOLUME:" + NAudioController.instance.globalVolume);
	}
		
	// Update is called once per frame
	void Update () 
	{	
		if ( visualizer != null )
			visualizer.UpdateVisuals();
	}
}
