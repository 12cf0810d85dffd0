using System;
using System.IO;
using UnityEngine;

// Helpers shared by the tests: a clean level for a test's own scene, and captured log lines.
static class TestScene
{
	// Loads an empty level: every root object but the DontDestroyOnLoad ones (the game's controllers) goes.
	public static void Fresh()
	{
		// The sound center sits under the last level's camera: take it out first, as a scene does on exit.
		NGameController.instance.GetAudioController().EjectSoundCenter();
		Engine.RegisterLevel("TestEmpty", () => { });
		Engine.LoadLevel("TestEmpty", false);
		Engine.Step();
	}

	// Runs the action with standard output captured, and returns what was printed.
	public static string Capture(Action a_action)
	{
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try { a_action(); }
		finally { Console.SetOut(old); }
		return sw.ToString();
	}
}
