using UnityEngine;

public class NDebug
{
	public static void Log(string a_log) {
#if DEBUG
		Debug.Log(a_log);
#endif
	}
	
	public static void Log(string a_tag, string a_log) {
#if DEBUG
		Log(a_tag + a_log);
#endif
	}
	
	public static void LogWarning(string a_tag, string a_log) {
#if DEBUG
		LogWarning(a_tag + a_log);
#endif
	}
	
	public static void LogWarning(string a_log) {
#if DEBUG
		Debug.LogWarning(a_log);
#endif
	}
	
	public static void LogError(string a_tag, string a_log) {
#if DEBUG
		LogError(a_tag + a_log);
#endif
	}
	
	public static void LogError(string a_log) {
#if DEBUG
		Debug.LogError(a_log);
#endif
	}
}
