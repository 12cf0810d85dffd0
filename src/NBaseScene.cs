/*
 * Runs one scene: it builds a lookup of its child states, registers with the scene and audio
 * controllers, plays the entrance transition and background music, then steps a simple state
 * machine on every game-loop tick. Start does the setup in a fixed order. Broadcasting
 * OnSceneReady makes this scene's own override enter firstState. The entrance ends in
 * EnterComplete, which may start a countdown to nextScene. Each tick, OnGameLoopUpdate runs the
 * current state until it reports done, then switches to that state's nextState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Nitro/Base/Base Scene")]
public class NBaseScene : NGameLoopObject
{
	protected NSceneController sceneController;
    public NSimpleAnimation enterTransition;
    public NSimpleAnimation exitTransition;
    /// <summary>
    /// Seconds the scene lives once its entrance completes; TimedUpdate counts this field down in
    /// place, and a value of zero or less starts no timer.
    /// </summary>
    public float lifespan = 0f;
    /// <summary>
    /// When true and there is an enterTransition, Start wires the transition but does not start it,
    /// so EnterComplete is not reached from Start.
    /// </summary>
    public bool deferEntrance = false;
	public AudioClip backgroundMusic;

    //bgm streaming
    public string remoteBgmUrl;
    public bool useRemoteBgm;
    public bool useLocalDirPrefixBgm;
    public bool autoCacheBgm;

	public bool useConnectingScene = true;
	public AudioClip[] extraSounds;
	public bool stopAudioOnExit;
    
    public string firstState = "Preload";
	public string sceneName;
    public string nextScene;
    public NDialogController[] dialogControllers;
	public GameObject cameraObject;
	protected Camera sceneCamera;
	protected AudioListener sceneListener;
	
	public List<NBaseState> states;
	/// <summary>
	/// Keyed by each state's stateName and filled in Start from the states list.
	/// </summary>
	protected Hashtable stateTable = new Hashtable();
	protected NBaseState currentState;

    /// <summary>
    /// -1 means no music index yet; local clips store the audio controller's index, while remote
    /// tracks store 0.
    /// </summary>
    protected int bgmIndex = -1;
	
	protected NAudioController audioController;

	public bool entranceComplete = false;

    #region public calls

    /// <summary>
    /// Called when the entrance transition ends, or directly from Start when there is none; it runs
    /// the scene hook before the current state's hook.
    /// </summary>
    public void EnterComplete()
    {
        entranceComplete = true;
        this.OnEnterComplete();

        if (this.currentState != null)
        {
            this.currentState.OnEnterComplete();
        }

        //begin timer
        if (this.lifespan > 0f)
        {
            this.StartCoroutine(this.TimedUpdate());
        }

    }

    public string GetCurrentState()
    {
        if (this.currentState == null) return null;
        return this.currentState.stateName;
    }

    public NBaseState FindStateByName(string a_name)
    {
        // A missing key gives null from the Hashtable indexer, and the cast passes that null
        // through.
        return ((NBaseState)stateTable[a_name]);
    }

    public void RemoteBgmFallback()
    {
        if (this.backgroundMusic != null)
        {
            // Reuses an instance of the clip that is already playing on the Bgm stream, so that
            // calling this again does not start a second copy.
            this.bgmIndex = this.audioController.IsSoundPlaying(this.backgroundMusic, NAudioController.SoundStreamType.Bgm);
            if (this.bgmIndex == -1)
            {
                this.bgmIndex = this.audioController.PlayAudio(
                    this.backgroundMusic,
                    NAudioController.SoundStreamType.Bgm, true);
            }
        }
    }

    public void PlayButtonClick(int a_idx)
    {
        if (this.extraSounds.Length > 0)
        {
            this.audioController.PlayAudio(this.extraSounds[a_idx], NAudioController.SoundStreamType.Fx, false);
        }
    }

    public void PlayBackgroundMusic()
    {
        //first, if using remote, check the controller for the track..
        //if yep, continue to play, otherwise, stream
        if (this.useRemoteBgm)
        {
            // A remote track that is already playing is left running and recorded as index 0.
            if (this.audioController.IsRemoteTrackPlaying(this.remoteBgmUrl))
            {
                this.bgmIndex = 0;
                return;
            }

            //attempt to fetch local dir file
            if (this.useLocalDirPrefixBgm)
            {
                // bgmIndex is set to 0 without waiting for the stream; RemoteBgmFallback is passed
                // as the callback and plays backgroundMusic instead.
                this.audioController.StreamLocalTrack(this.remoteBgmUrl, new NGameController.VoidReturnFunction(this.RemoteBgmFallback), null);
                this.bgmIndex = 0;

            }
            else
            {
                
                //otherwise----
                if (this.audioController.StreamExternalTrack(
                    this.remoteBgmUrl,
                    null,
                    this.autoCacheBgm,
                    new NGameController.VoidReturnFunction(this.RemoteBgmFallback),
                    null))
                {
                    // Unlike the local-dir branch, bgmIndex becomes 0 only when
                    // StreamExternalTrack returns true; otherwise it keeps its previous value.
                    this.bgmIndex = 0;
                }
            }
           
        }
        else
        {
            if (this.backgroundMusic != null)
            {
                this.bgmIndex = this.audioController.IsSoundPlaying(this.backgroundMusic, NAudioController.SoundStreamType.Bgm);
                if (this.bgmIndex == -1)
                {
                    this.bgmIndex = this.audioController.PlayAudio(
                        this.backgroundMusic,
                        NAudioController.SoundStreamType.Bgm, true);
                }
            }
        }
    }

    public int GetBgmIndex()
    {
        return this.bgmIndex;
    }

	public AudioListener GetListener()
	{
		return this.sceneListener;
	}
	
	public Camera GetSceneCamera()
	{
		return this.sceneCamera;
	}
	
	public NSceneController Controller()
	{
		return(this.sceneController);		
	}
	
	public void ExitComplete()
	{
        this.OnExitComplete();
		// Undoes the InjectSoundCenter call made in Start, before the scene object is destroyed.
		this.audioController.EjectSoundCenter();
		if(this.stopAudioOnExit) this.audioController.StopAllAudio(true);
	    Destroy(this.gameObject);
	}

    public virtual void OnEnterComplete()
    {
	}
	
	public virtual void SetState(string a_state)
	{
		// An unknown name only clears currentState, so OnGameLoopUpdate stops running any state.
		if(this.stateTable.Contains(a_state))
		{
			if(this.currentState != null)
            this.currentState.gameObject.SetActiveRecursively(false);

			this.currentState = ((NBaseState)this.stateTable[a_state]);
			// The new state is activated before ActivateState, so its objects are live when it
			// starts.
			this.currentState.gameObject.SetActiveRecursively(true);
			this.currentState.ActivateState(this);
		}
		else
		{
			this.currentState = null;
		}
    }

    #endregion

    #region private calls

    private IEnumerator TimedUpdate()
    {
        while (this.enabled)
        {
            // Counts down once per frame. For example, a lifespan of 2 at 60 fps reaches zero
            // after about 120 frames and then loads nextScene once.
            this.lifespan -= Time.deltaTime;
            if (this.lifespan <= 0f)
            {
                    this.sceneController.NextScene(this.nextScene);
                yield break;
            }
            yield return 0;
        }

    }

    #endregion
    #region iNGameLoop

    public virtual void OnExitComplete()
    {
	}
	
	public override void OnSceneReady (NBaseScene a_scene)
	{
		base.OnSceneReady (a_scene);
		
		// An empty firstState leaves the scene with no state until SetState is called.
		if(this.firstState.Length > 0)
		{
			this.SetState(this.firstState);
		}

    }
    #endregion


    public virtual void OnStart() {
    }
   
	
	public override void OnGameLoopUpdate ()
	{
		if(this.currentState != null)
		{
			// RunState returning true means the state has finished. EndState runs before the
			// switch, and an empty nextState leaves no current state.
			if(this.currentState.RunState())
			{
					this.currentState.EndState();
				if(this.currentState.nextState.Length > 0)
				{
					this.SetState(this.currentState.nextState);
				}
				else
				{
					this.currentState = null;
				}
			}
		}
    }
   
    public override void Start ()
	{

		if(this.gc == null)
		{
			// gc is set here before base.Start so LockOrientation can run first.
			this.gc = NGameController.instance;
		}
			
		this.gc.LockOrientation();

        base.Start ();
		
		int a = 0;
		
		//add states to state manager
		for(a = 0; a < this.states.Count; a++)
		{
			// Hashtable.Add throws on a duplicate stateName. Each state is deactivated until
			// SetState chooses it.
			this.stateTable.Add(this.states[a].stateName, this.states[a]);
            this.states[a].gameObject.SetActiveRecursively(false);
		}

		//register with game controller
		this.sceneController = NGameController.instance.GetSceneController();
		this.audioController = NGameController.instance.GetAudioController();
		// The controllers must be fetched before the broadcast and before the audio calls that
		// follow.
		this.sceneController.RegisterAsInitial(this);

		this.audioController.InjectSoundCenter();
		this.audioController.InitAudioVolumes();

		//get the scenes camera
		if(this.cameraObject)
		{
			this.sceneCamera = this.cameraObject.GetComponent("Camera") as Camera;
			this.sceneListener = this.cameraObject.GetComponent("AudioListener") as AudioListener;
		}
		


        NDebug.Log("Broadcasting OnSceneReady..");
		//fire the scene ready event
		this.gameObject.BroadcastMessage("OnSceneReady", this, SendMessageOptions.DontRequireReceiver);
        NDebug.Log("Broadcast Complete");
        this.OnStart();
        //if we have a transition, use it and exit
		if(this.enterTransition != null)
		{
			if(this.enterTransition.onCompleteScript == null)
			{
				// A transition that already has a completion target keeps it, and EnterComplete is
				// then not wired to it here.
				this.enterTransition.onCompleteScript = this;
				this.enterTransition.onCompleteMethodName = "EnterComplete";
			} if(!this.deferEntrance)
			this.enterTransition.StartAnimation();
		}
		else
		{
			// Without a transition, the entrance completes at once, before the background music
			// starts in the last step of Start.
			this.EnterComplete();
		}
		

		//play scene background music and extra sounds loaded
		this.PlayBackgroundMusic();
		
	}

    #region monobehaviour calls
    #endregion
	
}
