/*
 * Lets a scene object play its clips either through its own AudioSource or through the shared
 * audio controller taken from NGameController in Start. Each control method uses internalSource
 * when one exists and otherwise forwards the call to the controller, passing this emitter. With
 * detachedSource set, Start adds an AudioSource when none is assigned and, if start is also set,
 * begins playing index 0.
 */
using UnityEngine;

[AddComponentMenu ("Nitro/Audio Emitter")]
public class NAudioEmitter : MonoBehaviour {
    public AudioClip[]  sounds              = null;
    public NAudioController.SoundStreamType  soundType   = NAudioController.SoundStreamType.Fx;
    [HideInInspector] public float      internalVolume  = 0.5f;
    /// <summary>
    /// -1 means no controller channel is assigned; OnMuteAudio checks it.
    /// </summary>
    [HideInInspector] public int        clipIndex       = -1;       
    [HideInInspector] public AudioSource internalSource = null;

    public bool         looping         = false;
    public bool         detachedSource  = false;
    public bool         start           = false;
    private int         audioSourceIndex   = 0;
    private NAudioController _ac        = null;

    void Start () {
        // NGameController.instance must exist before this Start runs, or every controller call
        // below fails.
        _ac = NGameController.instance.GetAudioController();
        if(detachedSource) {
            if(internalSource == null) {
                internalSource = gameObject.AddComponent("AudioSource") as AudioSource; 
            }

            // start only takes effect in detached mode.
            if(start) {
                StartMusic();
            }
        }
    }

    public bool IsPlaying() {
        if(internalSource != null) {
            return internalSource.isPlaying;
        } else {
            return _ac.IsPlaying(this);
        }
    }

    public void Pause() {
        if(internalSource != null) {
            internalSource.Pause();
        } else {
            _ac.PauseAudio(this);   
        }
    }
    
    public void Resume() {
        if(internalSource != null) {
            internalSource.Play();
        } else {
            _ac.ResumeAudio(this);
        }   
    }
    
    public void Stop() {
        if(internalSource != null) {
            internalSource.Stop();
        } else {
            _ac.StopAudio(this);
        }
    }

    void OnMuteAudio() {
        NDebug.Log("AUDIO MUTE MESSAGE RECIEVED");
        // The mute stop reaches the controller when this emitter has its own source or a channel.
        if(internalSource != null || clipIndex != -1) {
            _ac.StopAudio(this);
        }
    }

    public void StartMusic(int a_id) {
        _ac.PlayAudio(this, a_id);
    }

    public void StartMusic() {
        _ac.PlayAudio(this, 0);
    }
}
