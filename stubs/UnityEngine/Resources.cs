// Stand-in for UnityEngine.Resources and TextAsset: host-registered objects by path, else text files under the output's Resources/ folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> registered = new Dictionary<string, Object>();

		static string Key(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		// The host registers what a project's Resources folder would hold (prefabs, clips) under its path.
		public static void Register(string path, Object obj)
		{
			registered[Key(path)] = obj;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		// A file "path.<any extension>" under Resources/ is read as a TextAsset.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object obj;
			if(registered.TryGetValue(Key(path), out obj))
				return obj != null && systemTypeInstance.IsInstanceOfType(obj) ? obj : null;
			if(!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return null;
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", Key(path));
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if(!Directory.Exists(dir))
				return null;
			foreach(string candidate in Directory.GetFiles(dir, file + ".*"))
			{
				if(Path.GetFileNameWithoutExtension(candidate) == file)
				{
					TextAsset asset = new TextAsset(File.ReadAllBytes(candidate));
					asset.name = file;
					return asset;
				}
			}
			return null;
		}

		public static void UnloadUnusedAssets()
		{
		}

		// The scene's objects and components of that type, inactive ones included; assets are not tracked.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach(GameObject g in Engine.objects)
			{
				if(type.IsInstanceOfType(g))
					found.Add(g);
				foreach(Component c in g.components)
					if(type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}
	}

	public class TextAsset : Object
	{
		byte[] data;

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text);
		}

		public TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		public byte[] bytes { get { return data; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}
}
