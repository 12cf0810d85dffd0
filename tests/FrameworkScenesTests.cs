/*
 * Builds scenes the way an author sets them up in the editor, then drives them with the test
 * engine's clock to check scenes and states, the game loop, simple animations, dialogs and
 * flythroughs. SceneKit holds the shared pieces. Begin resets the scene and audio. Obj and Add
 * build objects and components with serializer-like empty defaults. Move and Scene wrap the
 * configurations the tests use most. Each test advances time with Engine.Run or Engine.Step and
 * then reads back positions, active flags, texts and logs. MessageProbe and Ticker record the
 * messages and loop updates they receive, so tests can assert on order and counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;
using static SceneKit;

// Building blocks for the framework tests' scenes, as a scene author sets them up.
static class SceneKit
{
	/// <summary>
	/// Evaluated on every access rather than cached, so it always follows the controller instance
	/// that is current at that moment.
	/// </summary>
	public static NGameController Gc => NGameController.instance;
	public static NAudioController Ac => Gc.GetAudioController();

	/// <summary>
	/// Fresh runs first so Ac resolves against the reset scene; sound is then switched on and all
	/// audio stopped, so no mute or playback carries over between tests.
	/// </summary>
	public static void Begin()
	{
		TestScene.Fresh();
		Ac.soundEnabled = true;
		Ac.StopAllAudio(true);
	}

	public static GameObject Obj(string name, Transform parent = null)
	{
		GameObject g = new GameObject(name);
		// A null parent leaves the new object at the scene root.
		g.transform.parent = parent;
		return g;
	}

	// Public strings, arrays and lists come empty, not null, as the engine's serializer leaves them.
	public static T Add<T>(GameObject g) where T : MonoBehaviour
	{
		T c = g.AddComponent<T>();
		// Walks from T up to, but not including, MonoBehaviour, so public fields declared on base
		// classes are filled too; DeclaredOnly stops a field from being visited once per subclass.
		// Only fields that are still null and of type string, array or generic type are set:
		// strings become "", arrays become a zero-length array of their element type, and generic
		// types get a new instance from Activator, so a List<string> field becomes an empty list.
		for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				if (f.GetValue(c) == null && (f.FieldType == typeof(string) || f.FieldType.IsArray || f.FieldType.IsGenericType))
					f.SetValue(c, f.FieldType == typeof(string) ? "" : f.FieldType.IsArray
						? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
		return c;
	}

	public static NMoveAnimation Move(GameObject target, bool to, Vector3 pos, float time, Space space = Space.World)
	{
		// The animation component sits on its own child of the target, so destroying the target
		// also removes the animation.
		NMoveAnimation a = Add<NMoveAnimation>(Obj("Anim", target.transform));
		a.targetObject = target;
		a.position = pos;
		a.time = time;
		a.space = space;
		// The tests pass true for exit moves and false for entrance moves; true maps to To and
		// false to From.
		a.animationDirection = to ? NSimpleAnimation.AnimationDirection.To : NSimpleAnimation.AnimationDirection.From;
		return a;
	}

	/// <summary>
	/// The scene has no first state and no connecting scene; cam stays null for scenes that never
	/// move a camera.
	/// </summary>
	public static NBaseScene Scene(GameObject cam = null)
	{
		NBaseScene s = Add<NBaseScene>(Obj("Scene"));
		s.firstState = "";
		s.useConnectingScene = false;
		s.cameraObject = cam;
		return s;
	}
}

/// <summary>
/// Its handlers are private and reached only by method name through message dispatch, such as
/// onCompleteMethodName "Done"; each call appends its name to log, so tests can count them.
/// </summary>
public class MessageProbe : MonoBehaviour
{
	public List<string> log = new List<string>();
	void Done() { log.Add("Done"); }
	void OnMuteAudio() { log.Add("OnMuteAudio"); }
	void OnPlayAudio() { log.Add("OnPlayAudio"); }
}

public class FrameworkScenesTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so Begin runs before every test in this class.
	/// </summary>
	public FrameworkScenesTests() { Begin(); }

	/// <summary>
	/// Plays its entrance when activated; once leave is set, every RunState call starts AnimateOut.
	/// It reports that it is finished only when exitState reaches EXIT_COMPLETE.
	/// </summary>
	public class LeavingState : NBaseState
	{
		public bool leave;
		public override void ActivateState(NBaseScene a_stateMachine)
		{
			base.ActivateState(a_stateMachine);
			AnimateIn("OnEnterComplete");
		}
		public override bool RunState()
		{
			if (leave) AnimateOut(null);
			return exitState == EXIT_COMPLETE;
		}
	}

	/// <summary>
	/// log is static and shared by every Ticker, so one list records, by object name, the order in
	/// which the loop updated them; F2 clears it before each step.
	/// </summary>
	public class Ticker : NGameLoopObject
	{
		public static List<string> log = new List<string>();
		public override void OnGameLoopUpdate() { log.Add(gameObject.name); }
	}

	/// <summary>
	/// Uses a 0.5-unit tolerance, which is enough for positions reached by time-stepped animation,
	/// and puts both vectors in the failure message.
	/// </summary>
	static void Near(Vector3 want, Vector3 got) { Assert.True(Vector3.Distance(want, got) < 0.5f, want + " != " + got); }

	/// <summary>
	/// With connecting true the scene loads Connection first; with false it loads Next directly. In
	/// both cases the scene controller keeps Next as the next scene name.
	/// </summary>
	[Theory]
	[InlineData(true, "Connection")]
	[InlineData(false, "Next")]
	public void F1_ScenesAndStates_ChainStatesAndLeadToTheNextLevel(bool connecting, string level)
	{
		// Each registered level loader writes its own name, so loaded shows which level was
		// actually loaded.
		string loaded = null;
		Engine.RegisterLevel("Connection", () => loaded = "Connection");
		Engine.RegisterLevel("Next", () => loaded = "Next");
		NBaseScene scene = Scene();
		scene.firstState = "Intro";
		scene.nextScene = "Next";
		scene.lifespan = 1f;
		scene.useConnectingScene = connecting;
		GameObject curtain = Obj("Curtain", scene.transform);
		// The curtain comes in from 10 units up over 0.5 s. That is why entranceComplete is still
		// false at 0.3 s and true at 0.6 s.
		scene.enterTransition = Move(curtain, false, new Vector3(0, 10, 0), 0.5f);
		scene.exitTransition = Move(curtain, true, new Vector3(0, 10, 0), 0.5f);
		// Intro is a plain state whose nextState is Menu, so it hands over by itself; by 0.3 s
		// Menu is current and Intro's object is inactive.
		NBaseState intro = Add<NBaseState>(Obj("Intro", scene.transform));
		intro.stateName = "Intro";
		intro.nextState = "Menu";
		LeavingState menu = Add<LeavingState>(Obj("Menu", scene.transform));
		menu.stateName = "Menu";
		// Menu's 0.3 s exit move is why Menu is still current 0.2 s after leave is set and no
		// state is current 0.4 s after.
		menu.animateOut = new NSimpleAnimation[] { Move(Obj("Panel", menu.transform), true, Vector3.one, 0.3f) };
		LeavingState child = Add<LeavingState>(Obj("Child", scene.transform));
		child.stateName = "Child";
		// Add has already made states an empty list, so AddRange needs no null check.
		scene.states.AddRange(new[] { intro, menu, child });

		Engine.Run(0.3f);
		Assert.Equal("Menu", scene.GetCurrentState());
		Assert.False(intro.gameObject.active);
		Assert.True(menu.Active() && menu.gameObject.active);
		Assert.False(scene.entranceComplete);
		Engine.Run(0.3f);
		Assert.True(scene.entranceComplete);

		// Child is activated under Menu rather than as the scene's current state, so it records
		// Menu as parentState and Menu stays current.
		scene.FindStateByName("Child").ActivateChildState(scene, menu);
		Assert.True(child.childState && child.Active());
		Assert.Same(menu, child.parentState);
		child.leave = true;
		// Child was given no exit animations, so a single RunState with leave set already reports
		// completion.
		Assert.True(child.RunState());

		menu.leave = true;
		Engine.Run(0.2f);
		Assert.Equal("Menu", scene.GetCurrentState());
		Engine.Run(0.2f);
		Assert.Null(scene.GetCurrentState());
		Assert.False(menu.Active());

		// The extra 1.3 s covers the 0.5 s exit curtain and whatever wait comes after it, before
		// the level loader runs.
		Engine.Run(1.3f);
		Assert.Equal(level, loaded);
		Assert.Equal("Next", Gc.GetSceneController().GetNextSceneName());
		// A destroyed Unity object converts to false, so this checks that the level change removed
		// the scene.
		Assert.False(scene);
	}

	[Fact]
	public void F2_GameLoop_RunsEarlyNormalLate_AddsRemovesAndPauses()
	{
		Func<string, NGameController.LoopPriority, Ticker> make = (n, p) =>
		{
			Ticker t = Add<Ticker>(Obj(n));
			t.loopPriority = p;
			return t;
		};
		// The tickers are created in Late, Normal, Early order, so the "Early,Normal,Late" result
		// shows that order comes from loopPriority and not from creation.
		make("Late", NGameController.LoopPriority.Late);
		Ticker normal = make("Normal", NGameController.LoopPriority.Normal);
		make("Early", NGameController.LoopPriority.Early);
		// Clears the shared log, advances one frame, and returns the names updated in that frame
		// joined by commas.
		Func<string> tick = () => { Ticker.log.Clear(); Engine.Step(); return string.Join(",", Ticker.log); };

		Assert.Equal("Early,Normal,Late", tick());
		// With isRunning false only the Early ticker is updated; Normal and Late are paused.
		Gc.isRunning = false;
		Assert.Equal("Early", tick());
		Gc.isRunning = true;
		normal.Eject();
		Assert.Equal("Early,Late", tick());
		normal.Inject();
		Assert.Equal("Early,Normal,Late", tick());
		Assert.True(Gc.GameLoopContains(normal));
		// An inactive object is skipped even though GameLoopContains still reports it.
		normal.gameObject.active = false;
		Assert.Equal("Early,Late", tick());
		normal.gameObject.active = true;
		int n = 0;
		// For both Normal and Late, K is added twice and removed once, and J is added then
		// removed. No keyed callback may remain, and the ticker order must not change.
		foreach (NGameController.LoopPriority p in new[] { NGameController.LoopPriority.Normal, NGameController.LoopPriority.Late })
		{
			Gc.AddToGameLoop("K", () => n++, p);
			tick();
			Gc.AddToGameLoop("K", () => n++, p);
			Assert.Equal("Early,Normal,Late", tick());
			Gc.RemoveFromGameLoop("K", p);
			Gc.AddToGameLoop("J", () => n++, p);
			Gc.RemoveFromGameLoop("J", p);
		}
		// n is reset because the K callbacks ran during the loop's own ticks; it must stay 0 on
		// the next tick.
		n = 0;
		Assert.Equal("Early,Normal,Late", tick());
		Assert.Equal(0, n);
		// Destroy takes effect at the end of the frame, so one tick passes before the ticker drops
		// out of the log.
		UnityEngine.Object.Destroy(normal.gameObject);
		tick();
		Assert.Equal("Early,Late", tick());
	}

	[Fact]
	public void F7_SimpleAnimations_MoveChainResetAndStaticHelpers()
	{
		MessageProbe probe = Add<MessageProbe>(Obj("MessageProbe"));
		GameObject parent = Obj("Parent");
		// The parent sits at x=100, so Space.Self moves can be told apart from world ones: a local
		// x of 5 puts the box at world (105,0,0).
		parent.transform.position = new Vector3(100, 0, 0);
		GameObject box = Obj("Box", parent.transform);
		box.transform.localPosition = Vector3.zero;
		NMoveAnimation to = Move(box, true, new Vector3(5, 0, 0), 0.5f, Space.Self);
		to.onCompleteScript = probe;
		to.onCompleteMethodName = "Done";
		// The chained move brings the box in from local y=8 over 0.5 s. At 0.6 s the first move
		// has ended (Done logged once) and the second is about 0.1 s in, so y is still above 6.
		to.nextAnimation = Move(box, false, new Vector3(0, 8, 0), 0.5f, Space.Self);
		to.StartAnimation();
		Engine.Run(0.3f);
		Assert.InRange(box.transform.localPosition.x, 1f, 4f);
		Engine.Run(0.3f);
		Assert.Single(probe.log);
		Assert.True(box.transform.localPosition.y > 6f);
		Engine.Run(0.6f);
		Near(new Vector3(105, 0, 0), box.transform.position);
		// Reset puts the box back at local zero, which is the parent's (100,0,0).
		to.Reset();
		Near(new Vector3(100, 0, 0), box.transform.position);

		GameObject sign = Obj("Sign");
		// The fades act on the renderer's material colour, so the sign needs a material.
		sign.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		NSimpleAnimation.FadeTo(sign, 0.25f, 0.3f, probe.gameObject, "Done");
		Engine.Run(0.5f);
		Assert.Equal(0.25f, sign.renderer.material.color.a, 3);
		// FadeFrom sets alpha to 1 at once and then animates back to the alpha the object had,
		// 0.25.
		NSimpleAnimation.FadeFrom(sign, 1f, 0.3f, null, null);
		Assert.Equal(1f, sign.renderer.material.color.a, 3);
		Engine.Run(0.5f);
		Assert.Equal(0.25f, sign.renderer.material.color.a, 3);

		// The shake displaces the box during its 0.3 s and leaves it back at its rest position
		// once it ends.
		NSimpleAnimation.ShakeObject(box, new Vector3(2, 2, 0), 0.3f);
		Engine.Run(0.1f);
		Assert.NotEqual(new Vector3(100, 0, 0), box.transform.position);
		Engine.Run(0.4f);
		Near(new Vector3(100, 0, 0), box.transform.position);

		NSimpleAnimation.BlendPositionTo(box, new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), 0.3f, probe.gameObject, "Done");
		Engine.Run(0.5f);
		Near(new Vector3(1, 2, 3), box.transform.position);
		Assert.Equal(90f, box.transform.eulerAngles.y, 1);
		Assert.Equal(4, probe.log.Count);
	}

	[Fact]
	public void F9_Dialogs_ShowScriptLinesWithAvatarsAndCameraMoves_AdvancedByTaps()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Runs under a culture whose decimal separator is a comma, so the decimal in the script
		// line must still be read; the caller's culture is put back at the end.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// The first script line names the hero avatar and the wide camera, which the assertions
		// below check; the second line names neither, so the avatar is hidden for "Bye".
		Resources.Register("LocalizedAssets/current/text/f9intro",
			new TextAsset("hero/0/wide/0.3:Welcome to the dice hall, traveller\n/0//0:Bye"));
		GameObject cam = Obj("Camera");
		cam.transform.position = new Vector3(0, 0, -10);
		NBaseScene scene = Scene(cam);
		scene.dialogControllers = new[] { Add<NDialogController>(Obj("Dialogs", scene.transform)) };
		GameObject wide = Obj("Wide", scene.transform);
		wide.transform.position = new Vector3(20, 0, -10);
		GameObject box = Obj("Dialog", scene.transform);
		NDialog dialog = Add<NDialog>(box);
		dialog.scriptName = "f9intro";
		dialog.scriptStartLine = 1;
		dialog.scriptEndLine = 2;
		// Text wraps at 20 characters: "Welcome to the dice" is 19, and adding " hall" would make
		// 24, so the break falls after "dice".
		dialog.lineLength = 20;
		dialog.startOnInit = true;
		dialog.cameras.Add(new NDialog.DialogCamera { cameraName = "wide", camera = wide.transform });
		GameObject speech = Obj("Speech", box.transform);
		speech.AddComponent<TextMesh>();
		dialog.flowingText = Add<NFlowText>(speech);
		dialog.avatarSet = Add<PackedSprite>(Obj("Avatar", box.transform));
		dialog.avatarSet.textureAnimations = new[] { new TextureAnim { name = "hero" } };
		dialog.touchPanel = Add<NTouchPanel>(Obj("Touch", box.transform));
		dialog.enterTransitions = new NSimpleAnimation[] { Move(box, false, new Vector3(0, -5, 0), 0.3f), Move(speech, false, Vector3.zero, 0.5f) };
		dialog.exitTransitions = new NSimpleAnimation[] { Move(box, true, new Vector3(0, -5, 0), 0.3f) };
		TextMesh text = speech.GetComponent<TextMesh>();
		// Sends a tap to the touch panel and then runs 0.1 s so the dialog can react.
		Action tap = () => { dialog.touchPanel.OnInput(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP }); Engine.Run(0.1f); };

		Engine.Run(1f);
		Assert.True(dialog.avatarSet.gameObject.active);
		Assert.Equal("hero", dialog.avatarSet.CurrentAnimName);
		Near(new Vector3(20, 0, -10), cam.transform.position);
		// After 1 s the text is still flowing in and shows only a prefix; the first tap completes
		// the line, and the second moves on to "Bye".
		Assert.StartsWith("W", text.text);
		Assert.NotEqual("Welcome to the dice\nhall, traveller", text.text);
		tap();
		Assert.Equal("Welcome to the dice\nhall, traveller", text.text);
		tap();
		Engine.Run(1f);
		Assert.Equal("Bye", text.text);
		Assert.False(dialog.avatarSet.gameObject.active);
		tap();
		Engine.Run(0.5f);
		// After the exit transition the dialog object is destroyed, and the camera is unparented
		// and back at its start position.
		Assert.False(box);
		Assert.Null(cam.transform.parent);
		Near(new Vector3(0, 0, -10), cam.transform.position);
		// With the dialog gone, the controller reports that it has no next dialog.
		Assert.False(scene.dialogControllers[0].Next());
		CultureInfo.CurrentCulture = culture;
	}

	[Fact]
	public void F10_Flythrough_FliesTheCameraAlongThePathAndBack()
	{
		GameObject cam = Obj("Camera");
		cam.transform.position = new Vector3(0, 0, -10);
		NBaseScene scene = Scene(cam);
		NFlythrough fly = Add<NFlythrough>(Obj("Flight", scene.transform));
		fly.timeToComplete = 1.5f;
		fly.startOnInit = true;
		fly.groupContainer = fly.transform;
		Obj("P1", fly.transform).transform.position = new Vector3(10, 0, -10);
		Obj("P2", fly.transform).transform.position = new Vector3(10, 10, -10);
		// The markers are the group's children, P1 then P2, read here before the first step.
		fly.LoadMarkers();

		// One step puts the camera on the first marker. 0.7 s later it is at the second, and by
		// 1.7 s it is home again with no helper parent left in the scene.
		Engine.Step();
		Near(new Vector3(10, 0, -10), cam.transform.position);
		Engine.Run(0.7f);
		Near(new Vector3(10, 10, -10), cam.transform.position);
		Engine.Run(1f);
		Near(new Vector3(0, 0, -10), cam.transform.position);
		Assert.Null(cam.transform.parent);
		Assert.Null(GameObject.Find("/_CameraPully"));
	}
}
