// Stand-in for UnityEngine.AudioSource and UnityEngine.AudioListener (Unity engine).
// No sound is made: a source "plays" its clip for clip.length seconds of real time (forever when looping).
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip mClip;
		bool mPlaying, mPaused;
		float mBaseReal, mBasePos, mOneShotEnd = float.NegativeInfinity;

		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;

		static float Now => Time.realtimeSinceStartup;
		float Length => mClip != null ? mClip.length : 0f;
		float Position => !mPlaying ? 0f : mPaused ? mBasePos : mBasePos + (Now - mBaseReal) * Math.Abs(pitch);

		/// <summary>Assigning another clip stops the source.</summary>
		public AudioClip clip {
			get { return mClip; }
			set { if (!ReferenceEquals(value, mClip)) { mPlaying = false; mPaused = false; } mClip = value; }
		}

		bool ClipRunning => mPlaying && mClip != null && (loop || Position < Length);
		public bool isPlaying => isActiveAndEnabled && ((ClipRunning && !mPaused) || Now < mOneShotEnd);

		public float time {
			get { float p = Position; return ClipRunning ? (loop && Length > 0 ? p % Length : p) : 0f; }
			set { if (mPlaying) { mBasePos = Math.Max(0f, value); mBaseReal = Now; } }
		}

		public void Play()
		{
			if (mClip == null || !isActiveAndEnabled) return;
			mPlaying = true; mPaused = false; mBasePos = 0f; mBaseReal = Now;
		}
		public void Play(ulong delay) => Play();
		public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if (c == null || !isActiveAndEnabled) return;
			mOneShotEnd = Math.Max(mOneShotEnd, Now + c.length / Math.Max(0.01f, Math.Abs(pitch)));
		}
		public void Stop() { mPlaying = false; mPaused = false; mOneShotEnd = float.NegativeInfinity; }
		public void Pause() { if (ClipRunning && !mPaused) { mBasePos = Position; mPaused = true; } }
		public void UnPause() { if (mPaused) { mPaused = false; mBaseReal = Now; } }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
