using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
		
[AddComponentMenu("Nitro/Controllers/Game Controller")]
public class NGameController : MonoBehaviour {
	public DeviceOrientation currentOrientation;
	public enum ScreenResolution {
		SR_480x320,
		SR_800x480,
		SR_854x480,
		SR_960x640,
		SR_960x540,
		SR_1024x768		
	}
	public enum LoopPriority {
		Early,
		Normal,
		Late
	}
	
	public enum BuildType {
		FullBuild,
		LiteBuild,
		FreeBuild
	}
	
	public static string productBuildTypeKey = "ProductBuildType.current";
	private static NGameController _instance = null;
	public static bool SupportsBinaryFormatter = true;
	public bool usingNotifications = false;

	#if UNITY_ANDROID
	public bool allowLandscapeRotation = false;
	public bool allowPortraitRotation = true;
	#else
	public bool allowLandscapeRotation = false;
	public bool allowPortraitRotation = false;
	#endif

	public static BuildType productBuildType = BuildType.FullBuild;	
	private static List<AssetBundle> expiredBundles = new List<AssetBundle>();
	public delegate void VoidReturnFunction();
	public delegate void FloatReturnFunction(float a_float);
	public delegate void ObjectReturnFunction(System.Object a_object);
	public delegate void StringReturnFunction(string a_string);
	
	StringReturnFunction notificationHandler = null;
	Hashtable 	loadedResources = new Hashtable();
	Hashtable	globalSurfaces = new Hashtable();
	Hashtable 	globalInstances = new Hashtable();
	RemoteDownload	remoteDownloader = null;
	
	float		_aspectRatio = 1.5f;
	static bool instanced = false; // Need to make this static so OnDestroy doesn't destroy it
	static bool destroyed = false;
	
	public void DetectAspectRatio()
	{
		NDebug.Log("Screen width=" + Screen.width + ", Screen height=" + Screen.height);
		if((Screen.width == 960) && (Screen.height == 640))
		{
			_aspectRatio = 1.723519f;
		}
		else if((Screen.width == 480) && (Screen.height == 320))
		{
			_aspectRatio = 1.723519f;			
		}
			
	}
	
	public static string GetUniqueIdent()
	{
		return SystemInfo.deviceUniqueIdentifier;		
	}
	
	public static string GetCustomIdent()
	{
		if(PlayerPrefs.HasKey("_guid"))
		{
			return PlayerPrefs.GetString("_guid");
		}
		else
		{
			PlayerPrefs.SetString("_guid", NStringUtils.ByteArrayToHex(System.Guid.NewGuid().ToByteArray()) );
			PlayerPrefs.Save();
			return PlayerPrefs.GetString("_guid");
		}
	}
	
	public float GetAspectRatio()
	{
		return _aspectRatio;		
	}
	
	public void ClearExpiredBundles()
	{
		while(expiredBundles.Count > 0)
		{
			NDebug.Log("Unloading expired asset bundle....remaining =" + expiredBundles.Count);
			expiredBundles[0].Unload(true);
			expiredBundles.RemoveAt(0);
		}
		
	}
	
	public bool GameLoopContains(NGameLoopObject a_loopObject)
	{
		return gameLoopMembers.ContainsValue(new VoidReturnFunction(a_loopObject.OnGameLoopUpdate));			
	}
	
	public void AddExpiredBundle(AssetBundle a_bundle)
	{
		if(!expiredBundles.Contains(a_bundle)) 
		{
			expiredBundles.Add(a_bundle);			
		}
	}
	
	public void RegisterNotificationHandler( StringReturnFunction a_notifier )
	{
		Debug.Log("Registering notification handler....");
		notificationHandler = a_notifier;
	}
	
	public AssetBundle FindExpiredBundle( string a_bundleName )
	{
		foreach(AssetBundle bundle in expiredBundles)
		{
			if(bundle.name == a_bundleName)
			{
				return bundle;
			}
		}
		
		return null;
	}
	
	void Awake() 
	{
		if(!instanced)
		{
			instanced = true;
			LockOrientation();
			DontDestroyOnLoad(this);
			NDebug.Log("************** CREATING GAME OBJECT *******************");
			sceneController = gameObject.AddComponent("NSceneController") as NSceneController;
			audioController = gameObject.AddComponent("NAudioController") as NAudioController;
			remoteDownloader = gameObject.AddComponent("RemoteDownload") as RemoteDownload;
			// Settings should be in order
			NDebug.Log("*********** Setting Serializer Datapath ****************");
			gameSerializer.SetDataPath("GameData/");
			DetectAspectRatio();
			NDebug.Log("***** Aspect Ratio is " + _aspectRatio);
			Application.targetFrameRate = 60;
		}
	}
	
