// Stand-in for the Unity engine's player loop (Unity engine internals): the object registry, activation and the
// script messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), Destroy, Invoke and scene loads.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static partial class Engine
	{
		internal static int sTemplateDepth;
		static int sSuspend;
		static readonly List<GameObject> sSuspended = new List<GameObject>();

		static readonly List<GameObject> sRoots = new List<GameObject>();
		static readonly List<Component> sComponents = new List<Component>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static bool sNeedCompact;

		// ---- registry ---------------------------------------------------------------------------
		internal static void RegisterGameObject(GameObject go)
		{
			if (!go.mTemplate) sRoots.Add(go);
			Note(go);
		}
		internal static void AttachComponent(GameObject go, Component c)
		{
			c.mGameObject = go;
			if (c is Transform t) { go.mTransform = t; if (go.mComponents.Count > 0 && go.mComponents[0] is Transform) go.mComponents[0] = t; else go.mComponents.Insert(0, t); }
			else go.mComponents.Add(c);
			if (go.mTemplate) return;
			sComponents.Add(c);
			if (c is MonoBehaviour mb) sBehaviours.Add(mb);
		}
		internal static void AddRoot(GameObject go) { if (!go.mTemplate && !sRoots.Contains(go)) sRoots.Add(go); }
		internal static void RemoveRoot(GameObject go) { sRoots.Remove(go); }
		internal static void SetRootIndex(GameObject go, int index)
		{
			if (!sRoots.Remove(go)) return;
			sRoots.Insert(index < 0 ? 0 : index > sRoots.Count ? sRoots.Count : index, go);
		}
		internal static GameObject[] Roots { get { return sRoots.FindAll(g => !g.mDestroyed).ToArray(); } }

		internal static IEnumerable<Object> FindAll(Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				foreach (GameObject r in Roots)
					foreach (GameObject g in GameObject.Walk(r, false)) yield return g;
				if (type == typeof(GameObject)) yield break;
			}
			for (int i = 0; i < sComponents.Count; i++)
			{
				Component c = sComponents[i];
				if (!c.mDestroyed && type.IsInstanceOfType(c) && c.mGameObject.activeInHierarchy) yield return c;
			}
		}

		/// <summary>The active object at a "Root/Child" path; else the first active object (depth first, scene order)
		/// named like the last part whose parents match the parts before it.</summary>
		internal static GameObject FindByPath(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject r in Roots)
			{
				if (r.name != parts[0] || !r.activeInHierarchy) continue;
				GameObject hit = Descend(r.mTransform, parts, 1);
				if (hit != null) return hit;
			}
			foreach (GameObject r in Roots)
				foreach (GameObject g in GameObject.Walk(r, false))
				{
					if (g.name != parts[parts.Length - 1]) continue;
					Transform t = g.mTransform;
					int i = parts.Length - 2;
					for (; i >= 0 && t.mParent != null && t.mParent.gameObject.name == parts[i]; i--) t = t.mParent;
					if (i < 0) return g;
				}
			return null;
		}
		static GameObject Descend(Transform t, string[] parts, int i)
		{
			if (i == parts.Length) return t.gameObject;
			foreach (Transform c in t.mChildren)
			{
				if (c.gameObject.name != parts[i] || !c.gameObject.activeInHierarchy) continue;
				GameObject hit = Descend(c, parts, i + 1);
				if (hit != null) return hit;
			}
			return null;
		}

		// ---- activation -------------------------------------------------------------------------
		/// <summary>Holds Awake/OnEnable back (while a scene or a clone is built) until Resume.</summary>
		internal static void Suspend() { sSuspend++; }
		internal static void Resume()
		{
			if (--sSuspend > 0) return;
			while (sSuspended.Count > 0)
			{
				GameObject[] list = sSuspended.ToArray();
				sSuspended.Clear();
				foreach (GameObject g in list) if (!g.mDestroyed) SyncTree(g);
			}
		}
		static void Note(GameObject go) { if (sSuspend > 0 && !go.mTemplate) sSuspended.Add(go); }

		internal static void Sync(GameObject go) { if (sSuspend > 0) Note(go); else SyncTree(go); }
		internal static void SyncComponentLater(Component c) { if (sSuspend > 0) Note(c.mGameObject); else SyncComponent(c); }

		static void SyncTree(GameObject go)
		{
			if (go.mTemplate) return;
			var all = new List<GameObject>(GameObject.Walk(go, true));
			foreach (GameObject g in all)
			{
				if (g.mDestroyed) continue;
				foreach (Component c in g.mComponents.ToArray()) SyncComponent(c);
			}
		}

		/// <summary>Brings one component in line with its object's state: Awake on first activity, then OnEnable/OnDisable.</summary>
		internal static void SyncComponent(Component c)
		{
			GameObject go = c.mGameObject;
			if (c.mDestroyed || go == null || go.mDestroyed || go.mTemplate) return;
			if (!c.mAwakened && go.activeInHierarchy)
			{
				c.mAwakened = true;
				if (c is MonoBehaviour awake) CallMessage(awake, "Awake", null, false);
			}
			if (!(c is Behaviour b)) return;
			bool active = go.activeInHierarchy && !c.mDestroyed;
			bool on = active && b.mEnabled && c.mAwakened;
			MonoBehaviour mb = b as MonoBehaviour;
			if (on && !b.mOnState) { b.mOnState = true; if (mb != null) CallMessage(mb, "OnEnable", null, false); }
			else if (!on && b.mOnState) { b.mOnState = false; if (mb != null) CallMessage(mb, "OnDisable", null, false); }
			if (mb != null && !go.activeInHierarchy) StopCoroutines(mb, null);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (go.mDestroyed) return null;
			if (type == typeof(Transform)) return go.mTransform;
			if (type == typeof(RectTransform)) return EnsureRectTransform(go);
			// Only the first required type is added here, while Unity's RequireComponent can name
			// up to three types and adds each one that is missing.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null && !rc.m_Type0.IsAbstract) AddComponent(go, rc.m_Type0);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			AttachComponent(go, c);
			SyncComponentLater(c);
			return c;
		}

		/// <summary>Replaces the object's Transform by a RectTransform (keeping local values, parent and children), as UI components do.</summary>
		internal static RectTransform EnsureRectTransform(GameObject go)
		{
			if (go.mTransform is RectTransform r) return r;
			Transform old = go.mTransform;
			var rt = new RectTransform();
			rt.mLocalPosition = old.mLocalPosition; rt.mLocalRotation = old.mLocalRotation; rt.mLocalScale = old.mLocalScale;
			rt.mParent = old.mParent;
			if (old.mParent != null) old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = rt;
			rt.mChildren.AddRange(old.mChildren);
			foreach (Transform c in rt.mChildren) c.mParent = rt;
			old.mDestroyed = true;
			sNeedCompact = true;
			AttachComponent(go, rt);
			return rt;
		}

		// ---- messages ---------------------------------------------------------------------------
		static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>A method by name on the type or its bases (most derived first, any visibility); args = -1 for 0 or 1 parameter.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (sMethods.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && !m.IsGenericMethodDefinition && (args < 0 ? n <= 1 : n == args)) { found = m; break; }
				}
			sMethods[key] = found;
			return found;
		}

		/// <summary>Calls a method, logging (not throwing) what it throws; returns its result.</summary>
		internal static object Invoke(object target, MethodInfo m, object arg)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>Sends a script message by name; Start/others returning IEnumerator are run as coroutines. True if found.</summary>
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg, bool anyArgs)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, anyArgs ? -1 : (arg != null ? 1 : 0));
			if (m == null) return false;
			object r = Invoke(mb, m, arg);
			if (r is System.Collections.IEnumerator e && !mb.mDestroyed) StartCoroutine(mb, e);
			return true;
		}

		static Action Resolve(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return null;
			if (m.ReturnType == typeof(void)) return (Action)m.CreateDelegate(typeof(Action), mb);
			return () => CallMessage(mb, name, null, false);
		}

		internal static void Broadcast(string name, object arg)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (!mb.mDestroyed && mb.mAwakened && mb.mGameObject.activeInHierarchy) CallMessage(mb, name, arg, false);
		}

		static bool Ready(MonoBehaviour mb) { return !mb.mDestroyed && mb.mEnabled && mb.mAwakened && mb.mGameObject.activeInHierarchy; }

		static void RunStarts()
		{
			int n = sBehaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = sBehaviours[i];
				if (mb.mStarted || !Ready(mb)) continue;
				mb.mStarted = true;
				CallMessage(mb, "Start", null, false);
			}
		}

		static void RunUpdates(bool late)
		{
			int n = sBehaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = sBehaviours[i];
				if (!mb.mStarted || !Ready(mb)) continue;
				if (!mb.mUpdateResolved)
				{
					mb.mUpdateResolved = true;
					mb.mUpdateFn = Resolve(mb, "Update");
					mb.mLateUpdateFn = Resolve(mb, "LateUpdate");
				}
				Action f = late ? mb.mLateUpdateFn : mb.mUpdateFn;
				if (f == null) continue;
				try { f(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		// ---- destroying -------------------------------------------------------------------------
		sealed class PendingDestroy { public Object obj; public double time; }
		static readonly List<PendingDestroy> sDestroyQueue = new List<PendingDestroy>();

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (obj is GameObject go) { if (t <= 0f && go.mDestroyPending) return; if (t <= 0f) go.mDestroyPending = true; }
			sDestroyQueue.Add(new PendingDestroy { obj = obj, time = t > 0f ? sTime + t : double.MinValue });
		}

		static void RunDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<PendingDestroy> due = sDestroyQueue.FindAll(p => p.time <= sTime + 1e-6);
				if (due.Count == 0) return;
				sDestroyQueue.RemoveAll(p => p.time <= sTime + 1e-6);
				foreach (PendingDestroy p in due) DestroyNow(p.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c) DestroyComponent(c);
			else { obj.mDestroyed = true; Resources.Forget(obj); }
		}

		static void DestroyGameObject(GameObject go)
		{
			var all = new List<GameObject>(GameObject.Walk(go, true));
			foreach (GameObject g in all) g.mDestroyPending = true;
			foreach (GameObject g in all)
				foreach (Component c in g.mComponents.ToArray()) Disable(c);
			foreach (GameObject g in all)
				foreach (Component c in g.mComponents.ToArray()) Release(c);
			Transform t = go.mTransform;
			if (t.mParent != null) t.mParent.mChildren.Remove(t);
			else sRoots.Remove(go);
			foreach (GameObject g in all) { g.mDestroyed = true; foreach (Component c in g.mComponents) c.mDestroyed = true; }
			sNeedCompact = true;
		}

		static void DestroyComponent(Component c)
		{
			Disable(c);
			Release(c);
			c.mDestroyed = true;
			c.mGameObject.mComponents.Remove(c);
			sNeedCompact = true;
		}

		static void Disable(Component c)
		{
			if (c.mDestroyed || !(c is Behaviour b) || !b.mOnState) return;
			b.mOnState = false;
			if (b is MonoBehaviour mb) CallMessage(mb, "OnDisable", null, false);
		}

		/// <summary>OnDestroy (for components that were awake), then their coroutines and Invokes end.</summary>
		static void Release(Component c)
		{
			if (c.mDestroyed || !(c is MonoBehaviour mb)) return;
			if (mb.mAwakened && !mb.mGameObject.mTemplate) CallMessage(mb, "OnDestroy", null, false);
			StopCoroutines(mb, null);
			CancelInvokes(mb, null);
		}

		// ---- Invoke -----------------------------------------------------------------------------
		sealed class InvokeEntry { public MonoBehaviour mb; public string name; public double time, repeat; public bool dead; }
		static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
		{
			sInvokes.Add(new InvokeEntry { mb = mb, name = name, time = sTime + Math.Max(0f, time), repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour mb, string name)
		{
			foreach (InvokeEntry e in sInvokes) if (ReferenceEquals(e.mb, mb) && (name == null || e.name == name)) e.dead = true;
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in sInvokes.ToArray())
			{
				if (e.dead || e.time > sTime + 1e-6) continue;
				if (e.mb.mDestroyed) { e.dead = true; continue; }
				if (e.repeat > 0) e.time += e.repeat; else e.dead = true;
				MethodInfo m = FindMethod(e.mb.GetType(), e.name, 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called."); e.dead = true; continue; }
				Invoke(e.mb, m, null);
			}
			sInvokes.RemoveAll(e => e.dead);
		}

		// ---- scenes -----------------------------------------------------------------------------
		static readonly Dictionary<int, Action> sScenes = new Dictionary<int, Action>();
		static int sPendingScene = -1;

		/// <summary>
		/// A scene here is a registered build action keyed by build index and run by LoadSceneNow,
		/// rather than scene data loaded from the build as in Unity.
		/// </summary>
		internal static void RegisterScene(int index, Action build) { sScenes[index] = build; }
		internal static void RequestScene(int index) { sPendingScene = index; }

		/// <summary>Destroys every root not kept by DontDestroyOnLoad, then builds the scene (Awake/OnEnable once it is built).</summary>
		internal static void LoadSceneNow(int index)
		{
			sPendingScene = -1;
			if (!sScenes.TryGetValue(index, out Action build))
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (GameObject r in Roots) if (!r.mDontDestroy) DestroyNow(r);
			RunDestroys();
			Suspend();
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Resume(); }
		}

		// ---- the frame --------------------------------------------------------------------------
		internal const double FrameTime = 0.02;
		/// <summary>
		/// Both clocks move by a fixed FrameTime per Frame call, with scaled time multiplied by
		/// sTimeScale, not by measured frame durations as in Unity; for example, ten frames at a
		/// timeScale of 0.5 add 0.2 to sRealTime and 0.1 to sTime.
		/// </summary>
		internal static double sTime, sRealTime;
		internal static int sFrame;
		internal static float sTimeScale = 1f;

		/// <summary>
		/// A frame here runs Start, Update, Invokes, coroutines, LateUpdate, end-of-frame
		/// coroutines, then destroys and any requested scene load; unlike Unity's player loop it
		/// has no FixedUpdate, physics or rendering step.
		/// </summary>
		internal static void Frame()
		{
			try { Input.OnFrameStart(); }
			catch (Exception e) { Debug.LogException(e); }
			RunStarts();
			RunUpdates(false);
			Animator.TickEvents();
			RunInvokes();
			RunCoroutines(false);
			RunUpdates(true);
			RunCoroutines(true);
			RunDestroys();
			if (sPendingScene >= 0) LoadSceneNow(sPendingScene);
			Compact();
			sFrame++;
			sRealTime += FrameTime;
			sTime += FrameTime * sTimeScale;
		}

		static void Compact()
		{
			sCoroutines.RemoveAll(c => c.mDone);
			if (!sNeedCompact) return;
			sNeedCompact = false;
			sComponents.RemoveAll(c => c.mDestroyed);
			sBehaviours.RemoveAll(c => c.mDestroyed);
		}

		/// <summary>Forgets every object (no messages), every coroutine, Invoke and pending load; time starts again.</summary>
		internal static void Reset()
		{
			foreach (Component c in sComponents) { c.mDestroyed = true; if (c.mGameObject != null) c.mGameObject.mDestroyed = true; }
			foreach (GameObject r in sRoots) foreach (GameObject g in GameObject.Walk(r, true)) g.mDestroyed = true;
			sRoots.Clear(); sComponents.Clear(); sBehaviours.Clear(); sSuspended.Clear(); sSuspend = 0;
			sDestroyQueue.Clear(); sInvokes.Clear(); sCoroutines.Clear();
			sPendingScene = -1;
			sTime = sRealTime = 0; sFrame = 0; sTimeScale = 1f;
		}
	}
}
