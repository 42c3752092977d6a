// Stand-in for the Unity engine's Android bridge (AndroidJavaClass, AndroidJavaObject). There is no
// device here: each call on a Java class or object is printed, and objects handed back stand for the
// Java objects the calls would return.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string javaName;

		public AndroidJavaObject(string className) { javaName = className; }

		public void Call(string methodName, params object[] args) { Print(methodName, args); }

		public T GetStatic<T>(string fieldName)
		{
			Print(fieldName, new object[0]);
			return Returned<T>(javaName + "." + fieldName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Print(methodName, args);
			return Returned<T>(javaName);
		}

		public void Dispose() { Console.WriteLine("Android: " + javaName + " released"); }

		public override string ToString() { return javaName; }

		static T Returned<T>(string name)
		{
			return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(name) : default(T);
		}

		void Print(string member, object[] args)
		{
			Console.WriteLine("Android: " + javaName + "." + member + "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : Convert.ToString(a))) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
