// Stand-in for UnityEngine.SystemInfo, TouchScreenKeyboardType and iPhoneSettings: a stable device id per data folder.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		// Made once per data folder and kept in device_id.txt there.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device_id.txt");
				if(File.Exists(path))
				{
					string id = File.ReadAllText(path).Trim();
					if(id.Length > 0)
						return id;
				}
				string made = Guid.NewGuid().ToString("N");
				File.WriteAllText(path, made);
				return made;
			}
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress
	}

	public static class iPhoneSettings
	{
		public static bool screenCanDarken = true;
	}
}
