using UnityEngine;
using System;
using System.IO;
using Cyderia;

[AddComponentMenu("Nitro/Controllers/Audio Controller")]
public class NAudioController : MonoBehaviour
{
	//Stream Remote BGM
	private string currentRemoteTrack;
	
	protected RemoteDownload downloader;
	protected NGameController.VoidReturnFunction remoteFallback;
	private bool clearStreamOnConn;
	public enum SoundStreamType
	{
		Bgm = 0,
		Fx = 1,
		Ambient = 2,
		BgmStream = 3
	}	
#region Non-static variables
	/// <summary>
	/// Only three slots exist, so SoundStreamType.BgmStream (3) cannot index this array; PlayAudio of
	/// a clip gives it the Bgm channels, and passing it to any other channel method throws.
	/// </summary>
	protected AudioSource[][] channels = new AudioSource[3][];
	protected AudioSource oneShotChannel;
	public float globalVolume = 1.0f;
	public bool soundEnabled = true;	
	private bool downloadComplete=true;
	private NGameController gc;
	private static GameObject soundCenter;
	/// <summary>
	/// Per-type round-robin cursor into channels, indexed by SoundStreamType; -1 means no channel
	/// has been handed out yet and PlayAudio resets it to 0.
	/// </summary>
	private int[] currentIdxs = new int[]   { -1,  -1,   -1 };
	private float[] volumes = new float[]   {  0.5f,  0.5f, 0.05f }; //{ Bgm, Fx, Ambient }
	/// <summary>
	/// These counts size the arrays in Awake and bound every per-type loop, so a count of 0 leaves
	/// that type with an empty or absent channel array and PlayAudio returns -1 for it.
	/// </summary>
	private int[] channelCount = new int[]  {    1,     5,    1}; //{ Bgm, Fx, Ambient }
	public static NAudioController instance;
#endregion
#region Debug UI stuff
	public static string currentStateText="Ready";
#endregion

	/// <summary>
	/// Builds every AudioSource on one persistent SoundCenter object; this runs before Start, so
	/// instance is set before other components read it in their own Start.
	/// </summary>
	void Awake()
	{
		channels[(int)SoundStreamType.Fx] = new AudioSource[channelCount[(int)SoundStreamType.Fx]];
		channels[(int)SoundStreamType.Bgm] = new AudioSource[channelCount[(int)SoundStreamType.Bgm]];
		if(channelCount[(int)SoundStreamType.Ambient] > 0)
			channels[(int)SoundStreamType.Ambient] = new AudioSource[channelCount[(int)SoundStreamType.Ambient]];
		
		//Create a game object where all audio "streams" reside
		soundCenter = new GameObject("SoundCenter");		
		// Survives scene loads so music keeps playing across scenes; InjectSoundCenter and
		// EjectSoundCenter only re-parent it.
		DontDestroyOnLoad(soundCenter);
		soundCenter.transform.localPosition=Vector3.zero;
		
		/*****************"Bgm" channels*********************/
		for(int i=0; i<channelCount[(int)SoundStreamType.Bgm]; i++)
		{
			channels[(int)SoundStreamType.Bgm][i]=(AudioSource)(soundCenter.AddComponent("AudioSource"));
			channels[(int)SoundStreamType.Bgm][i].volume=volumes[(int)SoundStreamType.Bgm];
		}
		
		/*****************"Fx" channels*********************/
		for(int i=0; i<channelCount[(int)SoundStreamType.Fx]; i++)
		{
			channels[(int)SoundStreamType.Fx][i]=(AudioSource)(soundCenter.AddComponent("AudioSource"));
			channels[(int)SoundStreamType.Fx][i].volume=volumes[(int)SoundStreamType.Fx];
		}
		
		// Kept out of the Fx rotation so one-shots never take a channel that PlayAudio hands out
		// by index.
		oneShotChannel = (AudioSource)soundCenter.AddComponent("AudioSource");
		
		if(channelCount[(int)SoundStreamType.Ambient] > 0)
		{
			for(int i=0; i<channelCount[(int)SoundStreamType.Ambient]; i++)
			{
				channels[(int)SoundStreamType.Ambient][i]=(AudioSource)(soundCenter.AddComponent("AudioSource"));
				channels[(int)SoundStreamType.Ambient][i].volume=volumes[(int)SoundStreamType.Ambient];
			}
		}
		
		instance=this;
	}
	
