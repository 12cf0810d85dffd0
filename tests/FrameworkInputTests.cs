/*
 * Tests the input controller's gesture recognition, the flags of two kinds of touch panel, tilt
 * input, and an isometric scene's grids, objects, action list and camera. Input is simulated: the
 * test sets the touches, mouse and acceleration, and frames advance through Engine.Step. Play
 * turns a string into one touch state a frame and returns the gesture of the left-hand touch,
 * while Click sets the mouse and steps one frame. Each test first builds a fresh level through
 * TestScene.Fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using G = NInputController.GestureType;
using PI = POINTER_INFO.INPUT_EVENT;

public class FrameworkInputTests
{
	/// <summary>
	/// Records whether the scene has highlighted it.
	/// </summary>
	public class Lamp : NISObject
	{
		public bool lit;
		public override void OnHighlight() { lit = true; }
		public override void ClearHighlight() { lit = false; }
	}

	/// <summary>
	/// Records the source and object the action was performed with.
	/// </summary>
	public class Mark : NISAction
	{
		public NISObject from, to;
		public override void PerformAction(NISObject a_source, NISObject a_object) { from = a_source; to = a_object; }
	}

	static NGameController Level() => TestScene.Fresh();

	static NInputController NewInput()
	{
		Level();
		// One frame is stepped after the controller is added, before any input is fed.
		NInputController ic = new GameObject("Input").AddComponent<NInputController>();
		Engine.Step();
		return ic;
	}

	/// <summary>
	/// A touch at height 100 and the given x.
	/// </summary>
	static Touch T(int id, float x, TouchPhase p) { return new Touch { fingerId = id, position = new Vector2(x, 100), phase = p }; }

	// One frame a letter for one left-hand finger: b began, s stationary, m moved, e ended, '.' none.
	static G Play(NInputController ic, string frames)
	{
		// x starts at 40 on each call, and each 'm' moves it 5 before the touch is built. Every
		// letter other than b, s and m maps to Ended, but '.' sends no touches, so its phase goes
		// unused.
		float x = 40;
		foreach (char c in frames)
		{
			TouchPhase p = c == 'b' ? TouchPhase.Began : c == 's' ? TouchPhase.Stationary : c == 'm' ? TouchPhase.Moved : TouchPhase.Ended;
			Input.SetTouches(c == '.' ? null : new[] { T(0, x += c == 'm' ? 5 : 0, p) });
			Engine.Step();
		}
		return ic.GetLeftTouch().gesture;
	}

	static void Click(float x, float y, bool down)
	{
		Input.mousePosition = new Vector3(x, y, 0);
		Input.SetMouseButton(0, down);
		Engine.Step();
	}

	/// <summary>
	/// Creates an object under parent (null for the root) at the given local position and adds T.
	/// </summary>
	static T Add<T>(string name, Transform parent, Vector3 pos) where T : Component
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = pos;
		return g.AddComponent<T>();
	}

	[Fact]
	public void F11_Touch_GesturesTiltAndPanelFlags()
	{
		NInputController ic = NewInput();
		// "bse" alone is a tap, and another two idle frames later is a double tap; two moved
		// frames of 5 each make a swipe, and eight stationary frames make a hold.
		Assert.Equal(G.TapGesture, Play(ic, "bse"));
		Assert.Equal(G.DoubleTapGesture, Play(ic, "..bse"));
		Assert.Equal(G.SwipeGesture, Play(ic, ".bmme"));
		Assert.Equal(G.HoldGesture, Play(ic, ".bssssssss"));
		// An empty frame ends the hold before the two-finger case.
		Play(ic, ".");
		// Fingers at x 250 and 290 are read as right-hand touches; one ending while the other
		// rests is expected to give a multi-tap on both.
		Input.SetTouches(new[] { T(1, 250, TouchPhase.Began), T(2, 290, TouchPhase.Began) });
		Engine.Step();
		Input.SetTouches(new[] { T(1, 250, TouchPhase.Ended), T(2, 290, TouchPhase.Stationary) });
		Engine.Step();
		Assert.Equal(G.MultiRightTapGesture, ic.GetRightTouch().gesture);
		Assert.Equal(G.MultiRightTapGesture, ic.GetRightTouch2().gesture);
		foreach (TouchPhase p in new[] { TouchPhase.Moved, TouchPhase.Ended })
		{
			// Finger 2 then moves to 300 and lifts, which is expected to read as a swipe.
			Input.SetTouches(new[] { T(2, 300, p) });
			Engine.Step();
		}
		Assert.Equal(G.SwipeGesture, ic.GetRightTouch2().gesture);

		Camera cam = new GameObject("Cam").AddComponent<Camera>();
		// The pad sits 10 units from the new camera at the origin, on layer 9 with the mask set to
		// that layer, and is expected to be hit by the press at (160, 240).
		NCoreTouchPanel core = Add<NCoreTouchPanel>("Pad", null, new Vector3(0, 0, 10));
		core.gameObject.layer = 9;
		core.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
		core.viewCamera = cam;
		core.maskedLayer = 1 << 9;
		// Touches are cleared, and a frame stepped, before the mouse press.
		Input.SetTouches(null);
		Engine.Step();
		Click(160, 240, true);
		Assert.Equal(NCoreTouchPanel.FLAG_PRESSED, core.SetFlags);
		// Releasing the mouse while a touch moves in the same frame is expected to read as a drag,
		// and the empty frame after it as a release.
		Input.SetMouseButton(0, false);
		Input.SetTouches(new[] { T(0, 220, TouchPhase.Moved) });
		Engine.Step();
		Assert.Equal(NCoreTouchPanel.FLAG_DRAGGED, core.SetFlags);
		Play(ic, ".");
		Assert.Equal(NCoreTouchPanel.FLAG_RELEASED, core.SetFlags);
		core.Eject();

		NTouchPanel panel = new GameObject("Panel").AddComponent<NTouchPanel>();
		// OnInput is called directly, so each event's flag is checked without a camera or raycast.
		panel.OnInput(new POINTER_INFO { evt = PI.PRESS });
		Assert.Equal(NTouchPanel.FLAG_PRESSED, panel.SetFlags);
		panel.OnInput(new POINTER_INFO { evt = PI.RELEASE });
		Assert.Equal(NTouchPanel.FLAG_RELEASED, panel.SetFlags);
		panel.OnInput(new POINTER_INFO { evt = PI.TAP });
		Assert.Equal(NTouchPanel.FLAG_TAPPED, panel.SetFlags);

		ic.usingTiltInput = true;
		Input.SetAcceleration(new Vector3(0, -1, 0));
		Engine.Step();
		float tilt = ic.deviceAcceleration.y;
		// The acceleration is reset before the assertion, so a failing check does not leave tilt
		// set in the shared Input for later tests.
		Input.SetAcceleration(Vector3.zero);
		Assert.Equal(-1f, tilt, 3);
	}

	[Fact]
	public void F12_IsometricScene_GridsObjectsActionsAndCamera()
	{
		Level();
		NIsometricScene.enabledGrid = true;
		GameObject camObj = new GameObject("IsoCam");
		camObj.AddComponent<Camera>();
		// The camera is above the grids at height 20, looking straight down.
		camObj.transform.position = new Vector3(5, 20, 5);
		camObj.transform.rotation = Quaternion.Euler(90, 0, 0);
		Camera actCam = Add<Camera>("ActionCam", null, new Vector3(0, -10, 0));

		NIsometricScene scene = new GameObject("Iso").AddComponent<NIsometricScene>();
		scene.states = new List<NBaseState>();
		scene.firstState = "";
		scene.cameraObject = camObj;
		scene.actionCamera = actCam;
		scene.firstGridName = "A";
		scene.grids = new List<NISGrid>();
		foreach (string n in new[] { "A", "B" })
		{
			NISGrid grid = Add<NISGrid>("Grid" + n, null, Vector3.zero);
			grid.gridName = n;
			grid.gameObject.layer = 15;
			grid.gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 0.1f, 100);
			scene.grids.Add(grid);
		}
		NISGrid a = scene.grids[0], b = scene.grids[1];
		// At grid cell (4, 4), the lamp is expected at local (4.5, 0, 4.5), the cell's centre.
		Lamp lamp = Add<Lamp>("Lamp", a.transform, Vector3.zero);
		lamp.xGridPosition = 4; lamp.zGridPosition = 4; lamp.recieveHighlightEvents = true;
		Mark act = lamp.gameObject.AddComponent<Mark>();
		act.actionName = "Use";
		lamp.actions = new NISAction[] { act };
		NISObject other = Add<NISObject>("Other", b.transform, Vector3.zero);
		a.rootGroup = Add<NISGroupObject>("Group", a.transform, Vector3.zero);
		// A group child's place adds the group's cell: group (1, 2) plus part (1, 1) plus the half
		// cell gives local (2.5, 0, 3.5).
		a.rootGroup.xGridPosition = 1; a.rootGroup.zGridPosition = 2;
		NISObject part = Add<NISObject>("Part", a.rootGroup.transform, Vector3.zero);
		part.xGridPosition = 1; part.zGridPosition = 1;
		a.rootGroup.children = new List<NISObject> { part };

		NISActionList list = Add<NISActionList>("List", null, new Vector3(0, 0, 5));
		list.buttonTemplate = Add<NISActionButton>("Button", list.transform, Vector3.zero);
		list.buttonTemplate.label = list.buttonTemplate.gameObject.AddComponent<TextMesh>();
		// The button's hit box is on its own layer 16, apart from the grids' layer 15.
		BoxCollider hit = Add<BoxCollider>("Hit", list.buttonTemplate.transform, Vector3.zero);
		hit.gameObject.layer = 16;
		hit.size = new Vector3(4, 2, 1);
		scene.actionList = list;
		// Two frames let the scene set up its grids and place its objects before the checks.
		Engine.Step();
		Engine.Step();
		// The finally block tears the scene down even when an assertion fails.
		try
		{
			Assert.Same(a, scene.GetCurrentGrid());
			Assert.False(other.gameObject.active);
			Assert.Equal(new Vector3(4.5f, 0, 4.5f), lamp.transform.localPosition);
			Assert.Equal(new Vector3(2.5f, 0, 3.5f), part.transform.localPosition);
			Assert.Same(a, part.parentGrid);

			scene.mobilePlatform = false; // a desktop pointer: hover by raycast
			// With the mouse up, hovering over the lamp's screen point is expected to highlight
			// it.
			Click(136, 216, false);
			Assert.True(lamp.lit);
			// A click and then 0.6 s are expected to open the action list with a "Use" button.
			// Clicking the same point again hits that button and performs Mark, with the lamp as
			// both source and object.
			Click(136, 216, true);
			Click(136, 216, false);
			Engine.Run(0.6f);
			Assert.True(list.isActive);
			Assert.Equal("Use", list.GetComponentInChildren<NISActionButton>().label.text);
			Click(136, 216, true);
			Click(136, 216, false);
			Assert.Same(lamp, act.from);
			Assert.Same(lamp, act.to);
			Engine.Run(0.6f);
			Assert.False(list.isActive);

			scene.EnableGrid("B");
			// An unknown grid name is expected to leave grid B current and return it. The switch
			// to B hides grid A's objects, shows B's and moves the camera under B.
			Assert.Same(b, scene.EnableGrid("C"));
			Assert.False(lamp.gameObject.active);
			Assert.True(other.gameObject.active);
			Assert.Same(b.transform, camObj.transform.parent);

			Transform target = new GameObject("Target").transform;
			target.position = new Vector3(5, 0, 5);
			// Focusing puts the camera over the tracked target at the reset height: a target at
			// (7, 0, 5) gives (7, 20, 5).
			scene.cameraResetPosition = new Vector3(0, 20, 0);
			scene.allowTracking = true;
			scene.SetTrackingObject(target);
			target.position = new Vector3(7, 0, 5);
			scene.FocusCamera();
			Assert.Equal(new Vector3(7, 20, 5), camObj.transform.position);
			// With limits on, a target at x 100 is expected to leave the camera at the grid's x
			// limit of 9 after 3 s of tracking.
			b.enforceCameraLimits = true;
			b.maxLimit = new Vector3(9, 0, 9);
			target.position = new Vector3(100, 0, 5);
			Engine.Run(3f);
			Assert.Equal(9f, camObj.transform.localPosition.x, 3);

			other.actions = new NISAction[] { other.gameObject.AddComponent<Mark>() };
			part.actions = new NISAction[0];
			// A docked object's actions are expected after the lamp's own, with the docked object
			// as their source; a docked object with no actions adds nothing.
			lamp.docked = other;
			Assert.Same(other, lamp.FetchActions()[1].source);
			lamp.docked = part;
			Assert.Single(lamp.FetchActions());
		}
		finally { scene.Eject(); scene.ExitComplete(); }
	}

	// Gesture timings at 30 frames a second: tap under 0.2 s, hold over it, double tap within 0.4 s of the last tap, swipe under 0.5 s.
	[Theory]
	[InlineData("bsse", G.TapGesture)]
	[InlineData("bsssssss", G.HoldGesture)]
	[InlineData("bssssssse", G.NoGesture)]
	[InlineData("bse......bse", G.DoubleTapGesture)]
	[InlineData("bse...............bse", G.TapGesture)]
	[InlineData("bse...............bse.....bse", G.DoubleTapGesture)]
	[InlineData("bmmme", G.SwipeGesture)]
	[InlineData("bmmmmmmmmmmmmmmmme", G.NoGesture)]
	[InlineData("bsssssssse", G.TapGesture, 0.5f)]
	public void InputController_GestureByTiming(string frames, G expected, float tapTimeLimit = 0.2f)
	{
		// At 1/30 s a frame, "bsse" lasts 3 frames (0.1 s), a tap, and "bssssssse" 8 (0.27 s), too
		// long for a tap. In "bse......bse" the taps end 9 frames (0.3 s) apart, and with 15 dots
		// 18 frames (0.6 s). A 17-frame move takes 0.57 s, too slow for a swipe.
		NInputController ic = NewInput();
		// Raised to 0.5, the limit lets the last case's 9-frame (0.3 s) press count as a tap,
		// which at 0.2 it would not.
		ic.tapTimeLimit = tapTimeLimit;
		Assert.Equal(expected, Play(ic, frames));
	}

	// A panel swipe is a release far enough from the press point and soon enough after the press.
	[Theory]
	[InlineData(40f, 1, true)]
	[InlineData(5f, 1, false)]
	[InlineData(40f, 6, false)]
	public void TouchPanel_SwipeByDistanceAndTime(float distance, int frames, bool swiped)
	{
		Level();
		NTouchPanel panel = new GameObject("Panel").AddComponent<NTouchPanel>();
		// The press has devicePos zero, so the release's x is the distance travelled; at 40, one
		// stepped frame is expected to be soon enough and six too late.
		panel.OnInput(new POINTER_INFO { evt = PI.PRESS });
		for (int i = 0; i < frames; i++) Engine.Step();
		panel.OnInput(new POINTER_INFO { evt = PI.RELEASE, devicePos = new Vector3(distance, 0, 0) });
		Assert.Equal(swiped, (panel.SetFlags & NTouchPanel.FLAG_SWIPED) != 0);
	}
}
