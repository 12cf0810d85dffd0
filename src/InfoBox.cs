/*
 * Shows a timed message box: ShowError and ShowSuccess set the icon and text, then restart _Run,
 * which moves the box into view for showTime seconds and back out. The box is hidden by placing it
 * 500 units up.
 */
using UnityEngine;
using System.Collections;

public class InfoBox : MonoBehaviour
{
	public Renderer successIcon;
	public Renderer errorIcon;
	
	public TextMesh infoText;
	
	private Transform _transform;
	
	public float showTime = 3f;
	private float currentTime;
	
	private Vector3 outOfView = new Vector3(0f,500f,-30f);
	private Vector3 inView = new Vector3(0f,0f,-30f);
	
	private static InfoBox _instance;
	
	public static InfoBox instance
	{
		get {return _instance; }
	}
	
	// Use this for initialization
	private void Start ()
	{
		_instance = this;
		_transform = gameObject.transform;
		
		_transform.localPosition = outOfView;
	}
	
	/// <summary>
	/// A new message replaces the one showing and stays for the full time.
	/// </summary>
	public void ShowError (string a_message)
	{
		errorIcon.enabled = true;
		successIcon.enabled = false;
		
		infoText.text = a_message;
		
		currentTime = 0;
		StopAllCoroutines();
		StartCoroutine(_Run());
		
		NGameController.instance.currentScene.PlayButtonClick(4);
	}
	
	public void ShowSuccess (string a_message)
	{
		errorIcon.enabled = false;
		successIcon.enabled = true;
		
		infoText.text = a_message;
		
		currentTime = 0;
		StopAllCoroutines();
		StartCoroutine(_Run());
	}
	
	private IEnumerator _Run ()
	{
		// Waits one frame before showing, and counts frame time, so the 3 s default is measured in
		// scaled game time.
		yield return 0;
		_transform.localPosition = inView;
		
		while((currentTime += Time.deltaTime) < showTime)
		{
			yield return 0;
		}
		
		_transform.localPosition = outOfView;
	}
}
