using UnityEngine;
using System.Collections;
using System.Text;

public class NFlowText : MonoBehaviour
{
	private TextMesh textMesh;
	
	public float flowSpeed = 0.2f;
	public bool startOnInit;
	
	private bool isRunning;
	
	private float elapsed;
	
	private string finalString = string.Empty;
	
	void Start ()
	{
		// Whatever text the TextMesh holds at start becomes the string to reveal, and the mesh is
		// then cleared.
		textMesh = gameObject.GetComponent<TextMesh>();
		finalString = textMesh.text;
		textMesh.text = string.Empty;
		
		if (startOnInit) {
			StartFlow();
		}
	}
	
	public void SetText(string a_text)
	{
		// EndFlow runs before the new text is set, so it never shows the whole new string, and
		// before StartFlow because StartFlow does nothing while a flow is running.
		EndFlow();
		textMesh.text = string.Empty;
		finalString = a_text;
		StartFlow();
	}
	
	public bool IsRunning()
	{
		return isRunning;
	}
	
	private IEnumerator _Update()
	{
		StringBuilder str = new StringBuilder();
		
		int pos = 0;
		while (pos < finalString.Length) {
			elapsed += Time.deltaTime;
			
			// One character is shown per flowSpeed seconds, and never more than one per frame.
			// With 0.2 a 30-character line takes about 6 seconds.
			if (elapsed >= flowSpeed) {
				str.Append(finalString[pos++]);
				textMesh.text = str.ToString();
				
				elapsed = 0;
			}
			yield return 0;
		}
		isRunning = false;
	}
	
	private void StartFlow()
	{
		if (!isRunning) {
			isRunning = true;
			
			StartCoroutine("_Update");
		}
	}
	
	public void EndFlow()
	{
		if (isRunning) {
			isRunning = false;
			
			StopCoroutine("_Update");
			textMesh.text = finalString;
		}
	}
}