	/// <summary>
	/// Reads the camera object from the current scene and attaches the audio center to it.
	/// </summary>
	public void InjectSoundCenter()
	{
		NBaseScene currentScene = NGameController.instance.GetSceneController().GetCurrentScene();
		if(currentScene != null)
		{
			if(currentScene.cameraObject != null)
			{
				soundCenter.transform.parent = currentScene.cameraObject.transform;
				soundCenter.transform.localPosition = Vector3.zero;
			}
		}
	}
	
	public GameObject GetSoundCenter()
	{
		return soundCenter;
	}
	
	public bool IsDownloading()
	{
		return !downloadComplete;
	}
	
	/// <summary>
	/// Unlike StreamExternalTrack, this never sets downloadComplete to false.
	/// </summary>
	public bool StreamLocalTrack(string a_url, NGameController.VoidReturnFunction a_fallback, NGameController.VoidReturnFunction a_complete)
	{
		currentRemoteTrack = Path.GetFileName(a_url);
		remoteFallback = a_fallback;
		if(downloader != null)
			Destroy(downloader);
		downloader = this.gameObject.AddComponent("RemoteDownload") as RemoteDownload;
		string path = NGameController.instance.GetSerializer().CreateRealPath(a_url, true);
		downloader.DownloadRawAsset(path, null, OnPlayRemoteBgm, null, a_url);
		return true;
	}
	
	/// <summary>
	/// Prefers a cached copy on disk under a_cachedName, or the URL's file name when that is null;
	/// it downloads from a_url only when a_forceCache is set. Returns false when neither happens,
	/// and downloadComplete is then set back to true.
	/// </summary>
	public bool StreamExternalTrack(string a_url, string a_cachedName, bool a_forceCache, NGameController.VoidReturnFunction a_fallback, NGameController.VoidReturnFunction a_complete)
	{
		Debug.Log("Cached name: "+a_cachedName);
		currentRemoteTrack = a_cachedName != null ? a_cachedName : Path.GetFileName(a_url);
		remoteFallback = a_fallback;
		downloadComplete=false; // Flags used to determine download states
		
		//Now get the relative path from d/l directory to construct the real path.
		string path = NGameController.instance.GetSerializer().CreateRealPathNP(currentRemoteTrack, false);
		Debug.Log("Searching for music file at "+path);
		if(File.Exists(path))
		{
			//Load from disk
			string fileloc="file://"+path;
			if(downloader != null)
				Destroy(downloader);
			downloader = this.gameObject.AddComponent("RemoteDownload") as RemoteDownload;
			downloader.DownloadRawAsset(fileloc, null, OnPlayRemoteBgm, null, currentRemoteTrack);
			return true;
		}
		else
		{
			NDebug.Log("Local file not found!");
			if(a_forceCache)
			{
				//Download from remote source
				if(downloader != null)
					Destroy(downloader);
				downloader = this.gameObject.AddComponent("RemoteDownload") as RemoteDownload;
				downloader.DownloadRawAsset(a_url, null, OnPlayRemoteBgm, null, currentRemoteTrack);
				return true;
			}
		}
		
		downloadComplete=true;
		return false;
	}
	
	/// <summary>
	/// Stops and unloads the streamed music; the downloader's bundle is handed to the game
	/// controller as expired rather than unloaded here.
	/// </summary>
	public void ClearRemoteTrack()
	{
		if(currentRemoteTrack != null)
		{
			NDebug.Log("Clearing local file");
			currentRemoteTrack=null;
			if(channels[(int)SoundStreamType.Bgm][0].isPlaying)
				channels[(int)SoundStreamType.Bgm][0].Stop();
			channels[(int)SoundStreamType.Bgm][0].clip=null;
			if(downloader != null && downloader.bundle!=null)
				NGameController.instance.AddExpiredBundle(downloader.bundle);
			Destroy(downloader);
		}
		else
		{
			Debug.Log("CANNOT CLEAR A NULL STREAM!");
		}
		
	}
	
	/// <summary>
	/// A non-empty status or a missing bundle both run the fallback; only a good bundle replaces
	/// the clip on Bgm channel 0 and loops it. downloadComplete is set in every branch.
	/// </summary>
	protected void OnPlayRemoteBgm(string a_status)
	{
		NDebug.Log("PLAYING REMOTE BGM (HAS BEEN CACHED FOR FUTURE USE)");
		if(a_status != null && a_status.Length>0)
		{
			if(remoteFallback != null)
				remoteFallback();
		}
		else if(downloader.bundle != null)
		{
			channels[(int)SoundStreamType.Bgm][0].clip=downloader.bundle.mainAsset as AudioClip;
			channels[(int)SoundStreamType.Bgm][0].loop=true;
			channels[(int)SoundStreamType.Bgm][0].volume = volumes[(int)SoundStreamType.Bgm];
			channels[(int)SoundStreamType.Bgm][0].Play();
		}
		else
		{
			if(remoteFallback != null)
				remoteFallback();
		}
		downloadComplete=true;
	}
	
