using UnityEngine;

[AddComponentMenu("Nitro/Utils/Sprite Pulse")]
public class SpritePulse : NGameLoopObject 
{	
	//Boolean for storing whether the object should automatically
	//start pulsing
	public bool startOnInit = false;
	
	//The sprite to pulse. If it is not set, it is looked up on this object:
	public AutoSpriteBase linkedSprite;
	
	//If the sprite is a 3d mesh instead, AutoSpriteBase won't work, 
	//so you need to reference a renderer instead:
	private Renderer linkedRenderer;
	
	//Color currently applied to the sprite.
	protected Color currentColor;
	
	//Float value for lowest limit for alpha
	public float minAlpha;
	/// <summary>
	/// Working copy of minAlpha. The exit fade lowers it to 0 while the public field is left
	/// unchanged.
	/// </summary>
	protected float _minAlpha;
	
	//Float value for highest limit for alpha
	public float maxAlpha = 0.5f;
	
	//Boolean to store whether we should be pulsing down(to minAlpha)
	//or pulsing up(to maxAlpha)	
	private bool pulseDown;
	
	//The speed at which the alpha value should increase/decrease
	public float pulseSpeed = 1.0f;
	
	//Pulse count value to for measuring when the pulse should end.
	//-1 indicates that it's an endless pulse
	public int pulseCount = -1;
	/// <summary>
	/// Copied from pulseCount in Prepare, so each new preparation restarts the count.
	/// </summary>
	private int _pulseCount;
	
	//External class and method to invoke when the pulse action completes:
	public GameObject onCompleteScript;
	public string onCompleteMethodName;
	
	//Boolean to store whether the pulse should be done once the color
	//has gone down to zero alpha.
	public bool pulseDownExit = false;
	
	//Boolean to store whether the sprite should be disabled upon completion
	public bool disableOnComplete = false;
	
	//For animating UberShader alpha
	public string colorProperty = "_TintColor";
	
	//For initial color alpha control
	public bool zeroAlpha = false;
	public bool overrideInitialAlpha = true;
	
	//Whether the pulse has been prepared
	private bool ready = false;
	//for work with GUITexture
	private GUITexture gTexture;
	
	// Use this for initialization
	public override void Start () 
	{					
		// Without startOnInit the object is kept out of the game loop. StartPulse enables
		// injection later.
		if ( !startOnInit )
			allowLoopInjection = false;
		
		base.Start();
	}	
	
	public void StartPulse()
	{
		// Already running, so nothing is injected twice.
		if ( NGameController.instance.GameLoopContains(this) )
			return; 
		
		if ( !IsInjected() )
		{
			allowLoopInjection = true;
			this.Inject();
		}
	}
	
	public void StopPulse()
	{
		if ( allowLoopInjection )
		{
			Eject();	
			allowLoopInjection = false;
		}
		
		if ( zeroAlpha )
		{
			currentColor.a = 0.0f;
						
			if ( linkedSprite != null )
				linkedSprite.SetColor(currentColor);
			else if ( linkedRenderer != null )
				linkedRenderer.material.SetColor(colorProperty, currentColor);
			else if ( gTexture != null )
				gTexture.color = currentColor;	
			
		}
	}
	
