using UnityEngine;
using System.Collections;

namespace SOLVITIX
{
	/// <summary>
	/// Callback with no arguments, used by the animations and the delayed calls below.
	/// </summary>
	public delegate void FuncCallback();

	/// <summary>
	/// Base of the game's components. Awake caches the transform and then calls OnInit, and
	/// OnDestroy calls OnFree, so subclasses set up in OnInit and clean up in OnFree. Start,
	/// Update and OnEnable are left to the subclasses.
	/// </summary>
	public class OBJ : MonoBehaviour
	{
		/// <summary>
		/// One shared instance, since waiting for the end of the frame carries no state.
		/// </summary>
		public static readonly UnityEngine.WaitForEndOfFrame	EndOfFrame	= new UnityEngine.WaitForEndOfFrame();

		/// <summary>
		/// Frame time that ignores Time.timeScale, so fades and popups still move while the game
		/// is paused at time scale 0.
		/// </summary>
		public static float FRAME_DELTA_TIME
		{
			get { return Time.unscaledDeltaTime; }
		}

		/// <summary>
		/// Frame time scaled by Time.timeScale; it is 0 while the game is paused.
		/// </summary>
		public static float FRAME_DELTA_TIME_FOR_SCALE
		{
			get { return Time.deltaTime; }
		}

		protected Transform		mTransform;

		#region PROPERTY
		/// <summary>
		/// The cached transform. Set in Awake before OnInit, so overrides that skip base.OnInit
		/// can still use it.
		/// </summary>
		public Transform SELF
		{
			get
			{
				if (mTransform == null)
					mTransform = transform;
				return mTransform;
			}
		}

		/// <summary>
		/// The GameObject's own active flag; coroutines can only start while it is true.
		/// </summary>
		public bool IsActive
		{
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		public Vector3 POS
		{
			get { return SELF.localPosition; }
			set { SELF.localPosition = value; }
		}

		public float X
		{
			get { return SELF.localPosition.x; }
			set
			{
				Vector3 pos = SELF.localPosition;
				pos.x = value;
				SELF.localPosition = pos;
			}
		}

		/// <summary>
		/// Local depth: marbles on the track sit at 0 and hidden ones further back; WNDMgr pushes
		/// lower windows back by 100 each.
		/// </summary>
		public float Z
		{
			get { return SELF.localPosition.z; }
			set
			{
				Vector3 pos = SELF.localPosition;
				pos.z = value;
				SELF.localPosition = pos;
			}
		}

		/// <summary>
		/// Local x and y scale; z is kept as it is.
		/// </summary>
		public Vector2 SCALE
		{
			get { return SELF.localScale; }
			set { SELF.localScale = new Vector3(value.x, value.y, SELF.localScale.z); }
		}

		public int LAYER
		{
			get { return gameObject.layer; }
			set { gameObject.layer = value; }
		}
		#endregion

		void Awake()
		{
			mTransform = transform;
			OnInit();
		}

		void OnDestroy()
		{
			OnFree();
		}

		protected virtual void OnInit()
		{
		}

		protected virtual void OnFree()
		{
		}

		/// <summary>
		/// Stops this component's Update. Coroutines already running go on.
		/// </summary>
		public virtual void Pause()
		{
			enabled = false;
		}

		public virtual void Resume()
		{
			enabled = true;
		}

		/// <summary>
		/// Waits in scaled time, so a pause (time scale 0) holds it.
		/// </summary>
		protected IEnumerator WaitForSeconds(float _sec)
		{
			yield return new UnityEngine.WaitForSeconds(_sec);
		}

		protected IEnumerator WaitForEndOfFrame()
		{
			yield return EndOfFrame;
		}

		protected IEnumerator WaitForDelay(float _sec, FuncCallback _callback)
		{
			yield return new UnityEngine.WaitForSeconds(_sec);

			if (_callback != null)
				_callback();
		}

		/// <summary>
		/// Waits in real time, so it also ends while the game is paused.
		/// </summary>
		protected IEnumerator WaitForDelayRealtime(float _sec, FuncCallback _callback)
		{
			yield return new WaitForSecondsRealtime(_sec);

			if (_callback != null)
				_callback();
		}
	}
}
