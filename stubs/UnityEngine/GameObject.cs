// Stand-in for UnityEngine.GameObject: a named, tagged node holding components, switched on and off, found by name or tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool keepOnLoad;
		public int layer;
		/// <summary>
		/// Any string can be set as the tag here, while Unity throws when a tag is assigned that
		/// the project does not define.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") {}
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.objects.Add(this);
			Transform t = new Transform();
			t.gameObject = this;
			this.components.Add(t);
			foreach (Type c in components) AddComponent(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }

		// Live: this object and all its parents are on, and it is not destroyed.
		internal bool live
		{
			get
			{
				if (destroyed || !activeSelf) return false;
				Transform p = transform.parentT;
				return (object)p == null || p.gameObject.live;
			}
		}

		public bool active
		{
			get { return activeSelf; }
			set { if (value != activeSelf) Change(() => activeSelf = value); }
		}

		public void SetActiveRecursively(bool state)
		{
			Change(() => { foreach (GameObject g in Subtree()) g.activeSelf = state; });
		}

		internal List<GameObject> Subtree()
		{
			List<GameObject> list = new List<GameObject>();
			list.Add(this);
			for (int i = 0; i < list.Count; i++)
				foreach (Transform c in list[i].transform.children) list.Add(c.gameObject);
			return list;
		}

		// Applies a change to this subtree and sends OnEnable/OnDisable where an object's live state changed.
		internal void Change(Action change)
		{
			List<GameObject> nodes = Subtree();
			bool[] was = new bool[nodes.Count];
			for (int i = 0; i < nodes.Count; i++) was[i] = nodes[i].live;
			change();
			for (int i = 0; i < nodes.Count; i++)
				if (nodes[i].live != was[i]) nodes[i].Switched(!was[i]);
		}

		internal void Switched(bool on)
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.destroyed) continue;
				if (on)
				{
					if (!mb.awoken) Engine.Wake(mb);
					if (mb.enabled && live) Engine.Send(mb, "OnEnable");
				}
				else
				{
					if (mb.enabled && mb.awoken) Engine.Send(mb, "OnDisable");
					Engine.StopCoroutines(mb, null);
				}
			}
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Engine.pendingStart.Add(mb);
				Engine.Wake(mb);
				if (mb.enabled && live && !mb.destroyed) Engine.Send(mb, "OnEnable");
			}
			return c;
		}
		public Component AddComponent(string className)
		{
			Type type = Engine.FindType(className);
			if (type != null) return AddComponent(type);
			Debug.LogError("Can't add component because class '" + className + "' doesn't exist!");
			return null;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			return components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		}
		public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }

		public Component GetComponentInChildren(Type type)
		{
			foreach (GameObject g in Subtree())
			{
				Component c = g.live ? g.GetComponent(type) : null;
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			foreach (GameObject g in Subtree())
				if (includeInactive || g.live) list.AddRange(g.GetComponents(type));
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
		}

		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }
		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }
		public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }
		public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
		public GUITexture guiTexture { get { return GetComponent(typeof(GUITexture)) as GUITexture; } }

		public void SendMessage(string methodName) { Message(false, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Message(false, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Message(false, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Message(false, methodName, value, true, options); }

		public void BroadcastMessage(string methodName) { Message(true, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { Message(true, methodName, parameter, true, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Message(true, methodName, null, false, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Message(true, methodName, parameter, true, options); }

		void Message(bool children, string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in children ? Subtree() : new List<GameObject> { this })
			{
				if (!g.live) continue;
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed && Engine.Send((MonoBehaviour)c, methodName, value, hasValue)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
			foreach (GameObject g in Engine.objects)
			{
				if (!g.live || g.name != parts[0] || (fromRoot && (object)g.transform.parentT != null)) continue;
				if (parts.Length == 1) return g;
				Transform t = g.transform.Find(parts[1]);
				if (t != null && t.gameObject.live) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object carries gives an empty array here, and FindWithTag gives null,
			// where Unity throws for a tag the project does not define.
			return Engine.objects.FindAll(g => g.live && g.tag == tag).ToArray();
		}
	}
}
