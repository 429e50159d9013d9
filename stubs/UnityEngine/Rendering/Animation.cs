// Stand-in for UnityEngine.Animator and UnityEngine.ParticleSystem (Unity engine).
// Nothing is animated or drawn: they keep their state and let time run over it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string mName;
		internal float mNormalizedTime, mLength, mSpeed;
		public bool IsName(string name) => mName != null && (name == mName || name.EndsWith("." + mName, StringComparison.Ordinal));
		public float normalizedTime => mNormalizedTime;
		public float length => mLength;
		public float speed => mSpeed;
		public int shortNameHash => Animator.StringToHash(mName ?? "");
		public bool loop => false;
	}

	/// <summary>
	/// Keeps the state last played and its parameters. A played state's normalizedTime runs from its
	/// start at speed / stateLength per second (scaled time, or real time in UnscaledTime mode) (clips are stateLength seconds long).
	/// The stand-in cannot read controllers, so two serialized fields stand for what the clip holds:
	/// stateLength (seconds, 0.5 by default) and endEvent: the name of the method the clip's
	/// animation event calls at its end (none when empty), sent to this GameObject once per play.
	/// </summary>
	public class Animator : Behaviour
	{
		[SerializeField] float stateLength = 0.5f;
		[SerializeField] string endEvent;
		[SerializeField] AnimatorUpdateMode m_UpdateMode;

		Dictionary<string, object> mParams = new Dictionary<string, object>();   // replaced on each write, so a clone never shares it
		string mState;
		float mSpeed = 1f, mBaseTime, mBaseNorm;
		bool mEventPending;

		public float speed {
			get { return mSpeed; }
			set { Rebase(); mSpeed = value; }
		}
		public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { float n = NormalizedTime; m_UpdateMode = value; mBaseNorm = n; mBaseTime = Now; } }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }

		float Now => m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.realtimeSinceStartup : Time.time;
		float NormalizedTime => mState == null ? 0f : mBaseNorm + (Now - mBaseTime) * mSpeed / Math.Max(1E-04f, stateLength);
		void Rebase() { mBaseNorm = NormalizedTime; mBaseTime = Now; }

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		/// <summary>Negative infinity keeps a state that is already playing; any other time restarts it there.</summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (float.IsNegativeInfinity(normalizedTime)) {
				if (stateName == mState) return;
				normalizedTime = 0f;
			}
			mState = stateName;
			mBaseTime = Now;
			mBaseNorm = normalizedTime;
			mEventPending = !string.IsNullOrEmpty(endEvent) && normalizedTime < 1f;
			if (mEventPending) AnimatorClock.Watch(this);
		}
		public void CrossFade(string stateName, float duration) => Play(stateName, -1, 0f);
		public void Rebind() { mState = null; mParams = new Dictionary<string, object>(); mEventPending = false; }
		public void Update(float deltaTime) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
			=> new AnimatorStateInfo { mName = mState, mNormalizedTime = NormalizedTime, mLength = stateLength, mSpeed = mSpeed };

		T Get<T>(string n) { object v; return mParams.TryGetValue(n, out v) && v is T t ? t : default(T); }
		void Set(string n, object v) { Dictionary<string, object> d = new Dictionary<string, object>(mParams); if (v == null) d.Remove(n); else d[n] = v; mParams = d; }
		public void SetInteger(string name, int value) { Set(name, value); }
		public int GetInteger(string name) => Get<int>(name);
		public void SetFloat(string name, float value) { Set(name, value); }
		public float GetFloat(string name) => Get<float>(name);
		public void SetBool(string name, bool value) { Set(name, value); }
		public bool GetBool(string name) => Get<bool>(name);
		public void SetTrigger(string name) { Set(name, true); }
		public void ResetTrigger(string name) { Set(name, null); }

		public static int StringToHash(string name)
		{
			uint h = 2166136261u;
			foreach (char c in name) h = (h ^ c) * 16777619u;
			return (int)h;
		}

		/// <summary>Called each frame while an end event is pending: sends it once the state has ended.</summary>
		internal bool TickEvent()
		{
			if (!mEventPending || this == null) return false;
			if (!isActiveAndEnabled) return true;
			if (NormalizedTime < 1f) return true;
			mEventPending = false;
			gameObject.SendMessage(endEvent, SendMessageOptions.DontRequireReceiver);
			return false;
		}
	}

	public class RuntimeAnimatorController : Object { }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	/// <summary>Runs pending animation end events every frame (a hidden object that survives scene loads).</summary>
	sealed class AnimatorClock : MonoBehaviour
	{
		static AnimatorClock sClock;
		static readonly List<Animator> sWatched = new List<Animator>();

		internal static void Watch(Animator a)
		{
			if (!sWatched.Contains(a)) sWatched.Add(a);
			if (sClock == null) {
				GameObject go = new GameObject("~AnimatorClock");
				DontDestroyOnLoad(go);
				sClock = go.AddComponent<AnimatorClock>();
			}
		}

		void Update()
		{
			Animator[] list = sWatched.ToArray();
			foreach (Animator a in list)
				if (!a.TickEvent()) sWatched.Remove(a);
		}
	}

	/// <summary>
	/// Plays for main.duration seconds of scaled time (times simulationSpeed), forever when looping;
	/// no particles are simulated. The serialized fields carry Unity's own names.
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		[SerializeField] float lengthInSec = 1f;
		[SerializeField] bool looping;
		[SerializeField] float simulationSpeed = 1f;
		[SerializeField] bool playOnAwake = true;

		bool mPlaying, mPaused, mEmitting;
		float mBaseTime, mBaseElapsed;

		float Elapsed => !mPlaying ? 0f : mPaused ? mBaseElapsed : mBaseElapsed + (Time.time - mBaseTime) * simulationSpeed;
		void Rebase() { mBaseElapsed = Elapsed; mBaseTime = Time.time; }
		bool Running => mPlaying && (looping || Elapsed < lengthInSec);

		public bool isPlaying => Running && !mPaused;
		public bool isPaused => Running && mPaused;
		public bool isStopped => !Running;
		public bool isEmitting => isPlaying && mEmitting;
		public float time => looping && lengthInSec > 0 ? Elapsed % lengthInSec : Math.Min(Elapsed, lengthInSec);
		public int particleCount => 0;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);

		ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren)) {
				if (p.isPaused) { p.mBaseTime = Time.time; p.mPaused = false; continue; }
				if (p.isPlaying) continue;
				p.mPlaying = true; p.mPaused = false; p.mEmitting = true; p.mBaseTime = Time.time; p.mBaseElapsed = 0f;
			}
		}
		public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
		public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		/// <summary>No particles live on, so stopping ends the system either way.</summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem p in Family(withChildren)) { p.mPlaying = false; p.mPaused = false; p.mEmitting = false; }
		}
		public void Pause() => Pause(true);
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren)) if (p.Running && !p.mPaused) { p.Rebase(); p.mPaused = true; }
		}
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) { }
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) if (p.Running) return true; return false; }
		public void Emit(int count) { }

		public struct MainModule
		{
			readonly ParticleSystem mSys;
			internal MainModule(ParticleSystem s) { mSys = s; }
			public float duration { get { return mSys.lengthInSec; } set { mSys.lengthInSec = value; } }
			public bool loop { get { return mSys.looping; } set { mSys.looping = value; } }
			public bool playOnAwake { get { return mSys.playOnAwake; } set { mSys.playOnAwake = value; } }
			public float simulationSpeed { get { return mSys.simulationSpeed; } set { mSys.Rebase(); mSys.simulationSpeed = value; } }
		}
		public struct EmissionModule
		{
			readonly ParticleSystem mSys;
			internal EmissionModule(ParticleSystem s) { mSys = s; }
			public bool enabled { get { return mSys.mEmitting || !mSys.mPlaying; } set { if (mSys.mPlaying) mSys.mEmitting = value; } }
		}
	}
}
