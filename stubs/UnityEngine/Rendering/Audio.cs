// Stand-in for UnityEngine.AudioSource and UnityEngine.AudioListener (Unity engine).
// No sound is made: a source "plays" its clip for clip.length seconds of real time (forever when looping).
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip mClip;
		bool mPlaying, mPaused;
		float mBaseReal, mBasePos;

		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;

		static float Now => Time.realtimeSinceStartup;
		float Length => mClip != null ? mClip.length : 0f;
		float Position => !mPlaying ? 0f : mPaused ? mBasePos : mBasePos + (Now - mBaseReal) * Math.Abs(pitch);

		/// <summary>Assigning another clip stops the source.</summary>
		public AudioClip clip {
			get { return mClip; }
			set { if (!ReferenceEquals(value, mClip)) { mPlaying = false; mPaused = false; } mClip = value; }
		}

		bool ClipRunning => mPlaying && mClip != null && (loop || Position < Length);
		public bool isPlaying => isActiveAndEnabled && ClipRunning && !mPaused;

		public void Play()
		{
			if (mClip == null || !isActiveAndEnabled) return;
			mPlaying = true; mPaused = false; mBasePos = 0f; mBaseReal = Now;
		}
		public void Stop() { mPlaying = false; mPaused = false; }
		public void Pause() { if (ClipRunning && !mPaused) { mBasePos = Position; mPaused = true; } }
		public void UnPause() { if (mPaused) { mPaused = false; mBaseReal = Now; } }
	}

	public sealed class AudioListener : Behaviour { }
}
