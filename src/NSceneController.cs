/*
 * Changes scenes: the first scene given to RegisterAsInitial becomes current, and NextScene runs
 * that scene's exit transition, if any, before OnExitTransitionComplete purges the level and loads
 * the named scene or "Connection". Start must run first to cache the controller.
 */
using UnityEngine;

[AddComponentMenu("Nitro/Controllers/Scene Controller")]
public class NSceneController : MonoBehaviour {
	
	private NBaseScene currentScene = null;
	
	//Cached GC
	private NGameController gc = null;
	
	string nextSceneName;
	 
	void Start () 
	{
		gc = NGameController.instance;
	}
	
	/// <summary>
	/// Throws if no scene was registered.
	/// </summary>
	public void NextScene(string a_nextScene)
	{
		nextSceneName = a_nextScene;
		
		if(currentScene.exitTransition != null)
		{
			currentScene.exitTransition.onCompleteScript = this;
			// The transition calls back by this name, so renaming the method breaks it.
			currentScene.exitTransition.onCompleteMethodName = "OnExitTransitionComplete";
			currentScene.exitTransition.StartAnimation();
		}
		else
		{
			OnExitTransitionComplete();
		}
		
		
	}
	public string GetNextSceneName() {
		return nextSceneName;
	}
	
	protected void OnExitTransitionComplete()
	{
		GameObject mainCam = GameObject.FindWithTag("MainCamera");
		if(mainCam != null) {
			Camera cam = mainCam.GetComponent("Camera") as Camera;
			if(cam != null) {
				cam.backgroundColor = Color.black;
			}
		}
		
		
		currentScene.ExitComplete();
		gc.PurgeLevel();
		if(currentScene.useConnectingScene) {
			NDebug.Log("Loading connecting scene");
			Application.LoadLevel("Connection");
		}else {
			NDebug.Log("Loading scene " + nextSceneName);
			Application.LoadLevel(nextSceneName);
		}
	}
	
	public NBaseScene GetCurrentScene()
	{
		return currentScene;
	}
	
	public void RegisterAsInitial(NBaseScene a_scene)
	{
		if(currentScene == null)
		{
			currentScene = a_scene;
		}
	}
}
