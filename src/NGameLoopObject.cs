/*
 * Joins a component to the game controller's update loop under a unique key, so that
 * OnGameLoopUpdate is called at the chosen priority. Awake builds the key. Start, via Inject,
 * registers it once. Enabling and disabling the component add and remove it while it counts as
 * injected. Eject removes it for good. Subclasses override OnGameLoopUpdate, and OnSceneReady
 * stores the scene that broadcasts it.
 */
using UnityEngine;

[AddComponentMenu("Nitro/Base/Game Loop Object")]
public class NGameLoopObject : MonoBehaviour
{
	private bool isInjected = false;
	protected bool sceneReady = false;
	protected NGameController gc;
	public bool allowLoopInjection = true;
	public NGameController.LoopPriority loopPriority = NGameController.LoopPriority.Normal;
	protected NBaseScene scene;
    private string internalName = string.Empty;

    /// <summary>
    /// Shared by all instances and increased in each Awake, so the first object gets 11. An object
    /// named "Crate" would then get the key "Crate11".
    /// </summary>
    private static int gameLoopId = 10;

    void Awake()
    {
        gameLoopId++;
        this.internalName = this.gameObject.name + gameLoopId;
    }
	
	// Use this for initialization
	public virtual void Start ()
	{
		

		this.gc = NGameController.instance;
		this.Inject();
	}
	
	public virtual void OnSceneReady(NBaseScene a_scene)
	{
		this.scene = a_scene;	
		this.sceneReady = true;
	}
	
	public void Inject()
	{
        // The isInjected check stops a second registration, and allowLoopInjection set to false
        // keeps the object out of the loop.
        if (this.internalName.Length > 0 && !this.isInjected && this.allowLoopInjection)
		{
            NGameController.instance.AddToGameLoop(this.internalName,
                new NGameController.VoidReturnFunction(this.OnGameLoopUpdate), loopPriority);
			this.isInjected = true;
		}
	}
	
	public bool IsInjected()
	{
		return(this.isInjected);
	}
	
	public void Eject()
	{
		if(this.isInjected)
		{
            NGameController.instance.RemoveFromGameLoop(this.internalName, loopPriority);
			// Clearing the flag also stops OnEnable from adding the object back.
			this.isInjected = false;
		}
	}
	
	// A disabled or destroyed object leaves the loop; it stays injected and rejoins when enabled.
	public virtual void OnDisable()
	{
		if(this.isInjected) 
		{
			NGameController.instance.RemoveFromGameLoop(this.internalName, loopPriority);
		}
	}
	
	public virtual void OnEnable()
	{
		if(this.isInjected)
		{
			NGameController.instance.AddToGameLoop(this.internalName,
				new NGameController.VoidReturnFunction(this.OnGameLoopUpdate), loopPriority);
		}
	}
	
	public virtual void OnGameLoopUpdate()
	{
	}
}
