/*
 * Sets this renderer's material render queue at Start, default 3000.
 */
using UnityEngine;

public class NRenderQueue : MonoBehaviour
{
	public int renderQueue = 3000;
	
	void Start ()
	{
		renderer.material.renderQueue = renderQueue;
	}
}
