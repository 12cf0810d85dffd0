/*
 * Scrolls a renderer's texture offset on each game-loop tick while injected. Start caches the
 * shared or per-instance material, StartRotator injects the update and StopRotator ejects it.
 */
using System;
using UnityEngine;

[AddComponentMenu("Nitro/Utils/UV Rotator (Single)")]
public class UVRotator : NGameLoopObject {
	public float scrollSpeed 	= 0.4f;
	public Vector2 pivot		= new Vector2(0.5f, 0.5f);
	
	public string shaderTexName = "_MainTex";
	
	public bool useSharedMaterial;		//Whether to use the object's material, or the shared one
	
	private Material rm;
	
	public override void Start () 
	{		
		base.Start();
		
		rm = useSharedMaterial ? renderer.sharedMaterial : renderer.material;
	}
	
	public void StartRotator()
	{
		allowLoopInjection = true;
		Inject();
	}
	
	public void StopRotator()
	{
		Eject();
	}
	
	/// <summary>
	/// The offset is time times speed times pivot, wrapped to 0–1, e.g. time 3, speed 0.4, pivot
	/// 0.5 gives 0.6.
	/// </summary>
	public override void OnGameLoopUpdate ()
	{		
		//update texture:
		rm.SetTextureOffset(shaderTexName, new Vector2(Time.time * scrollSpeed * pivot.x % 1, Time.time * scrollSpeed * pivot.y % 1));		
	}
}
