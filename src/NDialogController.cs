/*
 * Runs scripted dialogs. BeginDialog loads a localized text asset, places tagged characters,
 * parents the scene camera under a temporary pivot object and shows the first line. Each Next call
 * then advances one line until scriptEndLine, after which it restores the camera and clears state.
 * ShowSpeech parses the current line into avatar, camera, tween time and text, and FormatString
 * wraps that text to the dialog's line length. The camera table, current line and pivot are shared
 * across these calls, so BeginDialog must run before Next or ShowSpeech.
 */
using UnityEngine;
using System.Collections;
using System;
using Cyderia;

public class NDialogController : MonoBehaviour 
{
	public static string TextAssetPath="/text/";
	private string[] currentDialogText;
	private NDialog currentDialog;
	/// <summary>
	/// Maps each camera name given by the dialog to its Transform; ShowSpeech looks move targets up
	/// here.
	/// </summary>
	private Hashtable cameras = new Hashtable();
	/// <summary>
	/// One-based: ShowSpeech reads currentDialogText[currentLine-1].
	/// </summary>
	private int currentLine;
	private Vector3 originalCameraPosition;
	private Quaternion originalCameraRotation;
	private Transform sceneCameraTransform;
	private Transform cameraPully;
	
	/// <summary>
	/// Formats the string.
	/// </summary>
	/// <returns>
	/// The string.
	/// </returns>
	/// <param name='s'>
	/// The text to wrap.
	/// </param>
	public string FormatString(string s)
	{
		char[] d = {' '};
				
		String[] words = s.Split(d);
		
		string modText = String.Empty;
		int currentLengthOfLine = 0;
		
		// Greedy wrap where each word counts its length plus one separator. With lineLength 10,
		// "hello big world" builds " hello" (6) and " hello big" (10); "world" would reach 16, so
		// it starts a new line counted as 5, giving "hello big\nworld".
		foreach(String word in words)
		{
			if((currentLengthOfLine + word.Length + 1) <= currentDialog.lineLength)
			{
				modText = modText + ' ' + word;
				currentLengthOfLine += word.Length + 1;
			}
			else
			{
				modText = modText + '\n' + word;
				currentLengthOfLine = word.Length;
			}
		}
		// Drops the separator placed before the first word, whether a space or a newline.
		modText = modText.Remove(0, 1);
		return modText;
	}
	
	/// <summary>
	/// Begins the dialog.
	/// </summary>
	/// <param name='a_dialog'>
	/// The dialog.
	/// </param>
	public void BeginDialog(NDialog a_dialog)
	{
		NDebug.Log("Beginning dialog");
		cameras.Clear();
		currentDialog = a_dialog;
		
		TextAsset res = (TextAsset)(NLocaleController.instance.LoadAsset(TextAssetPath+a_dialog.scriptName, false));
		
		// Hashtable.Add throws if two dialog cameras share a name.
		foreach(NDialog.DialogCamera element in a_dialog.cameras)
			cameras.Add(element.cameraName, element.camera);
		
		foreach(NDialog.CharacterPlacement placements in a_dialog.placements)
		{
			GameObject temp = GameObject.FindWithTag(placements.characterName);
			if(temp!=null)
			{
				NDebug.Log("PLACING TAGGED CHARACTER "+placements.characterName);
				temp.transform.position = placements.placement.position;
				temp.transform.forward = placements.placement.forward;
			}
		}
		
		//Get the original camera position,
		//and attach the scene camera to a pully object
		GameObject trans = new GameObject("_CameraPully");
		// The pivot starts at the camera's pose and that pose is saved, so later moves go through
		// the pivot and Next can put the camera back.
		cameraPully = trans.transform;
		cameraPully.position = currentDialog.scene.cameraObject.transform.position;
		cameraPully.forward = currentDialog.scene.cameraObject.transform.forward;
		originalCameraPosition = cameraPully.position;
		originalCameraRotation = cameraPully.rotation;
		currentDialog.scene.cameraObject.transform.parent = cameraPully;
		
		if(res != null)
		{
			currentLine=a_dialog.scriptStartLine;
			currentDialogText=res.text.Split('\n');
			ShowSpeech();
		}
		else
		{
			NDebug.Log("Dialog Speech File not found!");
		}
	}

