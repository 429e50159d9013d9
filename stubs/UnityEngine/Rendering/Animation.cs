// Stand-in for UnityEngine.Animator and UnityEngine.ParticleSystem (Unity engine).
// Nothing is animated or drawn: they keep their state and let time run over it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the state last played and its parameters. A played state's normalizedTime runs from its
	/// start at speed / stateLength per second of scaled time (clips are stateLength seconds long).
	/// The stand-in cannot read controllers, so two serialized fields stand for what the clip holds:
	/// stateLength (seconds, 0.5 by default) and endEvent: the name of the method the clip's
	/// animation event calls at its end (none when empty), sent to this GameObject once per play.
	/// </summary>
	public class Animator : Behaviour
	{
		[SerializeField] float stateLength = 0.5f;
		[SerializeField] string endEvent;

		Dictionary<string, object> mParams = new Dictionary<string, object>();   // replaced on each write, so a clone never shares it
		string mState;
		float mSpeed = 1f, mBaseTime, mBaseNorm;
		bool mEventPending;

		public float speed {
			get { return mSpeed; }
			set { Rebase(); mSpeed = value; }
		}

		static float Now => Time.time;
		float NormalizedTime => mState == null ? 0f : mBaseNorm + (Now - mBaseTime) * mSpeed / Math.Max(1E-04f, stateLength);
		void Rebase() { mBaseNorm = NormalizedTime; mBaseTime = Now; }

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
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
			if (mEventPending && !sWatched.Contains(this)) sWatched.Add(this);
		}

		void Set(string n, object v) { Dictionary<string, object> d = new Dictionary<string, object>(mParams); if (v == null) d.Remove(n); else d[n] = v; mParams = d; }
		public void SetInteger(string name, int value) { Set(name, value); }

		static readonly List<Animator> sWatched = new List<Animator>();

		/// <summary>Run by the frame loop after Update: sends the end events of the states that have ended.</summary>
		internal static void TickEvents()
		{
			foreach (Animator a in sWatched.ToArray())
				if (!a.TickEvent()) sWatched.Remove(a);
		}

		/// <summary>While an end event is pending: sends it once the state has ended; false when none is left.</summary>
		bool TickEvent()
		{
			if (!mEventPending || this == null) return false;
			if (!isActiveAndEnabled) return true;
			if (NormalizedTime < 1f) return true;
			mEventPending = false;
			gameObject.SendMessage(endEvent, SendMessageOptions.DontRequireReceiver);
			return false;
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

		bool mPlaying;
		float mBaseTime, mBaseElapsed;

		float Elapsed => !mPlaying ? 0f : mBaseElapsed + (Time.time - mBaseTime) * simulationSpeed;
		void Rebase() { mBaseElapsed = Elapsed; mBaseTime = Time.time; }
		bool Running => mPlaying && (looping || Elapsed < lengthInSec);

		public bool isPlaying => Running;

		public MainModule main => new MainModule(this);

		ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren)) {
				if (p.isPlaying) continue;
				p.mPlaying = true; p.mBaseTime = Time.time; p.mBaseElapsed = 0f;
			}
		}
		public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
		/// <summary>No particles live on, so stopping ends the system either way.</summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem p in Family(withChildren)) p.mPlaying = false;
		}
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) { }

		public struct MainModule
		{
			readonly ParticleSystem mSys;
			internal MainModule(ParticleSystem s) { mSys = s; }
			public float simulationSpeed { get { return mSys.simulationSpeed; } set { mSys.Rebase(); mSys.simulationSpeed = value; } }
		}
	}
}
