// Stand-in for Unity's coroutines and yield instructions (Unity engine): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitUntil, CustomYieldInstruction and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Async, Coroutine }
		internal MonoBehaviour mOwner;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal bool mDone;
		internal Wait mWait;
		internal int mWaitFrame;
		internal double mWaitUntil;
		internal object mWaitOn;
		internal Coroutine() { }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>Waits in scaled time (Time.time).</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	/// <summary>Polled once per frame by the coroutine that yields it, as a nested IEnumerator (so a false keepWaiting goes on at once).</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double mUntil = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				// Real time here is Engine.sRealTime, which rises by a fixed 0.02 per simulated
				// Frame whatever the wall clock does, unlike Unity, which measures real elapsed
				// time; so a 0.1 s wait ends after five Frame steps.
				if (mUntil < 0) mUntil = Engine.sRealTime + waitTime;
				if (Engine.sRealTime + 1e-6 < mUntil) return true;
				mUntil = -1;
				return false;
			}
		}
		public override void Reset() { mUntil = -1; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> mPredicate;
		public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
		public override bool keepWaiting { get { return !mPredicate(); } }
	}

	/// <summary>A coroutine yielding it waits until isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal AsyncOperation() { }
		/// <summary>
		/// This is always true in this stub, so a coroutine that yields one goes on at the next
		/// frame, while in Unity isDone stays false until the operation has finished.
		/// </summary>
		public virtual bool isDone { get { return true; } }
	}

	internal static partial class Engine
	{
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static int sEndOfFramePass;

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (mb.mDestroyed || !mb.mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { mOwner = mb };
			c.mStack.Push(routine);
			sCoroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in sCoroutines)
				if (!c.mDone && ReferenceEquals(c.mOwner, mb) && (which == null || which(c))) c.mDone = true;
		}

		/// <summary>Runs the coroutine to its next yield; a nested IEnumerator runs in place, a finished one resumes its parent.</summary>
		static void Step(Coroutine c)
		{
			while (!c.mDone)
			{
				IEnumerator top = c.mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					if (c.mStack.Count == 1) { Finish(c); return; }
				}
				if (c.mDone) return;
				if (!more)
				{
					c.mStack.Pop();
					if (c.mStack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.mStack.Push(nested); continue; }
				if (y is Coroutine other && other.mDone) continue;
				c.mWaitFrame = sFrame;
				c.mWaitOn = y;
				if (y is WaitForSeconds w) { c.mWait = Coroutine.Wait.Seconds; c.mWaitUntil = sTime + w.mSeconds; }
				else if (y is WaitForEndOfFrame) { c.mWait = Coroutine.Wait.EndOfFrame; c.mWaitUntil = sEndOfFramePass; }
				else if (y is AsyncOperation) c.mWait = Coroutine.Wait.Async;
				else if (y is Coroutine) c.mWait = Coroutine.Wait.Coroutine;
				else c.mWait = Coroutine.Wait.Frame;
				return;
			}
		}

		/// <summary>Ends a coroutine; those waiting on it go on at once.</summary>
		static void Finish(Coroutine c)
		{
			c.mDone = true;
			foreach (Coroutine w in sCoroutines.ToArray())
				if (!w.mDone && w.mWait == Coroutine.Wait.Coroutine && ReferenceEquals(w.mWaitOn, c) && Alive(w)) { w.mWaitOn = null; Step(w); }
		}

		static bool Alive(Coroutine c)
		{
			if (!c.mOwner.mDestroyed && c.mOwner.mGameObject.activeInHierarchy) return true;
			c.mDone = true;
			return false;
		}

		static bool IsDue(Coroutine c)
		{
			switch (c.mWait)
			{
				case Coroutine.Wait.Frame: return sFrame > c.mWaitFrame;
				case Coroutine.Wait.Seconds: return sFrame > c.mWaitFrame && sTime + 1e-6 >= c.mWaitUntil;
				case Coroutine.Wait.Async: return sFrame > c.mWaitFrame && ((AsyncOperation)c.mWaitOn).isDone;
				case Coroutine.Wait.Coroutine: return c.mWaitOn == null || ((Coroutine)c.mWaitOn).mDone;
				default: return false;
			}
		}

		/// <summary>Resumes the coroutines that are due: after Update, or (endOfFrame) those waiting for the end of the frame.</summary>
		static void RunCoroutines(bool endOfFrame)
		{
			// This end-of-frame pass runs right after LateUpdate (see Frame), since nothing is
			// rendered here, whereas Unity resumes these coroutines only after the frame has been
			// rendered.
			if (endOfFrame) sEndOfFramePass++;
			var list = sCoroutines.FindAll(c => !c.mDone && (c.mWait == Coroutine.Wait.EndOfFrame) == endOfFrame);
			foreach (Coroutine c in list)
			{
				if (c.mDone || !Alive(c)) continue;
				if (endOfFrame ? c.mWait == Coroutine.Wait.EndOfFrame && c.mWaitUntil < sEndOfFramePass : IsDue(c)) Step(c);
			}
		}
	}
}
