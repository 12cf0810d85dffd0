// Stand-in for iTween: each tween is an iTween component on its target, stepped in its Update, that calls back when done.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	// "move", "scale", "rotate", "color" or "shake", and "to", "from" or "position": Stop(target, type) matches their start.
	public string type;
	public string method;
	// True from the call until the tween completes or is stopped (its delay included).
	public bool isRunning;

	private static readonly List<iTween> tweens = new List<iTween>();

	private Hashtable args;
	private float time, delay, waited, runningTime;
	private bool started, isLocal, reverse;
	private LoopType loopType;
	private Vector3[] points;
	private Renderer[] renderers;
	private float[] alphaFrom, alphaTo;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move", "to");
	}

	// The target jumps to the given place (or the path's first point) and moves back to where it was.
	public static void MoveFrom(GameObject target, Hashtable args)
	{
		args = new Hashtable(args);
		bool local = IsLocal(args);
		Transform tr = target.transform;
		Vector3 current = Read(tr, "move", local);
		if (args["path"] != null)
		{
			List<Vector3> path = new List<Vector3>(ReadPath(args["path"]));
			if (!Same(path[path.Count - 1], current))
				path.Add(current);
			Write(tr, "move", local, path[0]);
			args["path"] = path.ToArray();
		}
		else
		{
			Write(tr, "move", local, Goal(args, "position", current, "move", local));
			args.Remove("x");
			args.Remove("y");
			args.Remove("z");
			args["position"] = current;
		}
		Launch(target, args, "move", "to");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale", "to");
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "rotate", "to");
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "color", "to");
	}

	// The renderers take the given alpha at once and fade back to the alpha each had.
	public static void FadeFrom(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, args, "color", "from");
		tween.renderers = Renderers(target.transform, tween.args);
		tween.alphaTo = new float[tween.renderers.Length];
		float alpha = Alpha(tween.args);
		for (int i = 0; i < tween.renderers.Length; i++)
		{
			tween.alphaTo[i] = GetAlpha(tween.renderers[i]);
			SetAlpha(tween.renderers[i], alpha);
		}
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Hashtable args = new Hashtable();
		args["amount"] = amount;
		args["time"] = time;
		Launch(target, args, "shake", "position");
	}

	public static void Stop(GameObject target)
	{
		Stop(target, "");
	}

	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in tweens.ToArray())
		{
			if (!tween)
				tweens.Remove(tween);
			else if ((object)tween.gameObject == (object)target && (tween.type + tween.method).StartsWith(type, System.StringComparison.OrdinalIgnoreCase))
				tween.Dispose();
		}
	}

	// Draws the path as a gizmo in the editor; there is no editor here.
	public static void DrawPath(Transform[] path)
	{
	}

	private static iTween Launch(GameObject target, Hashtable args, string type, string method)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = new Hashtable(args);
		tween.type = type;
		tween.method = method;
		// Time comes only from "time", 1 s by default as in iTween. The "speed" argument is
		// ignored here, though iTween turns it into a time from the distance. So are "onstart" and
		// "onupdate", which iTween sends as callbacks.
		tween.time = args["time"] != null ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.delay = args["delay"] != null ? System.Convert.ToSingle(args["delay"]) : 0f;
		tween.isLocal = IsLocal(args);
		object loop = args["looptype"];
		if (loop is LoopType)
			tween.loopType = (LoopType)loop;
		else if (loop is string)
			tween.loopType = (LoopType)System.Enum.Parse(typeof(LoopType), (string)loop, true);
		tween.isRunning = true;
		tweens.Add(tween);
		return tween;
	}

	// Easing is taken as linear.
	private void Update()
	{
		if (!isRunning)
			return;
		if (!started)
		{
			waited += Time.deltaTime;
			if (waited < delay)
				return;
			Begin();
		}
		runningTime += Time.deltaTime;
		float t = time > 0f ? runningTime / time : 1f;
		if (t < 1f)
		{
			Apply(reverse ? 1f - t : t);
			return;
		}
		if (loopType == LoopType.none)
		{
			Complete();
			return;
		}
		// A looping tween starts over (or turns back) and never completes.
		runningTime = 0f;
		if (loopType == LoopType.pingPong)
			reverse = !reverse;
		Apply(reverse ? 1f : 0f);
	}

	// Reads the start values when the delay is over; a newer tween of the same kind replaces an older one.
	private void Begin()
	{
		started = true;
		foreach (iTween other in tweens.ToArray())
		{
			if (other != this && other && other.started && other.isRunning && (object)other.gameObject == (object)gameObject && other.type == type)
				other.Dispose();
		}
		Transform tr = transform;
		Vector3 current = Read(tr, type, isLocal);
		if (type == "move" && args["path"] != null)
		{
			List<Vector3> path = new List<Vector3>(ReadPath(args["path"]));
			bool moveToPath = args["movetopath"] == null || (bool)args["movetopath"];
			if (moveToPath && !Same(path[0], current))
				path.Insert(0, current);
			points = path.ToArray();
		}
		else if (type == "move")
			points = new Vector3[] { current, Goal(args, "position", current, type, isLocal) };
		else if (type == "scale")
			points = new Vector3[] { current, Goal(args, "scale", current, type, isLocal) };
		else if (type == "rotate")
			points = new Vector3[] { current, Goal(args, "rotation", current, type, isLocal) };
		else if (type == "shake")
			points = new Vector3[] { current, Goal(args, "amount", Vector3.zero, type, isLocal) };
		else if (type == "color")
		{
			if (renderers == null)
				renderers = Renderers(tr, args);
			alphaFrom = new float[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
				alphaFrom[i] = GetAlpha(renderers[i]);
			if (alphaTo == null)
			{
				alphaTo = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++)
					alphaTo[i] = Alpha(args);
			}
		}
	}

	private void Apply(float t)
	{
		Transform tr = transform;
		if (type == "move")
		{
			int segments = points.Length - 1;
			float p = t * segments;
			int i = (int)p < segments ? (int)p : segments - 1;
			// Each path segment is a straight line covered in an equal share of the time, whereas
			// iTween moves along a curved spline through the points.
			Write(tr, type, isLocal, Lerp(points[i], points[i + 1], p - i));
		}
		else if (type == "scale")
			Write(tr, type, isLocal, Lerp(points[0], points[1], t));
		else if (type == "rotate")
			Write(tr, type, isLocal, new Vector3(LerpAngle(points[0].x, points[1].x, t), LerpAngle(points[0].y, points[1].y, t), LerpAngle(points[0].z, points[1].z, t)));
		else if (type == "shake")
		{
			// Random offsets within the amount, shrinking to none at the end.
			Vector3 a = points[1] * (1f - t);
			Write(tr, type, isLocal, points[0] + new Vector3(Random.Range(-a.x, a.x), Random.Range(-a.y, a.y), Random.Range(-a.z, a.z)));
		}
		else if (type == "color")
		{
			for (int i = 0; i < renderers.Length; i++)
				SetAlpha(renderers[i], alphaFrom[i] + (alphaTo[i] - alphaFrom[i]) * t);
		}
	}

	// Sets the end value, removes the tween, then sends "oncomplete" (with "oncompleteparams") to "oncompletetarget".
	private void Complete()
	{
		Apply(1f);
		Dispose();
		string message = args["oncomplete"] as string;
		if (string.IsNullOrEmpty(message))
			return;
		GameObject receiver = args["oncompletetarget"] as GameObject;
		if ((object)receiver == null)
			receiver = gameObject;
		if (!receiver)
			return;
		if (args.Contains("oncompleteparams"))
			receiver.SendMessage(message, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		else
			receiver.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	private void Dispose()
	{
		isRunning = false;
		tweens.Remove(this);
		Destroy(this);
	}

	private void OnDestroy()
	{
		isRunning = false;
		tweens.Remove(this);
	}

	private static bool IsLocal(Hashtable args)
	{
		if (args["islocal"] != null)
			return (bool)args["islocal"];
		return args["space"] is Space && (Space)args["space"] == Space.Self;
	}

	// The value under key (a Vector3 or a Transform's), then "x"/"y"/"z" over it; current where nothing is given.
	private static Vector3 Goal(Hashtable args, string key, Vector3 current, string type, bool local)
	{
		Vector3 v = current;
		if (args[key] is Transform)
			v = Read((Transform)args[key], type, local);
		else if (args[key] is Vector3)
			v = (Vector3)args[key];
		if (args["x"] != null)
			v.x = System.Convert.ToSingle(args["x"]);
		if (args["y"] != null)
			v.y = System.Convert.ToSingle(args["y"]);
		if (args["z"] != null)
			v.z = System.Convert.ToSingle(args["z"]);
		return v;
	}

	private static Vector3 Read(Transform tr, string type, bool local)
	{
		if (type == "scale")
			return tr.localScale;
		if (type == "rotate")
			return local ? tr.localEulerAngles : tr.eulerAngles;
		return local ? tr.localPosition : tr.position;
	}

	private static void Write(Transform tr, string type, bool local, Vector3 v)
	{
		if (type == "scale")
			tr.localScale = v;
		else if (type == "rotate" && local)
			tr.localEulerAngles = v;
		else if (type == "rotate")
			tr.eulerAngles = v;
		else if (local)
			tr.localPosition = v;
		else
			tr.position = v;
	}

	private static Vector3[] ReadPath(object path)
	{
		if (path is Vector3[])
			return (Vector3[])((Vector3[])path).Clone();
		Transform[] nodes = (Transform[])path;
		Vector3[] points = new Vector3[nodes.Length];
		for (int i = 0; i < nodes.Length; i++)
			points[i] = nodes[i].position;
		return points;
	}

	private static Renderer[] Renderers(Transform tr, Hashtable args)
	{
		List<Renderer> found = new List<Renderer>();
		bool children = args["includechildren"] == null || (bool)args["includechildren"];
		AddRenderers(tr, children, found);
		return found.ToArray();
	}

	private static void AddRenderers(Transform tr, bool children, List<Renderer> found)
	{
		if (tr.renderer != null)
			found.Add(tr.renderer);
		if (children)
		{
			foreach (Transform child in tr)
				AddRenderers(child, true, found);
		}
	}

	private static float Alpha(Hashtable args)
	{
		object a = args["alpha"] ?? args["amount"];
		return a != null ? System.Convert.ToSingle(a) : 0f;
	}

	private static float GetAlpha(Renderer r)
	{
		return r && r.material != null ? r.material.color.a : 1f;
	}

	private static void SetAlpha(Renderer r, float alpha)
	{
		if (!r || r.material == null)
			return;
		Color c = r.material.color;
		c.a = alpha;
		r.material.color = c;
	}

	private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return a + (b - a) * t;
	}

	// Turns the short way round, as iTween does with angles.
	private static float LerpAngle(float a, float b, float t)
	{
		float d = (b - a) % 360f;
		if (d > 180f)
			d -= 360f;
		else if (d < -180f)
			d += 360f;
		return a + d * t;
	}

	private static bool Same(Vector3 a, Vector3 b)
	{
		Vector3 d = a - b;
		return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
	}
}
