// Stand-in for the game's Android activity: app-store billing (the store answers unpaid) and this device's push token.
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();
	}

	public class UnityPlayerActivity
	{
		// What the store answers PollState with. It never pays on its own; only a test sets this.
		public static string storeAnswer = "FAIL";

		public string GetInstallationID()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public bool CheckBillingSupport()
		{
			return false;
		}

		// The request ("item/developer string") is handed to the store, which accepts it.
		public bool PurchaseItem(string request)
		{
			Debug.Log("Billing: purchase request " + request);
			return true;
		}

		public string PollState()
		{
			return storeAnswer;
		}

		// The push service's registration token for this device.
		public string getPushToken()
		{
			return "push-" + SystemInfo.deviceUniqueIdentifier;
		}
	}
}
