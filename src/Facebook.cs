/*
 * Bridges Unity code to a Java marshal object on Android through JNI for login, feed posts, page
 * visits, friend invites and like queries. Startup must run first: it creates one persistent
 * FacebookMonitor GameObject, kept in the static _manager, and records the JNI attach status in
 * _jniReady, which the Java-calling helpers check before touching Java. Each public action
 * forwards to its FB helper, and when that returns true it starts the monitor's monitorState
 * coroutine with the caller's callback. The coroutine polls PollState once per frame until it
 * reads 0, then fetches the result string and passes it to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Facebook
{
    public class Friend { public string userId; public string firstName; public string lastName; public string email; }
    /// <summary>
    /// Returns null in every case, so any caller must treat the friend list as absent.
    /// </summary>
    public List<Friend> GetFriendList() { return null; }

    //-- Static Helper Methods ------------------------------------------------
    private static FacebookMonitor _manager;
    private string _username;
    private string _password;
    private string _currentApp;
    private string _currentTitle;
    private string _currentMessage;

    //-- Startup Functions ----------------------------------------------------
    public static bool Startup(string a_appId, NGameController.StringReturnFunction a_onComplete)
    {
        // Only the first Startup creates the monitor; later calls reuse the same _manager, so
        // repeated Startup calls do not stack GameObjects.
        if (_manager == null)
        {
            GameObject monitor = new GameObject("_FBThreadManager");
            // DontDestroyOnLoad keeps the monitor alive across scene loads, so coroutines started
            // on it keep polling after a scene change.
            GameObject.DontDestroyOnLoad(monitor);
            
            _manager = monitor.AddComponent<FacebookMonitor>();
        }

        // The result reports only whether the JNI attach succeeded; the Java initialize call's
        // outcome is not checked.
        return FBStartup(a_appId);
    }

    //-- Action Function ------------------------------------------------------
    public static bool Login(string a_permissions, NGameController.StringReturnFunction a_onComplete)
    {
        // _manager is only set by Startup, so Startup must have run before an action reaches
        // StartCoroutine below.
        if(FBLogin(a_permissions))
        {
            // The callback fires later from the coroutine, not from this call; true here only
            // means the request was accepted.
            _manager.StartCoroutine( _manager.monitorState(a_onComplete) );
            return true;
        }

        return false;
    }

    public static void Logout(NGameController.StringReturnFunction a_onComplete)
    {
    }

    public static bool InviteFriends(string a_friendIds, string a_message, NGameController.StringReturnFunction a_onComplete)
    {
        // Same pattern as Login: the helper returns false without calling Java unless the last
        // attach returned 0.
        if(FBInviteFriends(a_friendIds, a_message))
        {
            _manager.StartCoroutine( _manager.monitorState(a_onComplete) );
            return true;
        }

        return false;
    }

    public static bool Feed(string a_caption, string a_desc, string a_picUrl, string a_name, NGameController.StringReturnFunction a_onComplete)
    {
        if(FBFeed(a_caption, a_desc, a_picUrl, a_name))
        {
            _manager.StartCoroutine( _manager.monitorState(a_onComplete) );
            return true;
        }

        return false;
    }

    public static bool Page(string a_appName, NGameController.StringReturnFunction a_onComplete)
    {
        if(FBPage(a_appName))
        {
            _manager.StartCoroutine( _manager.monitorState(a_onComplete) );
            return true;
        }

        return false;
    }

    //-- Result Functions -----------------------------------------------------
    public static int PollState() {
        // Nonzero means the Java side is still busy and monitorState keeps yielding; 0 is also
        // returned when not attached, which ends any running monitor at once.
        return FBPollState();
    }

    public static string GetResults() {
        return FBGetResults();
    }

    public static bool HasResults() {
        // FBHasResults returns true without asking Java, so monitorState always takes its results
        // branch.
        return FBHasResults();
    }

    public static bool IsLoggedIn() {
        return FBIsLoggedIn();
    }

    public static bool CheckLike(string a_appId, NGameController.StringReturnFunction a_onComplete)
    {
        if(FBCheckLike(a_appId))
        {
            _manager.StartCoroutine( _manager.monitorState(a_onComplete) );
            return true;
        }

        return false;
    }

    public static bool GetLikes(NGameController.StringReturnFunction a_onComplete)
    {
        if(FBGetLikes())
        {
            _manager.StartCoroutine( _manager.monitorState(a_onComplete) );
            return true;
        }

        return false;
    }

    //-- Helper Methods Used For Queries --------------------------------------
    private static int _jniReady = -1;
    private static bool FBHasResults() { 
        return true;
    }

    //-- Startup Functions ----------------------------------------------------
    private static bool FBStartup(string a_appId) {
        // AttachCurrentThread returns 0 on success; _jniReady starts at -1, so every Java-calling
        // helper refuses until an attach succeeds.
        _jniReady = AndroidJNI.AttachCurrentThread();
        if(_jniReady == 0) {
            // Each JNI reference sits in a using block so its local reference is released when the
            // block exits, even if a call throws.
            using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
            using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
            using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("createMarshal")) {
                if(marshal != null) {
                    Debug.Log("GET MARSHAL WAS SUCCESSFULL!");
                }
            
                // initialize receives the current Activity and the app id; the other helpers
                // obtain the marshal through getMarshal rather than createMarshal, so this call
                // comes first.
                marshal.Call("initialize", new object[] { unityActivity, a_appId });
            }

            return true;
        }

        return false;
    }

    //-- Client Action Commands -----------------------------------------------
    private static bool FBLogin(string a_permissions) {
        // Login attaches again and overwrites _jniReady, so a failed attach here also makes the
        // other helpers refuse until a later attach succeeds.
        _jniReady = AndroidJNI.AttachCurrentThread();
        if(_jniReady != 0)
            return false;
        
        Debug.Log ("About to use static marshal...");
        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        {
            Debug.Log ("Passed stage 1");
            using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                Debug.Log ("Passed stage 2");
                using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
                {
                    Debug.Log ("Passed stage 3");
                    using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
                    {
                        if(marshal != null)
                        {
                            Debug.Log("Passed stage 4");
                            // Null permissions are sent to Java as an empty string rather than a
                            // Java null.
                            if(a_permissions == null)
                                a_permissions = string.Empty; // FIX for Android
                        
                            // Login starts monitoring only when the Java side accepts the request.
                            return marshal.Call<bool>("login", new object[] { a_permissions });
                        }
                        else
                        {
                            // A null marshal falls through to the final return false, so Login
                            // starts no monitor.
                            Debug.Log("Problem! Static marshal is null!!");
                        }
                    }
                }
            }
        }

        return false;
    }

    private static bool FBFeed(string a_caption, string a_desc, string a_picUrl, string a_name) {
        // Unlike Login, this helper relies on the attach status from an earlier Startup or Login
        // and does not attach again.
        if(_jniReady != 0)
            return false;
        
        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
        using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
        {
            // The Java boolean becomes the return value, which decides whether Feed starts a
            // monitor.
            return marshal.Call<bool>("feed", new object[] { a_caption, a_desc, a_picUrl, a_name });
        }
    }

    private static bool FBPage(string a_appName) {
        if(_jniReady != 0)
            return false;

        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
        using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
        {
            return marshal.Call<bool>("page", new object[] { a_appName });
        }
    }

    private static bool FBInviteFriends(string a_friendIds, string a_message) {
        if(_jniReady != 0)
            return false;

        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
        using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
        {
            return marshal.Call<bool>("inviteFriends", new object[] { a_friendIds, a_message });
        }
    }

    //-- Status / Result Queries ----------------------------------------------
    private static bool FBIsLoggedIn() {
        // Reports false whenever the thread is not attached, whatever login state the Java side
        // holds.
        if(_jniReady != 0)
            return false;

        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
            using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
            {
                return marshal.Call<bool>("isLoggedIn");
            }
        }
    }

    private static int FBPollState() {
        if(_jniReady != 0)
            return 0;

        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
            using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
            {
                // monitorState only distinguishes zero from nonzero, so any nonzero value keeps it
                // looping.
                return marshal.Call<int>("pollState");
            }
        }
    }

    private static string FBGetResults() {
        // Null when not attached; monitorState then passes null to the callback.
        if(_jniReady != 0)
            return null;

        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
            using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
            {
                return marshal.Call<string>("getResults");
            }
        }
    }

    private static bool FBCheckLike(string a_appId) {
        if(_jniReady != 0)
            return false;

        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
            using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
            {
                // The Java call's return is not read, so CheckLike starts a monitor whenever the
                // thread is attached.
                marshal.Call("checkLike", new object[] { a_appId });
            }
        }
        return true;
    }

    private static bool FBGetLikes() {
        if(_jniReady != 0)
            return false;

        using(AndroidJavaClass unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
        using(AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            using(AndroidJavaClass fbMarshal = new AndroidJavaClass ("com.brimetra.FBMarshal"))
            using(AndroidJavaObject marshal = fbMarshal.CallStatic<AndroidJavaObject>("getMarshal"))
            {
                marshal.Call("getLikes");
            }
        }
        // The result of getLikes is ignored, so GetLikes starts a monitor whenever the thread is
        // attached.
        return true;
    }

    /// <summary>
    /// Yields a single frame and ends.
    /// </summary>
    IEnumerator Process()
    {
        yield return 0;
    }
}

/// <summary>
/// Hosts the polling coroutines on the persistent GameObject made by Facebook.Startup, since the
/// static Facebook methods cannot run coroutines themselves.
/// </summary>
public class FacebookMonitor : MonoBehaviour {
    public void startMonitor(NGameController.StringReturnFunction a_fn)
    {
        // Starting by name lets StopCoroutine("monitorState") stop it; Facebook's actions start
        // the coroutine directly instead.
        StartCoroutine( "monitorState", a_fn );
    }

    public IEnumerator monitorState(NGameController.StringReturnFunction a_fn)
    {
        // This first yield makes the first poll happen on the frame after the request was made.
        yield return 0;

        Debug.Log ("Starting up facebook monitor!");
        // Polls once per frame with no frame limit, so a state that never returns to 0 keeps this
        // coroutine running.
        while(Facebook.PollState() != 0)
        {
            yield return 0;
        }

        Debug.Log("Thread monitor completed successfully!");
        if(Facebook.HasResults())
        {
            string res = Facebook.GetResults();
            Debug.Log("Monitor complete --> " + res);

            // The callback is optional; with a null a_fn the coroutine only logs and ends.
            if(a_fn != null)
                a_fn(res);
        }
        else {
            Debug.Log("Monitor complete --> No Results");
            if(a_fn != null)
                a_fn(string.Empty);
        }
    }
}