	public void EjectSoundCenter()
	{
		NDebug.Log("Ejecting sound center");
		soundCenter.transform.parent = null;
	}
	
	/// <summary>
	/// Compares against the file name only, so this matches a track stored under that name even if
	/// it came from another URL.
	/// </summary>
	public bool IsRemoteTrackPlaying(string a_url)
	{
		return (channels[(int)SoundStreamType.Bgm][0].isPlaying && currentRemoteTrack == Path.GetFileName(a_url));
	}
	
	//Index is the location on the channels list. Will return list index or -1 if not playing.
	public int IsSoundPlaying(AudioClip a_clip, SoundStreamType a_type)
	{
		for(int i=0; i<channelCount[(int)a_type]; i++)
		{
			AudioSource stream = channels[(int)a_type][i];
			if(stream.clip == a_clip && stream.isPlaying)
			{
				return i;
			}
		}
		return -1;
	}
	
	void Start()
	{
		gc=NGameController.instance;
	}

	/// <summary>
	/// Initiates the volume controls
	/// </summary>
	public void InitAudioVolumes()
	{
		AudioListener.volume = globalVolume;
	}
	
	/// <summary>
	/// Sets the global audio volume.
	/// </summary>
	/// <param name='a_volume'>
	/// A_volume.
	/// </param>
	public void SetGlobalVolume(float a_volume)
	{
		if(globalVolume!=a_volume)
		{
			globalVolume = a_volume;
			AudioListener.volume = globalVolume;
		}
	}
	
	/// <summary>
	/// Sets the a channel audio volume.
	/// </summary>
	/// <param name='a_volume'>
	/// Volume.
	/// </param>
	public void SetSubVolume(float a_volume, SoundStreamType a_type)
	{
		int idx = (int)a_type;
		// The check runs before clamping, so an out-of-range value that clamps to the current
		// volume still loops over every channel.
		if(a_volume != volumes[idx])
		{
			volumes[idx]  = Mathf.Clamp(a_volume, 0.0f, 1.0f);
			for(int i=0; i<channelCount[idx]; i++)
		 	{
				channels[idx][i].volume = volumes[idx];
			}
		}
	}
	
	/// <summary>
	/// Stops the audio.
	/// </summary>
	/// <param name='a_clipIndex'>
	/// Channel index.
	/// </param>
	public void StopAudio(int a_clipIndex, SoundStreamType a_type)
	{
		AudioSource[] myChannels = (AudioSource[])channels[(int)a_type];
		
		// Only the upper bound is checked; a negative index still throws.
		if(a_clipIndex >= myChannels.Length) return;
		
		if(myChannels[a_clipIndex].isPlaying)
			myChannels[a_clipIndex].Stop();
	}
	
	public void ClearStreamOnConnection()
	{
		clearStreamOnConn = true;
	}
	
	public bool IsStreamCleared()
	{
		return clearStreamOnConn;
	}
	
	public void ResetStreamFlag()
	{
		clearStreamOnConn = false;
	}
	
	/// <summary>
	/// Fades the audio.
	/// </summary>
	/// <param name='a_clipIndex'>
	/// Channel index.
	/// </param>
	public void FadeAudio(int a_clipIndex, SoundStreamType a_type)
	{
		AudioSource[] myChannels = (AudioSource[])channels[(int)a_type];
		NDebug.Log("Fading audio at clipindex "+a_clipIndex);
		if(myChannels[a_clipIndex].isPlaying)
		{
			AudioSource fadeSrc = myChannels[a_clipIndex];
			// The fade runs as a component added to the SoundCenter object; every call adds one
			// more, even while a fade on that channel is still running.
			AudioFade fadeComp = fadeSrc.gameObject.AddComponent("AudioFade") as AudioFade;
			fadeComp.source = fadeSrc;
			fadeComp.fadeSpeed = 0.5f;
			fadeComp.audioIndex = a_clipIndex;
		}
	}
	
	/// <summary>
	/// Stops the audio on NAudioEmitter object
	/// </summary>
	/// <param name='a_emitter'>
	/// A_emitter.
	/// </param>
	public void StopAudio(NAudioEmitter a_emitter)
	{
		if(a_emitter.internalSource!=null)
			a_emitter.internalSource.Stop();
		else
		{
		
			AudioSource[] myChannels = (AudioSource[])channels[(int)a_emitter.soundType];
			
			if(myChannels[a_emitter.clipIndex].isPlaying)
				myChannels[a_emitter.clipIndex].Stop();
		}
	}
	
