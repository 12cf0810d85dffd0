using System;
using System.IO;
using UnityEngine;

// Helpers shared by the tests: a clean level for a test's own scene, and captured log lines.
static class TestScene
{
	// A level change as the framework makes one: sound center out, game loop purged, every root object but the
	// DontDestroyOnLoad ones (the game's controllers) gone, the loop running and no input held.
	public static NGameController Fresh()
	{
		NGameController gc = NGameController.instance;
		gc.GetAudioController().EjectSoundCenter();
		gc.PurgeLevel();
		Engine.RegisterLevel("TestEmpty", () => { });
		Engine.LoadLevel("TestEmpty", false);
		Engine.Step();
		gc.isRunning = true;
		Input.SetTouches(null);
		Input.SetMouseButton(0, false);
		return gc;
	}

	// Runs the player's commands (each must be accepted) and returns the screen.
	public static string Do(Commands c, params string[] lines)
	{
		foreach (string l in lines)
			Xunit.Assert.Equal("", c.Run(l));
		return c.Run("show");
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
