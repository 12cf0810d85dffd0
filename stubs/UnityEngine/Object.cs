// Stand-in for UnityEngine.Object: names, destruction at the end of the frame, Instantiate and the "destroyed equals null" rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// The value comes from the runtime's identity hash, which two live objects can share,
		/// while Unity gives each object its own distinct ID.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj) Engine.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (g) g.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in Engine.objects)
			{
				// Only game objects and their components are searched, so asset types such as
				// Material or Mesh are never found, while Unity also returns loaded objects of
				// those types.
				if (!g.live) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if ((object)src == null)
			{
				Object o = (Object)original.MemberwiseClone();
				o.destroyed = false;
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject copy = CopyTree(src, null, map, made);
			foreach (GameObject g in made)
				foreach (Component c in g.components)
					Remap(c, c.GetType(), map);
			Transform t = copy.transform;
			t.localScale = src.transform.localScale;
			t.position = place ? position : src.transform.position;
			t.rotation = place ? rotation : src.transform.rotation;
			copy.name = src.name + "(Clone)";
			foreach (GameObject g in made)
				if (g.live) g.Switched(true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> made)
		{
			GameObject g = (GameObject)src.MemberwiseClone();
			g.destroyed = false;
			g.keepOnLoad = false;
			g.components = new List<Component>();
			map[src] = g;
			made.Add(g);
			Engine.objects.Add(g);
			foreach (Component c in src.components)
			{
				// A memberwise copy keeps every field's value, private and non-serialized ones
				// included, while Unity's serialization-based copy leaves those fields at their
				// initial values.
				Component k = (Component)c.MemberwiseClone();
				k.gameObject = g;
				k.awoken = false;
				g.components.Add(k);
				map[c] = k;
				if (k is Transform)
				{
					Transform kt = (Transform)k;
					kt.children = new List<Transform>();
					kt.parentT = parent;
				}
				if (k is MonoBehaviour)
				{
					((MonoBehaviour)k).started = false;
					Engine.pendingStart.Add((MonoBehaviour)k);
				}
			}
			foreach (Transform child in src.transform.children)
				g.transform.children.Add(CopyTree(child.gameObject, g.transform, map, made).transform);
			return g;
		}

		// Points the copy's fields that refer inside the copied tree at the copies; arrays, lists and serializable
		// classes get their own copies as the engine's serialization would give them.
		static void Remap(object target, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
				&& t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					object v = f.GetValue(target), nv = CopyValue(v, map);
					if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)((Array)v).Clone();
				if (a.Rank == 1 && !t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) list.Add(CopyValue(e, map));
				return list;
			}
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && (t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Game"))
			{
				object c = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				Remap(c, t, map);
				return c;
			}
			return v;
		}
	}
}
