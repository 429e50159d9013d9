// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): forwarding to the GameObject,
// enabled state, coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;
		/// <summary>Set once the component's object has been active (Awake ran for MonoBehaviours).</summary>
		internal bool mAwakened;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject == null ? null : mGameObject.mTransform; } }
		internal override string NameImpl
		{
			get { return mGameObject == null ? "" : mGameObject.name; }
			set { if (mGameObject != null) mGameObject.name = value; }
		}

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		/// <summary>OnEnable has been sent and OnDisable not yet.</summary>
		internal bool mOnState;

		public bool enabled
		{
			get { return mEnabled; }
			set { if (mEnabled != value) { mEnabled = value; Engine.SyncComponentLater(this); } }
		}
		public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mStarted;
		internal bool mUpdateResolved;
		internal Action mUpdateFn, mLateUpdateFn;

		// ---- coroutines -------------------------------------------------------------------------
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		/// <summary>
		/// Only a Coroutine handle is taken here; Unity also offers overloads that take an
		/// IEnumerator or a method name.
		/// </summary>
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

		// ---- Invoke -----------------------------------------------------------------------------
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		/// <summary>
		/// A repeatRate of zero or less makes the method run only once here, because RunInvokes
		/// then marks the entry dead, whereas Unity rejects such a rate with an exception.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
	}
}