	/// <summary>
	/// Start playing an audio clip from a NAudioEmitter.
	/// </summary>
	/// <param name='a_emitter'>
	/// A_emitter.
	/// </param>
	/// <param name='a_soundIndex'>
	/// A_sound index.
	/// </param>
	public int PlayAudio(NAudioEmitter a_emitter, int a_soundIndex)
	{
		// When sound is off, this returns -1 without touching the emitter, so its clipIndex keeps
		// the old value.
		if(!soundEnabled) return -1;

		int callIdx = (int)a_emitter.soundType;
		
		// An emitter with its own source plays there and takes the current type volume, and -1 is
		// returned because no shared channel is used.
		if(a_emitter.internalSource != null)
		{
			if(a_emitter.internalVolume!=volumes[callIdx])
			{
				a_emitter.internalSource.volume=a_emitter.internalVolume=volumes[callIdx];
			}
			a_emitter.internalSource.clip=a_emitter.sounds[a_soundIndex];
			a_emitter.internalSource.loop=a_emitter.looping;
			a_emitter.internalSource.Play();
			return -1;
		}

		// Stores the shared channel index on the emitter so that Stop, Pause and Resume can find
		// it later; a -1 result is stored too.
		return a_emitter.clipIndex=PlayAudio(a_emitter.sounds[a_soundIndex], a_emitter.soundType, a_emitter.looping);
	}
	
	/// <summary>
	/// Determines if a given NAudioEmitter is playing
	/// </summary>
	/// <returns>
	/// The playing.
	/// </returns>
	/// <param name='a_emitter'>
	/// The emitter.
	/// </param>
	public bool IsPlaying(NAudioEmitter a_emitter)
	{
		return channels[(int)a_emitter.soundType][a_emitter.clipIndex].isPlaying;
	}
	
	public bool IsPlaying(int a_clipId, SoundStreamType a_soundType)
	{
		return channels[(int)a_soundType][a_clipId].isPlaying;
	}
	
	/// <summary>
	/// Resumes the audio.
	/// </summary>
	/// <param name='a_emitter'>
	/// The emitter.
	/// </param>
	public void ResumeAudio(NAudioEmitter a_emitter)
	{
		channels[(int)a_emitter.soundType][a_emitter.clipIndex].Play();
	}
	
	public void ResumeAudio(int a_clipId, SoundStreamType a_soundType)
	{
		channels[(int)a_soundType][a_clipId].Play();
	}
	
	/// <summary>
	/// Pauses the audio of the emitter.
	/// </summary>
	/// <param name='a_emitter'>
	/// The emitter.
	/// </param>
	public void PauseAudio(NAudioEmitter a_emitter)
	{
		channels[(int)a_emitter.soundType][a_emitter.clipIndex].Pause();
	}
	
	public void PauseAudio(int a_clipId, SoundStreamType a_soundType)
	{
		channels[(int)a_soundType][a_clipId].Pause();
	}

	/// <summary>
	/// Determines whether this instance is muted.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is muted; otherwise, <c>false</c>.
	/// </returns>
	public bool IsMuted()
	{
		return !soundEnabled;
	}
	
