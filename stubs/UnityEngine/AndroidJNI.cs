// Stand-in for UnityEngine.AndroidJNI, AndroidJavaObject and AndroidJavaClass: "Java" classes are the C# types of the same full name in this assembly.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		/// <summary>
		/// Attaches nothing and always gives 0, the value Unity returns when the thread attaches
		/// successfully.
		/// </summary>
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Static = BindingFlags.Public | BindingFlags.Static;
		const BindingFlags Instance = BindingFlags.Public | BindingFlags.Instance;
		protected Type type;
		protected object instance;

		public AndroidJavaObject(string className, params object[] args)
		{
			type = FindClass(className);
			instance = Activator.CreateInstance(type, Unwrap(args));
		}

		internal AndroidJavaObject(object instance)
		{
			this.instance = instance;
			type = instance.GetType();
		}

		protected AndroidJavaObject()
		{
		}

		protected static Type FindClass(string className)
		{
			Type t = typeof(AndroidJavaObject).Assembly.GetType(className);
			// A missing class, field or method throws a plain Exception with the Java error text,
			// where Unity throws AndroidJavaException.
			if(t == null)
				throw new Exception("java.lang.ClassNotFoundException: " + className);
			return t;
		}

		public T GetStatic<T>(string fieldName)
		{
			FieldInfo f = type.GetField(fieldName, Static);
			if(f != null)
				return Convert<T>(f.GetValue(null));
			PropertyInfo p = type.GetProperty(fieldName, Static);
			if(p == null)
				throw new Exception("java.lang.NoSuchFieldError: " + fieldName);
			return Convert<T>(p.GetValue(null));
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Convert<T>(Invoke(null, Static, methodName, args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Invoke(null, Static, methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Convert<T>(Invoke(instance, Instance, methodName, args));
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(instance, Instance, methodName, args);
		}

		/// <summary>
		/// Releases nothing, since no Java reference stands behind the object here, unlike Unity,
		/// where Dispose frees the global reference.
		/// </summary>
		public void Dispose()
		{
		}

		// The method of that name whose parameters take the (unwrapped) arguments.
		object Invoke(object target, BindingFlags flags, string methodName, object[] args)
		{
			object[] values = Unwrap(args);
			foreach(MethodInfo m in type.GetMethods(flags))
			{
				if(m.Name != methodName)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				if(ps.Length != values.Length)
					continue;
				bool fits = true;
				for(int i = 0; i < ps.Length && fits; i++)
					fits = values[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(values[i]);
				if(fits)
					return m.Invoke(target, values);
			}
			throw new Exception("java.lang.NoSuchMethodError: " + methodName);
		}

		static object[] Unwrap(object[] args)
		{
			object[] values = new object[args == null ? 0 : args.Length];
			for(int i = 0; i < values.Length; i++)
				values[i] = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).instance : args[i];
			return values;
		}

		static T Convert<T>(object value)
		{
			if(value == null)
				return default(T);
			if(typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(value);
			if(value is T)
				return (T)value;
			return (T)System.Convert.ChangeType(value, typeof(T));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			type = FindClass(className);
		}
	}
}