	public void DownloadAsset(string a_url, RemoteDownload.OnDownloadUpdateDel a_updateFn, RemoteDownload.OnDownloadCompleteDel a_completeFn, VoidReturnFunction a_failedFn, string a_savePath)
	{
		remoteDownloader.DownloadAsset(a_url, a_updateFn, a_completeFn, a_failedFn, a_savePath);
	}
	
	public Serializer GetSerializer()
	{
		return gameSerializer;		
	}
	
	IEnumerator _SendNotification(string a_host, string a_recipient, string a_message)
	{
	    yield return 0;
	    
	    WWWForm form = new WWWForm();
	    form.AddField("dd", a_recipient);
	    form.AddField("msg", a_message);
		WWW www = new WWW(a_host, form);

		while(!www.isDone)
		{
			yield return 0;			
		}
		
		if(www.error == null)
		{
			Debug.Log("Push notification sent!");
		}
	}
	
	public void SendNotification(string a_host, string a_recipient, string a_message)
	{
		StartCoroutine( _SendNotification(a_host, a_recipient, a_message) );
	}
	
	public void RegisterForRemoteNotifications()
	{
		AndroidPushHelper ph = gameObject.AddComponent("AndroidPushHelper") as AndroidPushHelper;
		ph.InitPushService();
	}
	
	public void PurgeLevel()
	{
		foreach(DictionaryEntry de in loadedResources)
		{
			if(de.Value != null)
				Destroy(de.Value as GameObject);
		}
		
		foreach(DictionaryEntry de in globalSurfaces)
		{
			if(de.Value != null)
				Destroy(de.Value as GameObject);			
		}
		
		loadedResources.Clear();
		globalSurfaces.Clear();
		
		gameLoopMembers.Clear();
		earlyGameLoopMembers.Clear();
		lateGameLoopMembers.Clear();
		
		earlyWaitList.Clear();
		waitList.Clear();
		lateWaitList.Clear();
		
		earlyWaitListR.Clear();
		waitListR.Clear();
		lateWaitListR.Clear();
		
	}
	
	public string LoadingText
	{
		get { return loadingText; }		
	}
	
	public GameObject GetResource(string a_resourceName)
	{
		return loadedResources[a_resourceName] as GameObject;		
	}
	
	public void FreeOrientation()
	{
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
	}
	
	public void LockOrientation()
	{
		TouchScreenKeyboard.autorotateToPortrait = false;
		TouchScreenKeyboard.autorotateToPortraitUpsideDown = false;
		TouchScreenKeyboard.autorotateToLandscapeLeft = false;
		TouchScreenKeyboard.autorotateToLandscapeRight = false;
		
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}
	
	public IEnumerator LoadResourcesFromLevels(string[] a_resourceNames, string[] a_clearTags, VoidReturnFunction a_onComplete)
	{		
		NDebug.Log("LoadingResourcesFromLevels:" + a_resourceNames.Length);
		isLoadingResources = true;
		loadingText = "Now Loading";
		yield return 0;
		for(int x = 0; x < a_resourceNames.Length; x++)
		{
			loadingText = "Loading " + a_resourceNames[x] + "...";
			NDebug.Log(loadingText);
			
			Application.LoadLevelAdditive(a_resourceNames[x]);
			yield return 0;
			
			GameObject res = GameObject.Find("/" + a_resourceNames[x]);
			if(res != null)
				loadedResources[a_resourceNames[x]] = res;
		}		

		yield return 0;			
		loadingText = "Clearing Tags...";
		NDebug.Log(loadingText);
		if(a_clearTags != null)
		{
			for(int x = 0; x < a_clearTags.Length; x++)
			{
				GameObject[] subTagObject = GameObject.FindGameObjectsWithTag(a_clearTags[x]);
				for(int y = 0; y < subTagObject.Length; y++)
				{
					Destroy(subTagObject[y]);
				}
				yield return 0;			
			}
		}
		
		loadingText = "Load Complete";
		isLoadingResources = false;
		NDebug.Log(loadingText);
		if(a_onComplete != null) 
		{
			a_onComplete();
		}	
	}
	
	public GameObject InstantiateResource(GameObject a_resource, Vector3 a_position, Quaternion a_rotation)
	{
		GameObject resource = (GameObject) Instantiate(a_resource, a_position, a_rotation);
		loadedResources.Add(resource, resource);
		return resource;
	}
	
	public GameObject InstantiateResource(GameObject a_resource)
	{
		GameObject resource = (GameObject) Instantiate(a_resource);
		loadedResources.Add(resource, resource);
		return resource;
	}
	
