// Stand-in for UnityEngine (the Unity engine is not here): the bridge to Java classes on an Android device.
// This machine has no device: calls do nothing, reads give default values, and a call that returns a Java
// object gives a new plain AndroidJavaObject, so chains of calls inside `using` blocks run through.
// The share sheet stands in as text: an object keeps the calls made on it (an intent its action, type and
// extras; a parsed Uri its text), and startActivity prints what it was given as one "[share]" line.
using System;
using System.Collections.Generic;
using System.Linq;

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

		private readonly List<string> m_calls = new List<string>();

		/// <summary>Every activity started, as its "[share]" line.</summary>
		public static List<string> Started { get; } = new List<string>();

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "startActivity")
			{
				string line = "[share] " + Describe(args);
				Console.Out.WriteLine(line);
				Started.Add(line);
			}
		}
		public T Call<T>(string methodName, params object[] args)
		{
			m_calls.Add(methodName + " " + Describe(args));
			return typeof(T) == typeof(AndroidJavaObject) && methodName.StartsWith("set") ? (T)(object)this : Default<T>(methodName);
		}
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args)
		{
			T result = Default<T>(methodName);
			AndroidJavaObject made = result as AndroidJavaObject;
			if (made != null)
			{
				made.m_calls.Add(methodName + " " + Describe(args));
			}
			return result;
		}

		public override string ToString()
		{
			return m_calls.Count == 0 ? m_className : "(" + string.Join(", ", m_calls) + ")";
		}

		private static string Describe(object[] args)
		{
			return string.Join(" ", args.Select(a => "" + a));
		}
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