	/// <summary>
	/// Used to toggle the sound
	/// </summary>
	/// <param name='a_muting'>
	/// If set to <c>true</c> a_muting.
	/// </param>
	public void Mute(bool a_muting)
	{
		// Acts only when the state really changes: Mute(true) while enabled, or Mute(false) while
		// muted.
		if(soundEnabled == a_muting)
		{
			soundEnabled = !a_muting;
			NBaseScene sceneController = gc.GetSceneController().GetCurrentScene();
			
			if(soundEnabled)
			{
				//Restart the background music
				if(sceneController != null)
				{
					sceneController.PlayBackgroundMusic();
					sceneController.gameObject.BroadcastMessage("OnPlayAudio", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				//Stop the background music
				{
					// Clips stay assigned so OnPlayAudio receivers can restart them when sound
					// comes back on.
					StopAllAudio(false); //Will not dereference the clips
					StopAllEffects(false);
					if(sceneController != null)
						sceneController.gameObject.BroadcastMessage("OnMuteAudio", SendMessageOptions.DontRequireReceiver);
				}
			}
			
		}
	}
	
	public void StopAllEffects(bool a_dereference)
	{
		for(int i=0; i<channelCount[(int)SoundStreamType.Fx]; i++)
		{
			if(channels[(int)SoundStreamType.Fx][i].isPlaying)
				channels[(int)SoundStreamType.Fx][i].Stop();
			if(a_dereference)
				channels[(int)SoundStreamType.Fx][i].clip = null; //Free the audio file from memory
		}
	}
	
	public void StopAllAudio(bool a_dereference)
	{
		for(int i=0; i<channelCount[(int)SoundStreamType.Bgm]; i++)
		{
			if(channels[(int)SoundStreamType.Bgm][i].isPlaying)
				channels[(int)SoundStreamType.Bgm][i].Stop();
			if(a_dereference)
				channels[(int)SoundStreamType.Bgm][i].clip = null; //Free the audio file from memory
		}
			
		for(int i=0; i<channelCount[(int)SoundStreamType.Fx]; i++)
		{
			if(channels[(int)SoundStreamType.Fx][i].isPlaying)
				channels[(int)SoundStreamType.Fx][i].Stop();
			if(a_dereference)
				channels[(int)SoundStreamType.Fx][i].clip = null;
		}
		
		for(int i=0; i<channelCount[(int)SoundStreamType.Ambient]; i++)
		{
			if(channels[(int)SoundStreamType.Ambient][i].isPlaying)
				channels[(int)SoundStreamType.Ambient][i].Stop();
			if(a_dereference)
				channels[(int)SoundStreamType.Ambient][i].clip = null;
		}
	}
	
	public void PlayOneShot(AudioClip a_clip)
	{
		if(!soundEnabled) return;
		oneShotChannel.PlayOneShot(a_clip);
	}
	
	/// <summary>
	/// Gets the length of the playing clip.
	/// </summary>
	/// <returns>
	/// The playing clip length.
	/// </returns>
	/// <param name='a_sourceId'>
	/// Channel index.
	/// </param>
	public int GetPlayingClipLength(int a_sourceId, SoundStreamType a_type)
	{
		AudioSource[] myChannels = (AudioSource[])channels[(int)a_type];
		
		if(myChannels[a_sourceId] == null) return -1;
		// Whole seconds, rounded down: a clip of 441000 samples at 44100 Hz gives 10. A null clip
		// throws.
		return myChannels[a_sourceId].clip.samples/myChannels[a_sourceId].clip.frequency;
	}
	
	/// <summary>
	/// Plays an AudioClip
	/// </summary>
	/// <param name='a_clip'>
	/// The clip to play.
	/// </param>
	public int PlayAudio(AudioClip a_clip, SoundStreamType a_type, bool a_looping)
	{
		if(!soundEnabled) return -1;
		
		int idxVal = a_type == SoundStreamType.BgmStream ? (int)SoundStreamType.Bgm : (int)a_type;
		AudioSource[] myChannels = (AudioSource[])channels[idxVal];
		
		int numChannels = myChannels.Length;
		if(numChannels == 0) return -1;

		if(currentIdxs[idxVal] >= myChannels.Length || currentIdxs[idxVal] == -1)
		{
			currentIdxs[idxVal] = 0;
		}

		if(!myChannels[currentIdxs[idxVal]].isPlaying)
		{
			myChannels[currentIdxs[idxVal]].clip = a_clip;			
			myChannels[currentIdxs[idxVal]].loop = a_looping;
			// BgmStream clips are assigned but not started; the caller plays them.
			if(a_type!=SoundStreamType.BgmStream)
				myChannels[currentIdxs[idxVal]].Play();
				
			int ret = currentIdxs[idxVal];
			
			// The wrap at 4 matches the five Fx channels; for one-channel types the cursor may run
			// past the end, and the check above resets it on the next call.
			if(++currentIdxs[idxVal]>4)
				currentIdxs[idxVal]=0;
			return ret;
		}
		else
		{
			//Ran out of channels?
			currentIdxs[idxVal] = 0;
			for(int i=0; i<numChannels; i++)
			{
				
				if(myChannels[currentIdxs[idxVal]].isPlaying)
				{
					currentIdxs[idxVal]++;
				}
				else
				{
					break;
				}
			}
			
			// The cursor was reset to 0 above and only counts up, so this branch always runs.
			if(currentIdxs[idxVal] > -1)
			{
				if(currentIdxs[idxVal]>=myChannels.Length)
					currentIdxs[idxVal]=0;
				
				myChannels[currentIdxs[idxVal]].clip = a_clip;			
				myChannels[currentIdxs[idxVal]].loop = a_looping;
				if(a_type!=SoundStreamType.BgmStream)
					myChannels[currentIdxs[idxVal]].Play();
				
				// Returns the channel used and advances the cursor past it.
				return currentIdxs[idxVal]++;
			}
			else
			{
				currentIdxs[idxVal]=0;
				return -1;
			}
		}
	}
}