	public GameObject GetGlobalSurface(string a_surfaceName, float a_surfaceDepth, int a_layer)
	{
		if(globalSurfaces.Contains(a_surfaceName))
		{
			return globalSurfaces[a_surfaceName] as GameObject;
		}
		
		GameObject gameObj = new GameObject(a_surfaceName);
		if(a_layer == 0)
		{
			gameObj.layer = 8; // GUI Tag
		}
		else if(a_layer > 0)
		{
			gameObj.layer = a_layer;			
		}
		
		Vector3 newPos = Vector3.zero;
		newPos.z = a_surfaceDepth;
		gameObj.transform.position = newPos;
		gameObj.AddComponent("GUITexture");
		loadedResources.Add(gameObj, gameObj);
		globalSurfaces[a_surfaceName] = gameObj;
		return gameObj;
	}
	
	void OnDisable()
	{
		NDebug.Log("Destroying game controller and sound center");
		if(!destroyed)
		{
			destroyed = true;
		}
	}
	
	public void AddGlobalInstance(string a_instanceName, System.Object a_object)
	{
		if(globalInstances.Contains(a_instanceName))
		{
			globalInstances.Remove(a_instanceName);
		}
		
		globalInstances.Add(a_instanceName, a_object);
	}

	public System.Object GetGlobalInstance(string a_instanceName)
	{
		if(globalInstances.Contains(a_instanceName))
		{
			return globalInstances[a_instanceName];
		}		
		
		return null;
	}	
	
	public void RemoveGlobalInstance( string a_instanceName )
	{
		if(globalInstances.Contains(a_instanceName))
		{
			globalInstances.Remove(a_instanceName);
		}				
	}	
	
	public void DestroyGlobalSurface(string a_surfaceName)
	{
		if(globalSurfaces.Contains(a_surfaceName))
		{
			GameObject surface = globalSurfaces[a_surfaceName] as GameObject;
			globalSurfaces.Remove(a_surfaceName);
			DestroyResource(surface);
		}
	}
	
	public void DestroyResource(GameObject a_gameObject)
	{
		if(loadedResources.ContainsKey(a_gameObject))
		{
			loadedResources.Remove(a_gameObject);				
		}
		Destroy(a_gameObject);			
	}
	
	public static NGameController instance
	{
        get 
		{
            if(_instance == null) 
			{
                _instance = FindObjectOfType(typeof(NGameController)) as NGameController;
				if(_instance == null)
				{
					GameObject gameObj = new GameObject("_GC");		
					_instance = gameObj.AddComponent("NGameController") as NGameController;		
				}
            }
            return _instance;
    	}
	}
		
	#region GAME LOOP PROCESSING
	void ProcessWaitLists()
	{
		if(earlyWaitListR.Count > 0)
		{
			foreach(string srem in earlyWaitListR)
			{
				earlyGameLoopMembers.Remove(srem);
			}
			earlyWaitListR.Clear();
		}
		if(waitListR.Count > 0)
		{
			foreach(string srem in waitListR)
			{
				gameLoopMembers.Remove(srem);
			}
			waitListR.Clear();
		}

		if(lateWaitListR.Count > 0)
		{
			foreach(string srem in lateWaitListR)
			{
				lateGameLoopMembers.Remove(srem);
			}
			lateWaitListR.Clear();
		}

		if(earlyWaitList.Count > 0)
		{
			foreach(DictionaryEntry de in earlyWaitList)
			{
				if(!earlyGameLoopMembers.Contains(de.Key))
				{
					earlyGameLoopMembers.Add(de.Key, de.Value );
				}
			}
			earlyWaitList.Clear();
		}
		
		if(waitList.Count > 0)
		{
			foreach(DictionaryEntry de in waitList)
			{
				if(!gameLoopMembers.Contains(de.Key))
				{
					gameLoopMembers.Add(de.Key, de.Value );
				}
			}
			waitList.Clear();
		}
		if(lateWaitList.Count > 0)
		{
			foreach(DictionaryEntry de in lateWaitList)
			{
				if(!lateGameLoopMembers.Contains(de.Key))
				{
					lateGameLoopMembers.Add(de.Key, de.Value );
				}
			}
			lateWaitList.Clear();
		}

		waiting = 0;
	}
	#endregion
	
	public string currentState
	{
		get { 
			if(sceneController != null) 
			{
				return sceneController.GetCurrentScene().GetCurrentState();
			} else
			{
				return null;
			}
		}
	}
	
	public NBaseScene currentScene
	{
		get
		{
			if(sceneController != null) 
			{
				return sceneController.GetCurrentScene();
			} else
			{
				return null;
			}			
		}
	}
	
