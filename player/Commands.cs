// Stand-in for the person at the phone: taps, holds, shakes, typing and waiting, and what the screen and speaker give back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class Commands
{
	// After each command: at least this long, then on until no tween has run for a few frames (at most 5 s more).
	public float settleSeconds = 0.2f;

	// Runs one command line; answers what it shows, or why it could not be done, else "".
	public string Run(string line)
	{
		string[] w = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return "";
		float seconds = 0f;
		string result;
		switch (w[0])
		{
			case "tap":
				if (w.Length < 2)
					return "usage: tap NAME";
				result = Press(w[1], 0f);
				break;
			case "hold":
				if (w.Length < 3 || !float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					return "usage: hold NAME SECONDS";
				result = Press(w[1], seconds);
				break;
			case "shake":
				result = Shake();
				break;
			case "type":
				if (w.Length < 2)
					return "usage: type NAME TEXT";
				result = Type(w[1], w.Length > 2 ? w[2] : "");
				break;
			case "wait":
				if (w.Length < 2 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					return "usage: wait SECONDS";
				Engine.Run(seconds);
				return "";
			case "show":
				return Show();
			case "quit":
				return "";
			default:
				return "unknown command: " + w[0] + " (tap, hold, shake, type, wait, show, quit)";
		}
		if (result.Length == 0)
			Settle();
		return result;
	}

	// Lets the result show: state slides, a die going into the tank and the like are tweens.
	public void Settle()
	{
		Engine.Run(settleSeconds);
		for (int frames = 0, quiet = 0; quiet < 3 && frames < 150; frames++)
		{
			Engine.Step();
			quiet = UnityEngine.Object.FindObjectOfType(typeof(iTween)) == null ? quiet + 1 : 0;
		}
	}

	// A UI control gets PRESS, then RELEASE and TAP, with a finger on the screen meanwhile; any other object a mouse click.
	string Press(string name, float seconds)
	{
		GameObject g = Find(name);
		if (g == null)
			return "nothing named " + name + " to tap";
		Camera cam = MainLevel.CameraFor(g);
		Vector3 at = cam != null ? cam.WorldToScreenPoint(g.transform.position) : Vector3.zero;
		AutoSpriteControlBase control = g.GetComponent<AutoSpriteControlBase>();
		if (control != null)
		{
			Input.SetTouches(new Touch[] { Finger(at, TouchPhase.Began) });
			Pointer(control, POINTER_INFO.INPUT_EVENT.PRESS, at);
			Engine.Step();
			Input.SetTouches(new Touch[] { Finger(at, TouchPhase.Stationary) });
			Engine.Run(seconds);
			Input.SetTouches(null);
			Pointer(control, POINTER_INFO.INPUT_EVENT.RELEASE, at);
			Pointer(control, POINTER_INFO.INPUT_EVENT.TAP, at);
		}
		else
		{
			Input.mousePosition = at;
			Input.SetMouseButton(0, true);
			Engine.Step();
			Engine.Run(seconds);
			Input.SetMouseButton(0, false);
		}
		return "";
	}

	static void Pointer(AutoSpriteControlBase control, POINTER_INFO.INPUT_EVENT evt, Vector3 at)
	{
		// The input manager only reaches controls that are still there and switched on.
		if (!control || !Live(control.gameObject))
			return;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.devicePos = at;
		ptr.origPos = at;
		control.OnInput(ref ptr);
	}

	static Touch Finger(Vector3 at, TouchPhase phase)
	{
		Touch touch = new Touch();
		touch.position = new Vector2(at.x, at.y);
		touch.phase = phase;
		touch.tapCount = 1;
		return touch;
	}

	// The phone shaken hard for a few frames, then held still again.
	string Shake()
	{
		Vector3 rest = Input.acceleration;
		Input.SetAcceleration(new Vector3(1.5f, 1.5f, 1.5f));
		for (int i = 0; i < 3; i++)
			Engine.Step();
		Input.SetAcceleration(rest);
		return "";
	}

	string Type(string name, string text)
	{
		GameObject g = Find(name);
		UITextField field = g != null ? g.GetComponent<UITextField>() : null;
		if (field == null)
			return "no text field named " + name;
		field.Text = text;
		return "";
	}

	// What a person sees and hears: the state, then texts, controls, sprites, images and dice on screen, then the sounds.
	public string Show()
	{
		StringBuilder s = new StringBuilder();
		NGameController gc = UnityEngine.Object.FindObjectOfType(typeof(NGameController)) as NGameController;
		NBaseScene scene = gc != null ? gc.currentScene : null;
		string state = scene != null ? scene.GetCurrentState() : null;
		s.Append("state: ").Append(state ?? "none");
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(NBaseState)))
		{
			NBaseState child = (NBaseState)o;
			if (child.childState && child.Active())
				s.Append("\nchild state: ").Append(child.stateName);
		}
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject g = (GameObject)o;
			if (!OnScreen(g))
				continue;
			TextMesh text = g.GetComponent<TextMesh>();
			Renderer r = g.renderer;
			Dice dice = g.GetComponent<Dice>();
			if (dice != null)
				s.Append("\ndice ").Append(g.name).Append(": ").Append(Describe(dice));
			else if (text != null)
			{
				if (r != null && r.enabled && text.text.Length > 0)
					s.Append("\ntext ").Append(g.name).Append(": ").Append(text.text.Replace("\n", " / "));
			}
			else if (r != null && r.enabled)
				s.Append("\nimage ").Append(g.name).Append(r.sharedMaterial != null ? ": " + r.sharedMaterial.name : "");
			UITextField field = g.GetComponent<UITextField>();
			if (field != null)
				s.Append("\nfield ").Append(g.name).Append(": ").Append(field.Text);
			if (g.GetComponent<UIButton>() != null)
				s.Append("\nbutton ").Append(g.name);
			PackedSprite sprite = g.GetComponent<PackedSprite>();
			if (sprite != null && !sprite.IsHidden())
			{
				s.Append("\nsprite ").Append(g.name);
				if (sprite.CurrentAnimName != null)
					s.Append(": ").Append(sprite.CurrentAnimName);
				Transform p = g.transform.parent;
				if (p != null && p.GetComponent<UIButton>() != null)
					s.Append(" (on ").Append(p.name).Append(")");
			}
		}
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
		{
			AudioSource source = (AudioSource)o;
			// A source sounding one-shots is taken to be playing only those (NAudioController keeps them on a channel of their own).
			AudioClip[] shots = source.oneShotClips;
			if (source.isPlaying && shots.Length == 0 && source.clip != null)
				s.Append("\nsound: ").Append(source.clip.name).Append(source.loop ? " (loop)" : "");
			foreach (AudioClip shot in shots)
				s.Append("\nsound: ").Append(shot.name);
		}
		return s.ToString();
	}

	static string Describe(Dice dice)
	{
		string face = dice.isReady() ? dice.GetCurrentNumber().ToString() : "?";
		string how = dice.holding >= 0 ? "held" : dice.rigidbody.angularVelocity != Vector3.zero ? "rolling" : "still";
		List<string> skin = new List<string>();
		foreach (Material m in dice.renderer.sharedMaterials)
			if (m != null)
				skin.Add(m.name);
		return face + " " + how + (skin.Count > 0 ? " (" + string.Join(" + ", skin.ToArray()) + ")" : "");
	}

	// On when the object and its parents are switched on, and its camera has it inside the screen and its clip range.
	static bool OnScreen(GameObject g)
	{
		if (!Live(g))
			return false;
		Camera cam = MainLevel.CameraFor(g);
		if (cam == null)
			return false;
		Vector3 p = cam.WorldToScreenPoint(g.transform.position);
		return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height && p.z >= cam.nearClipPlane && p.z <= cam.farClipPlane;
	}

	static bool Live(GameObject g)
	{
		for (Transform t = g.transform; t != null; t = t.parent)
			if (!t.gameObject.active)
				return false;
		return g;
	}

	// The switched-on object of that name; a UI control first when several share it.
	static GameObject Find(string name)
	{
		GameObject found = null;
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject g = (GameObject)o;
			if (g.name != name)
				continue;
			if (g.GetComponent<AutoSpriteControlBase>() != null)
				return g;
			if (found == null)
				found = g;
		}
		return found;
	}
}