	public bool Next()
	{
		// scriptEndLine is inclusive; passing it restores the camera, ends the dialog and clears
		// state, so Next does nothing until the next BeginDialog.
		if(currentDialog == null)
		{
			return false;
		}
		currentLine++;
		if(currentLine <= currentDialog.scriptEndLine)
		{
			ShowSpeech();
			return true;
		}
		else
		{
			// Stops any camera tween first; the camera is unparented before the pivot is destroyed
			// so Destroy does not take the camera with it.
			iTween.Stop(cameraPully.gameObject);
			currentDialog.scene.cameraObject.transform.parent= null;
			currentDialog.scene.cameraObject.transform.position=originalCameraPosition;
			currentDialog.scene.cameraObject.transform.rotation=originalCameraRotation;
			Destroy(cameraPully.gameObject);
			currentDialog.EndDialog();
			currentDialog=null;
			currentLine=0;
			cameras.Clear();
			return false;
		}
	}
	
	public void ShowSpeech()
	{
		// Fields split by '/' come before the first ':', then the text. For example
		// "hero/x/cam1/1.5:Hello" gives avatar "hero", camera "cam1", speed 1.5 and text "Hello";
		// only text up to a second colon is shown.
		string[] splitString = currentDialogText[currentLine-1].Split(':');
		
		string[] cameraAndAnim = splitString[0].Split('/');
		string avatar = cameraAndAnim[0];
		string camera = cameraAndAnim[2];
		// Invariant culture makes "1.5" parse the same in every locale.
		float speed = (float)Convert.ToDouble(cameraAndAnim[3], System.Globalization.CultureInfo.InvariantCulture);
		
		NDebug.Log("Showing speech line:"+splitString[1]);
		if(avatar != null && avatar.Length > 0)
		{
			currentDialog.avatarSet.active=true;
			NDebug.Log("Showing Avatar:"+avatar);
			currentDialog.avatarSet.PlayAnim(avatar, 0);
		}
		else
		{
			currentDialog.avatarSet.active=false;
		}
		
		if(camera != null && camera.Length > 0)
		{
			// A camera name missing from the table leaves the camera where it is.
			if(cameras.Contains(camera))
			{
				NDebug.Log("Movving to camera "+camera);
				Transform cam= (Transform)cameras[camera];

				// A flythrough on the target takes over the motion. Otherwise the pivot tweens for
				// speed seconds, or jumps there when speed is zero or less.
				NFlythrough flythrough = cam.gameObject.GetComponent("NFlythrough") as NFlythrough;
				if(flythrough != null)
				{
					flythrough.Begin(currentDialog.scene, cameraPully);
				}
				else
				{
					if(speed > 0.0f)
					{
						iTween.Stop(cameraPully.gameObject);
						Hashtable htable = new Hashtable();
						htable["easetype"]=currentDialog.easeType;
						htable["time"]=(float)speed;
						htable["x"]=cam.position.x;
						htable["y"]=cam.position.y;
						htable["z"]=cam.position.z;
						iTween.MoveTo(cameraPully.gameObject, htable);
						htable.Clear();
						htable["easetype"]=currentDialog.easeType;
						htable["time"]=(float)speed;
						htable["rotation"]=cam.rotation.eulerAngles;
						htable["space"]=Space.World;
						iTween.RotateTo(cameraPully.gameObject, htable);
						
					}
					else
					{
						cameraPully.position=cam.position;
						cameraPully.forward=cam.forward;
					}
				}
			}
		}
		currentDialog.flowingText.SetText(FormatString(splitString[1]));
	}
}
