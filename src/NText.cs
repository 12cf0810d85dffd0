/*
 * Sets up a TextMesh and its renderer material in Start, then shows text through the Text
 * property, which wraps lines with NStringUtils when lineLength is positive. SetFlowingText
 * reveals a string one character at a time with the _Update coroutine. EndFlow stops that
 * coroutine and shows the whole string. Color reads and writes go through the material chosen in
 * Start, so they need Start to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class NText : MonoBehaviour
{
	
	public string textValue = string.Empty;
	public TextAlignment textAlignment = TextAlignment.Left;
	public TextAnchor textAnchor = TextAnchor.UpperLeft;
	public TextMesh textMesh = null;
	public Shader textShader = null;
	public int lineLength = 0;
	public float lineSpacing = 1.0f;
	public float characterSize = 1.0f;
	
	//
	//	use qick material instancing (not instantiation)
	//
	
	public bool sharedMaterial = false;
	public Font font = null;
	public Material fontMaterial = null;

	//color properties should be available to everyone to manage
	//some default properties are provided for your convenience
	public bool overrideColor = false;
	public Color color = Color.black;
	public string colorProperty = "_Color";
	

	private string finalString = string.Empty;
	
	//properties
	public float flowSpeed = 0.02f;
	
	//
	//	internals
	//
	Renderer meshRenderer;
	Material materialInstance;

	public int maxLines = 1;
	public bool useLocalizedText = false;
	public string localizedText = string.Empty;
	
	public bool useAsColorSetter = false;
		
	// Use this for initialization
	void Start ()
	{

		textMesh = GetComponent("TextMesh") as TextMesh;
		meshRenderer = GetComponent("MeshRenderer") as MeshRenderer;
		
		if(textMesh == null)
		{
			textMesh = gameObject.AddComponent("TextMesh") as TextMesh;
			textMesh.alignment = textAlignment;
			textMesh.anchor = textAnchor;
			textMesh.font = font;
			textMesh.characterSize = characterSize;
		}
		
		if(meshRenderer == null)
		{
			meshRenderer = gameObject.AddComponent("MeshRenderer") as MeshRenderer;
		}
		
		//common properties
		textMesh.lineSpacing = lineSpacing;
		
		
		//set the material
		if(sharedMaterial)
		{
			// Setting the color on a shared material changes every renderer that uses that
			// material, not only this one.
			renderer.sharedMaterial = fontMaterial;
			if(overrideColor)
				renderer.sharedMaterial.SetColor(colorProperty, color);
			materialInstance = renderer.sharedMaterial;
		}
		else{
			// Reading renderer.material gives this renderer its own copy, so the shader and color
			// changes stay local.
			renderer.material = fontMaterial;
			if(textShader != null)
				renderer.material.shader = textShader;
			
			if(overrideColor)
				renderer.material.SetColor(colorProperty, color);
			materialInstance = renderer.material;
		}
		
		// The material and color are already applied before the object is destroyed, so a color
		// set on a shared material remains.
		if(useAsColorSetter)
		    Destroy(gameObject);
		//if you are using localized text then textValue is ignored at runtime
		else if(!useLocalizedText)
		{
			if(textValue.Length > 0)
				Text = textValue;
		}
		else
			Text = NLocaleController.instance.GetString(localizedText);
	}
	
	
	//color setters
	
	public void SetColor(Color a_newColor){
		renderer.material.SetColor(colorProperty, a_newColor);
	}
		
	public Color TextColor
	{
		// An empty colorProperty makes the getter return black without touching the material.
		get{ return colorProperty.Length > 0 ? materialInstance.GetColor(colorProperty) : Color.black; }
		set{ materialInstance.SetColor(colorProperty, value); }
	}
	
	public string Text
	{
		get{
			return textMesh.text;
		}
		set{
			if(lineLength > 0)
			{
				// A maxLines of 1 or less uses the overload without a line limit.
				if(maxLines <= 1)
					textMesh.text = NStringUtils.FormatString(value, lineLength);
				else
					textMesh.text = NStringUtils.FormatString(value, lineLength, maxLines);
			}
			else
				textMesh.text = value;
		}
	}
	
	public void SetFlowingText(string a_text)
	{
		// The flow is stopped before the text is cleared and replaced so that EndFlow does not
		// show the full new string at once.
		EndFlow();
		Text = string.Empty;
		finalString = a_text;
		StartFlow();
	}
	
	/// <summary>
	/// StartFlow checks this flag so only one _Update coroutine runs at a time.
	/// </summary>
	bool isRunning = false;
	
	public void Hide(bool a_hide)
	{
		if(a_hide)
			this.renderer.enabled = false;
		else
			this.renderer.enabled = true;
	}
	
	public bool IsRunning()
	{
		return isRunning;	
	}
	
	
	float elapsed = 0.0f;
	
	IEnumerator _Update()
	{
		StringBuilder builder = new StringBuilder();
		
		int pos = 0;
		
		while(pos < finalString.Length)
		{
			// Frame time builds up until it reaches flowSpeed, then one character is added. For
			// example, with flowSpeed 0.02 and frames of about 0.0167 s, the total reaches 0.0333
			// on the second frame, so one character appears every two frames.
			if((elapsed += Time.deltaTime) >= flowSpeed)
			{
				builder.Append(finalString[pos++]);
				Text = builder.ToString();
				elapsed = 0.0f;
			}
			yield return 0;
		}
		
		isRunning = false;
	}
	
	void StartFlow()
	{
		if(!isRunning)
		{
			isRunning = true;
			// The coroutine is started by name so that StopCoroutine("_Update") in EndFlow can
			// stop it.
			StartCoroutine("_Update");
		}
	}
	
	public void EndFlow()
	{
		if(isRunning)
		{
			isRunning = false;
			StopCoroutine("_Update");
			// The full string is set on textMesh directly, so it skips the line wrapping in Text.
			textMesh.text = finalString;
		}
	}
}
