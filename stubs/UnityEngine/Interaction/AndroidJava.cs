// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity's Java bridge, Android only).
// This player is the editor, where no Java VM exists: the game reaches these only on its Android device paths,
// and any use throws, as the bridge cannot work here.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal const string Unavailable = "Android Java bridge is not available in the editor";

		protected AndroidJavaObject() { }

		public void CallStatic(string methodName, params object[] args) { throw new InvalidOperationException(Unavailable); }
		public T GetStatic<T>(string fieldName) { throw new InvalidOperationException(Unavailable); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw new InvalidOperationException(Unavailable + " (" + className + ")"); }
	}
}
