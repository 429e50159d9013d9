// Stand-in for UnityEngine.Object (Unity engine): names, ids, "destroyed equals null", Destroy, Find and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int sNextId;
		/// <summary>
		/// Ids here count up from 1 for every object, whereas Unity gives objects created at
		/// runtime negative ids.
		/// </summary>
		readonly int mId = ++sNextId;
		string mName = "";
		internal bool mDestroyed;

		/// <summary>Components share their GameObject's name; every other object keeps its own.</summary>
		internal virtual string NameImpl { get { return mName; } set { mName = value ?? ""; } }
		public string name { get { return NameImpl; } set { NameImpl = value; } }

		public int GetInstanceID() { return mId; }
		public override int GetHashCode() { return mId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
		public override string ToString() { return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null"; }

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = !IsAlive(a), bn = !IsAlive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return IsAlive(o); }

		// ---- destroying -------------------------------------------------------------------------
		/// <summary>Destroys at the end of the current frame (the object stays usable until then).</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (IsAlive(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) Engine.DestroyNow(obj); }

		/// <summary>Keeps the object's root GameObject through scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			// For a component or a child object, this marks its root GameObject. Unity instead
			// warns that DontDestroyOnLoad works only on root GameObjects and their components.
			if (IsAlive(go)) go.transform.root.gameObject.mDontDestroy = true;
		}

		// ---- finding ----------------------------------------------------------------------------
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindAll(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Object o in Engine.FindAll(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		// ---- instantiating ----------------------------------------------------------------------
		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
	}
}
