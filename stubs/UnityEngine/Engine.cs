// Stand-in for the engine's player loop: the host steps frames, loads levels; keeps the live objects, coroutines and timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
		}

		const float Eps = 1e-4f;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static string loadedLevel;

		public static void Step()
		{
			for (int i = 0; i < pendingStart.Count; i++)
			{
				MonoBehaviour mb = pendingStart[i];
				if (mb.destroyed)
					pendingStart.RemoveAt(i--);
				else if (mb.awoken && mb.enabled && mb.gameObject.live)
				{
					pendingStart.RemoveAt(i--);
					mb.started = true;
					Send(mb, "Start");
				}
			}
			GameObject[] objs = objects.ToArray();
			foreach (GameObject g in objs)
				foreach (Component c in g.components.ToArray())
				{
					if (c.destroyed || !g.live) continue;
					try { c.EngineUpdate(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			// Step itself sends only Update and LateUpdate, with no FixedUpdate step between them
			// as Unity has.
			Each(objs, "Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.live) c.done = true;
				else if (!c.waiting && Time.frameCount >= c.resumeFrame && Time.time + Eps >= c.resumeTime) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || i.at > Time.time + Eps) continue;
				invokes.Remove(i);
				if (!i.owner.destroyed) Send(i.owner, i.method);
			}
			Each(objs, "LateUpdate");
			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				KeyValuePair<Object, float> d = pendingDestroy[i];
				if (d.Value > Time.time + Eps) continue;
				pendingDestroy.RemoveAt(i--);
				DestroyNow(d.Key);
			}
			Time.frameCount++;
		}

		public static void Run(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time + Eps < end) Step();
		}

		public static void RegisterLevel(string name, Action build) { levels[name] = build; }

		public static void LoadLevel(string name, bool additive)
		{
			Action build;
			if (!levels.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject g in objects.ToArray())
					if (g && (object)g.transform.parentT == null && !g.keepOnLoad) DestroyNow(g);
				loadedLevel = name;
			}
			// The old level is torn down and the new one built at once, inside the call, while
			// Unity finishes the load only in the next frame.
			build();
		}

		static void Each(GameObject[] objs, string message)
		{
			foreach (GameObject g in objs)
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.destroyed && mb.started && mb.enabled && g.live) Send(mb, message);
				}
		}

		internal static void Wake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Send(mb, "Awake");
		}

		// The most-derived method of that name (public or private, on the class or a base class) with at most one parameter.
		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name, withArg), out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && n <= 1 && !m.IsGenericMethodDefinition && (found == null || (n == 1) == withArg)) found = m;
				}
			methods[(type, name, withArg)] = found;
			return found;
		}

		// Calls a message on a script as the engine does: errors are logged, an IEnumerator result runs as a coroutine.
		internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, hasArg);
			if (m == null) return false;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
				else if (arg is IConvertible && pt.IsPrimitive && !pt.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, pt);
				args = new object[] { arg };
			}
			try
			{
				IEnumerator r = m.Invoke(mb, args) as IEnumerator;
				if (r != null) StartCoroutine(mb, r, name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (!mb.gameObject.live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = mb, routine = routine, method = name };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, string name)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, mb) && (name == null || c.method == name)) c.done = true;
		}

		// Runs a coroutine to its next yield and decides when it goes on.
		static void Advance(Coroutine c)
		{
			object y;
			try
			{
				if (!c.routine.MoveNext())
				{
					Finish(c);
					return;
				}
				y = c.routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish(c);
				return;
			}
			if (c.done) return;
			c.resumeFrame = Time.frameCount + 1;
			// Any other yielded value, WaitForEndOfFrame included, just waits one frame, so it
			// resumes in the next frame and not at the end of the same frame as in Unity.
			c.resumeTime = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0f;
			if (y is IEnumerator) y = StartCoroutine(c.owner, (IEnumerator)y, null);
			Coroutine child = y as Coroutine;
			if (child != null && !child.done)
			{
				child.waiter = c;
				c.waiting = true;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			Coroutine w = c.waiter;
			if (w == null || w.done || !w.waiting) return;
			w.waiting = false;
			if (!w.owner.destroyed && w.owner.gameObject.live) Advance(w);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			GameObject g = o is Transform ? ((Component)o).gameObject : o as GameObject;
			Component c = o as Component;
			if ((object)g != null)
			{
				List<GameObject> nodes = g.Subtree();
				foreach (GameObject n in nodes)
					if (n.live) n.Switched(false);
				foreach (GameObject n in nodes)
					foreach (Component k in n.components.ToArray()) Kill(k);
				foreach (GameObject n in nodes)
				{
					n.destroyed = true;
					objects.Remove(n);
				}
				Transform p = g.transform.parentT;
				if ((object)p != null) p.children.Remove(g.transform);
			}
			else if ((object)c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.enabled && mb.awoken && c.gameObject.live) Send(mb, "OnDisable");
				Kill(c);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Kill(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				StopCoroutines(mb, null);
				invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
				if (mb.awoken) Send(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		// A component class by its simple name, in any loaded assembly (the game's own classes are in the global namespace).
		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts;
				try { ts = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) found = t;
				if (found != null) break;
			}
			if (found != null) types[name] = found;
			return found;
		}
	}
}