	#region GAME LOOP HANDLING
	public void AddToGameLoop(string a_key, VoidReturnFunction a_fn, LoopPriority a_grade)
	{
		switch(a_grade)
		{
			case LoopPriority.Early:
				if(earlyWaitList.Contains(a_key))
				{
					return;
				}
				earlyWaitList.Add(a_key, a_fn);
			break;

			case LoopPriority.Normal:
				if(waitList.Contains(a_key))
				{
					return;
				}
				waitList.Add(a_key, a_fn);
			break;

			case LoopPriority.Late:
				if(lateWaitList.Contains(a_key))
				{
					return;
				}
				lateWaitList.Add(a_key, a_fn);
			break;
		}
		waiting++;
	}
	
	public void RemoveFromGameLoop(string a_key, LoopPriority a_grade)
	{
		switch(a_grade)
		{
			case LoopPriority.Early:
				earlyWaitList.Remove(a_key);
				earlyWaitListR.Enqueue(a_key);
			break;
			case LoopPriority.Normal:
				waitList.Remove(a_key);
				waitListR.Enqueue(a_key);
			break;
			case LoopPriority.Late:
				lateWaitList.Remove(a_key);
				lateWaitListR.Enqueue(a_key);
			break;
		}
		waiting++;
	}
	
	
	public NSceneController GetSceneController()
	{
		return sceneController;		
	}
	
	public NAudioController GetAudioController()
	{
		return audioController;		
	}
	
	public static bool ignoreRemainingClicksInCycle = false;
	
	public void InvalidateOrientation()
	{
		if(Input.deviceOrientation != currentOrientation)
		{
			switch(Input.deviceOrientation)
			{
				case DeviceOrientation.Portrait:
					Screen.orientation = ScreenOrientation.Portrait;
					currentOrientation = DeviceOrientation.Portrait;
				break;
				case DeviceOrientation.PortraitUpsideDown:
					Screen.orientation = ScreenOrientation.PortraitUpsideDown;
					currentOrientation = DeviceOrientation.PortraitUpsideDown;
				break;
			}			
		}		
	}
	
	public void LockOrientationTo(ScreenOrientation a_so)
	{
		Screen.orientation = a_so;
		switch(a_so)
		{
			case ScreenOrientation.Portrait:
				currentOrientation = DeviceOrientation.Portrait;
			break;
			case ScreenOrientation.PortraitUpsideDown:
				currentOrientation = DeviceOrientation.PortraitUpsideDown;
			break;
		}
		allowLandscapeRotation = false;
		allowPortraitRotation = false;
		
	}
	
	public void Update() 
	{		
		
		if(AndroidPushHelper.deviceToken != null && !usingNotifications)
		{				
			Debug.Log("Unity Android Device Token recieved! = " + AndroidPushHelper.deviceToken + " enabling notification services");
			usingNotifications = true;
		}
		if(usingNotifications)
		{
			if(AndroidPushHelper.remoteNotificationCount > 0 && notificationHandler != null)
			{
				notificationHandler( AndroidPushHelper.notificationData );			
			}
		}
		
		ignoreRemainingClicksInCycle = false;
		if(allowPortraitRotation && Input.deviceOrientation != currentOrientation)
		{
			switch(Input.deviceOrientation)
			{
				case DeviceOrientation.Portrait:
					Screen.orientation = ScreenOrientation.Portrait;
					currentOrientation = Input.deviceOrientation;
				break;
				case DeviceOrientation.PortraitUpsideDown:
					Screen.orientation = ScreenOrientation.PortraitUpsideDown;
					currentOrientation = Input.deviceOrientation;
				break;
			}
		}

		#region GAME LOOP
		if(waiting > 0)
		{
			ProcessWaitLists();
		}
		foreach(DictionaryEntry de in earlyGameLoopMembers)
		{
			if(de.Value != null)
				((VoidReturnFunction)de.Value)();			
		}		
		if(isRunning) 
		{		
			foreach(DictionaryEntry de in gameLoopMembers)
			{
				if(de.Value != null)
					((VoidReturnFunction)de.Value)();			
			}
			foreach(DictionaryEntry de in lateGameLoopMembers)
			{
				if(de.Value != null)
					((VoidReturnFunction)de.Value)();			
			}
		}	
		#endregion
	}
	#endregion
	
	private NSceneController 	sceneController = null;
	private NAudioController	audioController = null;
	
	public bool 				isLoadingResources = false;
	public bool					isRunning = true;
	
	Hashtable 					earlyGameLoopMembers = new Hashtable();
	Hashtable					gameLoopMembers = new Hashtable();
	Hashtable					lateGameLoopMembers = new Hashtable();
	Hashtable					earlyWaitList = new Hashtable();
	Hashtable 					waitList = new Hashtable();
	Hashtable 					lateWaitList = new Hashtable();
	Queue 						earlyWaitListR = new Queue();
	Queue 						waitListR = new Queue();
	Queue 						lateWaitListR = new Queue();
	int							waiting = 0;
	Serializer 					gameSerializer = new Serializer();
	string 						loadingText = "Load Complete";

}
