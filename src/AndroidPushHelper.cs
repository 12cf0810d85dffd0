using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Push notifications on Android. InitPushService asks the Java activity for this device's token;
/// notifications arrive as the message OnNotification(text) on this object.
/// NGameController.Update hands notificationData to its handler in every frame while
/// remoteNotificationCount is above 0 and never lowers it, so each notification is put out in a
/// LateUpdate and taken back in the next one: exactly one Update of the controller sees it.
/// </summary>
[AddComponentMenu("Nitro/Utils/Android Push Helper")]
public class AndroidPushHelper : MonoBehaviour
{
	public static string deviceToken;
	public static string notificationData;
	// Notifications waiting in notificationData for the controller's next Update (0 or 1).
	public static int remoteNotificationCount;
	
	private Queue<string> received = new Queue<string>();
	private bool handedOut;
	
	public void InitPushService()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		deviceToken = activity.Call<string>("getPushToken");
		NDebug.Log("Push token: " + deviceToken);
	}
	
	void OnNotification(string a_text)
	{
		NDebug.Log("Push notification received: " + a_text);
		received.Enqueue(a_text);
	}
	
	void LateUpdate()
	{
		if(handedOut)
		{
			handedOut = false;
			remoteNotificationCount--;
		}
		// One notification per frame, so each reaches the handler with its own text.
		if(received.Count > 0)
		{
			notificationData = received.Dequeue();
			remoteNotificationCount++;
			handedOut = true;
		}
	}
	
	void OnDestroy()
	{
		if(handedOut)
			remoteNotificationCount--;
	}
}
