// Stand-in for UnityEngine (the Unity engine is not here): the bridge to Java classes on an Android device.
// This machine has no device: calls do nothing, reads give default values, and a call that returns a Java
// object gives a new plain AndroidJavaObject, so chains of calls inside `using` blocks run through.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public string ClassName { get { return m_className; } }

		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Default<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(methodName); }
		public T Get<T>(string fieldName) { return Default<T>(fieldName); }
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) { return Default<T>(fieldName); }
		public void SetStatic<T>(string fieldName, T val) { }

		public void Dispose() { }

		private static T Default<T>(string name)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
			if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(name);
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
