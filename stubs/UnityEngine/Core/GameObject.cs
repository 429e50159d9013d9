// Stand-in for UnityEngine.GameObject (Unity engine): active state, layer/tag, components and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mActiveSelf = true;
		/// <summary>A prefab template (kept by Resources): outside the scene, it never gets messages.</summary>
		internal bool mTemplate;
		internal bool mDontDestroy;
		internal bool mDestroyPending;
		string mTag = "Untagged";

		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			mTemplate = Engine.sTemplateDepth > 0;
			Engine.RegisterGameObject(this);
			Engine.AttachComponent(this, new Transform());
			if (components != null) foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return mTransform; } }
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }

		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy { get { return !mTemplate && !mDestroyed && ActiveChain; } }
		/// <summary>Active self and all parents active (for templates as well).</summary>
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.mParent)
					if (!t.gameObject.mActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value || mDestroyed) return;
			mActiveSelf = value;
			Engine.Sync(this);
		}

		// ---- components -------------------------------------------------------------------------
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents) if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { var l = new List<T>(); Collect(this, l); return l.ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject go in Walk(this, includeInactive))
				foreach (Component c in go.mComponents) if (!c.mDestroyed && c is T t) return t;
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (GameObject go in Walk(this, includeInactive)) Collect(go, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list)
		{
			foreach (Component c in go.mComponents) if (!c.mDestroyed && c is T t) list.Add(t);
		}

		/// <summary>This object and its descendants, depth first; inactive ones (and their subtrees) left out unless asked.</summary>
		internal static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !root.ActiveChain) yield break;
			var stack = new Stack<Transform>();
			stack.Push(root.mTransform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				yield return t.gameObject;
				for (int i = t.mChildren.Count - 1; i >= 0; i--)
				{
					Transform c = t.mChildren[i];
					if (includeInactive || c.gameObject.mActiveSelf) stack.Push(c);
				}
			}
		}

		// ---- messages ---------------------------------------------------------------------------
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		/// <summary>Calls the method (private or public) on every enabled MonoBehaviour of this active object; exceptions are logged.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in mComponents.ToArray())
					if (c is MonoBehaviour mb && !mb.mDestroyed && mb.enabled)
						received |= Engine.CallMessage(mb, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----------------------------------------------------------------------------
		/// <summary>The active object at a "Root/Child" path, else the first active object with that name (or path ending).</summary>
		public static GameObject Find(string name) { return Engine.FindByPath(name); }
	}
}
