// Stand-in for the social sign-in service's Java marshal: each request is done at once and leaves a JSON result.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using com.unity3d.player;
using UnityEngine;

namespace com.brimetra
{
	public class FBMarshal
	{
		static FBMarshal marshal;

		UnityPlayerActivity activity;
		string appId;
		bool loggedIn;
		string results;
		int requests;

		public static FBMarshal createMarshal()
		{
			marshal = new FBMarshal();
			return marshal;
		}

		public static FBMarshal getMarshal()
		{
			return marshal;
		}

		public void initialize(UnityPlayerActivity activity, string appId)
		{
			this.activity = activity;
			this.appId = appId;
		}

		public bool login(string permissions)
		{
			loggedIn = true;
			return Done(new Dictionary<string, object> { { "userId", "fb-" + activity.GetInstallationID() }, { "appId", appId }, { "permissions", permissions } });
		}

		public bool isLoggedIn()
		{
			return loggedIn;
		}

		// Dialogs need a signed-in user; without one the request is not made.
		public bool inviteFriends(string ids, string message)
		{
			if (!loggedIn)
				return false;
			string[] to = string.IsNullOrEmpty(ids) ? new string[0] : ids.Split(',');
			return Done(new Dictionary<string, object> { { "request", "request-" + ++requests }, { "to", to }, { "message", message } });
		}

		public bool feed(string caption, string desc, string picUrl, string name)
		{
			if (!loggedIn)
				return false;
			return Done(new Dictionary<string, object> { { "post_id", "post-" + ++requests }, { "name", name }, { "caption", caption } });
		}

		public bool page(string appName)
		{
			Debug.Log("FBMarshal: opening the page of " + appName);
			return Done(new Dictionary<string, object> { { "page", appName } });
		}

		// Nobody here has liked anything.
		public bool checkLike(string likedAppId)
		{
			if (!loggedIn)
				return Done(new Dictionary<string, object> { { "error", "not logged in" } });
			return Done(new Dictionary<string, object> { { "appId", likedAppId }, { "liked", false } });
		}

		public bool getLikes()
		{
			if (!loggedIn)
				return Done(new Dictionary<string, object> { { "error", "not logged in" } });
			return Done(new Dictionary<string, object> { { "data", new object[0] } });
		}

		// 0: no request is pending (each one is done when made).
		public int pollState()
		{
			return 0;
		}

		public string getResults()
		{
			return results;
		}

		bool Done(Dictionary<string, object> result)
		{
			results = JsonSerializer.Serialize(result, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
			return true;
		}
	}
}