	private void Prepare()
	{		
		//Retrieve the linked sprite/aligned background/mesh renderer:
		if ( linkedSprite == null )
			linkedSprite = gameObject.GetComponent("AutoSpriteBase") as AutoSpriteBase;
		
		// Lookup order is sprite, then GUITexture, then MeshRenderer. The later lookups run only
		// when no sprite was found.
		if ( linkedSprite == null )
			gTexture = gameObject.GetComponent("GUITexture") as GUITexture;
		
		if ( linkedSprite == null )
			linkedRenderer = gameObject.GetComponent("MeshRenderer") as Renderer;
		
		// With no target found, ready stays false and every update retries Prepare.
		if ( linkedSprite == null && gTexture == null && linkedRenderer == null )
			return; 		
		
		if ( linkedSprite )
		{			
			currentColor = linkedSprite.color; 		
			
			// overrideInitialAlpha takes precedence over zeroAlpha.
			if ( overrideInitialAlpha )
			{
				currentColor.a = minAlpha;
				linkedSprite.SetColor(currentColor);
			}
			else if ( zeroAlpha )
			{
				currentColor.a = 0.0f;
				linkedSprite.SetColor(currentColor);
			}
		}
		else if( linkedRenderer )
		{
			currentColor = linkedRenderer.material.GetColor(colorProperty);
			
			if ( overrideInitialAlpha )
			{
				currentColor.a = minAlpha;
				linkedRenderer.material.SetColor(colorProperty, currentColor);
			}
			else if ( zeroAlpha )
			{
				currentColor.a = 0.0f;
				linkedRenderer.material.SetColor(colorProperty, currentColor);
			}
						
			linkedRenderer.enabled = true;
		}
		else
		{
			currentColor = gTexture.color; 	
			
			if ( overrideInitialAlpha )
			{
				currentColor.a = minAlpha;
				gTexture.color = currentColor;
			}
			else if ( zeroAlpha )
			{
				currentColor.a = 0.0f;
				gTexture.color = currentColor;
			}
		}
				
		// A pulse always begins by fading down.
		ready = true;
		pulseDown = true;
		_pulseCount = pulseCount;
		_minAlpha = minAlpha;
	}
			
	public override void OnGameLoopUpdate ()
	{		
		// The first update only prepares. Fading starts on the next update.
		if ( !ready ) 
		{
			Prepare();
			return;
		}
		
		if ( pulseDown )
		{			
			//Decrease the sprite color's alpha value:
			if ( (currentColor.a -= (pulseSpeed * Time.deltaTime)) <= _minAlpha )
			{
				// A negative count, such as -1, is endless and is never decremented.
				if ( _pulseCount >= 0)
				{
					// Each bound reached uses up one count, so pulseCount counts half-cycles. A
					// count that hits 0 at the top with pulseDownExit reaches -1 at the next
					// bottom and finishes there.
					if ( --_pulseCount <= 0 )
					{
						//Pulse Complete, stop all:
						Eject();						
						// Clearing ready makes a later StartPulse run Prepare again, which
						// restores the count and minimum alpha.
						ready = false;		
						
						//If we can disable the sprite whe nwe are done, do so now
						if ( disableOnComplete && linkedRenderer )
							linkedRenderer.enabled = false;
						
						//Call the complete function:
						if ( onCompleteScript != null && onCompleteMethodName.Length > 0 )
							onCompleteScript.SendMessage(onCompleteMethodName, SendMessageOptions.DontRequireReceiver);
					}
				}
				
				pulseDown = false;
			}
			
			if ( linkedSprite != null )
				linkedSprite.SetColor(currentColor); 
			else if ( linkedRenderer != null )
				linkedRenderer.material.SetColor(colorProperty, currentColor);
			else
				gTexture.color = currentColor; 
		}
		else
		{									
			//Increase the sprite color's alpha value:
			if ( (currentColor.a += (pulseSpeed * Time.deltaTime)) >= maxAlpha )
			{
				if ( _pulseCount >= 0)
				{
					if ( --_pulseCount == 0 )
					{
						//Set the min alpha to zero, and pulse down to exit the FX smoothly
						if ( pulseDownExit )
						{
							_minAlpha = 0.0f;
							pulseDown = true;
						}
						else //Otherwise just exit:
						{
							//Pulse Complete, stop all:	
							Eject();						
							ready = false;	
							
							//If we can disable the sprite whe nwe are done, do so now
							if ( disableOnComplete && linkedRenderer  )
								linkedRenderer.enabled = false;
							
							//Call the complete function:
							if ( onCompleteScript != null && onCompleteMethodName.Length > 0 )
								onCompleteScript.SendMessage(onCompleteMethodName, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				
				pulseDown = true;
			}
			
			if ( linkedSprite != null )
				linkedSprite.SetColor(currentColor); 
			else if ( linkedRenderer != null )
				linkedRenderer.material.SetColor(colorProperty, currentColor);
			else
				gTexture.color = currentColor; 
		}
	}
}
