/*
 * Logs how many Mesh objects Unity holds, including ones not used in any scene, then each one's
 * index and name.
 */
using UnityEngine;

[AddComponentMenu("Nitro/3rd Party Utils/Detect Leaks")]
public class DetectLeaks : MonoBehaviour
{
	public void Start()
	{
		Object[] meshes = Resources.FindObjectsOfTypeAll(typeof(Mesh));
		
		NDebug.Log("Meshes in Memory:" + meshes.Length);
		for(int i = 0;i < meshes.Length;i++)
		{
			NDebug.Log("Meshes #" + i + ": " + ((Mesh)meshes[i]).name);
		}
	}
}
