// Stand-in for UnityEngine.Application and RuntimePlatform: the data folder, platform, URLs and level loading.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public static class Application
	{
		public static int targetFrameRate = -1;

		// The env var GAME_DATA_PATH when set, else ~/.dicegame; created when missing.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if(string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dicegame");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Always Android, whatever the host runs on, while Unity reports the platform the player
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string loadedLevelName { get { return Engine.loadedLevel; } }

		public static void OpenURL(string url)
		{
			// Only printed: no browser opens, unlike Unity.
			Console.WriteLine("OpenURL: " + url);
		}

		public static void ExternalEval(string script)
		{
			Console.WriteLine("ExternalEval: " + script);
		}

		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.LoadLevel(name, true);
		}
	}
}
