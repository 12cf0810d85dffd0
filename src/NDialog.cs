/*
 * A dialog panel that plays its enter transitions and then hands itself to the scene's dialog
 * controller at dialogCtrlIdx through BeginDialog. While it runs, Update reads TAPPED from
 * touchPanel: a tap first completes the flowing text, then advances the controller with Next.
 * EndDialog plays the exit transitions, and their callback destroys the object when destroyOnExit
 * is set. The scene reference comes from OnSceneReady or from BeginDialog(NBaseScene), and it
 * gates both the controller hand-off and tap handling.
 */
using UnityEngine;
using System.Collections.Generic;

public class NDialog : MonoBehaviour
{
	public int dialogCtrlIdx = 0;
	
	public string scriptName;
	public int scriptStartLine;
	public int scriptEndLine;
	public int lineLength = 30;
	
	public iTween.EaseType easeType;
	
	public List<CharacterPlacement> placements;
	public List<DialogCamera> cameras;
	
	public NSimpleAnimation[] enterTransitions;
	public NSimpleAnimation[] exitTransitions;
	
	public NFlowText flowingText;
	
	public bool startOnInit;
	public bool destroyOnExit = true;
	
	private Font dialogFont;
	
	public PackedSprite avatarSet;
	
	public NTouchPanel touchPanel;
	
	public MonoBehaviour onCompleteObject;
	public string onCompleteMethodName;
	
	public GameObject moveable;
	
	[HideInInspector]
	public NBaseScene scene;
	
	[System.Serializable]
	public class CharacterPlacement {	
		
		public string characterName;
		public Transform placement;
	}
	
	[System.Serializable]
	public class DialogCamera {	
		public string cameraName;
		public Transform camera;
	}
	
	private void OnSceneReady(NBaseScene a_scene)
	{
		// Stored before BeginDialog so that OnEnterComplete can reach the dialog controllers.
		scene = a_scene;
		
		if (startOnInit) {
			BeginDialog();
		}
	}
	
	public void BeginDialog(NBaseScene a_scene)
	{
		scene = a_scene;
		BeginDialog();
	}
	
	public void BeginDialog()
	{
		gameObject.active = true;
		
		if (moveable != null) {
			moveable.SetActiveRecursively(true);
		}
		
		// The avatar set starts hidden each time the dialog begins.
		avatarSet.active = false;
		
		// Only the first enter transition calls OnEnterComplete, so the dialog controller's
		// BeginDialog runs once.
		for (int i = 0; i < enterTransitions.Length; i += 1) {
			// Set up done update manually
			if (i == 0) {
				enterTransitions[i].onCompleteScript = this;
				enterTransitions[i].onCompleteMethodName = "OnEnterComplete";
			}
			
			enterTransitions[i].StartAnimation();
		}
	}
	
	public void EndDialog()
	{
		for (int i = 0; i < exitTransitions.Length; i += 1) {
			// Set up done update manually
			exitTransitions[i].onCompleteScript = this;
			// Every exit transition gets this callback, so OnExitComplete can run once per
			// transition.
			exitTransitions[i].onCompleteMethodName = "OnExitComplete";
			
			exitTransitions[i].StartAnimation();
		}
	}
	
	private void OnEnterComplete()
	{
		NDebug.Log("ENTER COMPLETE" + scene + " ");
		// The index must fall inside dialogControllers: with dialogCtrlIdx 2 and two controllers,
		// nothing starts.
		if (scene != null && scene.dialogControllers.Length > dialogCtrlIdx) {
			NDebug.Log("Found dialog controller");
			scene.dialogControllers[dialogCtrlIdx].BeginDialog(this);
		}
	}
	
	private void OnExitComplete()
	{
		NDebug.Log("DIALOG EXITED!");
		
		if (destroyOnExit) {
			DestroyObject(gameObject);
		}
	}
	
	public void Update()
	{
		// Without a scene, a matching controller or a touch panel, taps are not read at all.
		if (scene != null && scene.dialogControllers.Length > dialogCtrlIdx && touchPanel != null) {
			// While text is still flowing, a tap only completes the text.
			if ((touchPanel.SetFlags & NTouchPanel.FLAG_TAPPED) > 0) {
				if (flowingText.IsRunning()) {
					flowingText.EndFlow();
					// Clearing SetFlags consumes the tap so that the next frame does not act on it
					// again.
					touchPanel.SetFlags = 0;
				}
				else {
					scene.dialogControllers[dialogCtrlIdx].Next();
					touchPanel.SetFlags = 0;
				}
			}
		}
	}
}
