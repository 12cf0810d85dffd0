// Stand-in for the Apsalar analytics plugin: the session start and each event are written to the log.
using UnityEngine;

public class Apsalar
{
	public static void Startup(string apiKey, string secret, bool debug)
	{
		Debug.Log("Apsalar: session started for " + apiKey);
	}

	public static void LogEvent(string name)
	{
		Debug.Log("Apsalar event: " + name);
	}
}
