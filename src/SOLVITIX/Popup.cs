using UnityEngine;
using System.Collections;

namespace SOLVITIX
{
	/// <summary>
	/// Popup Base: made from "Popup/" + name and pushed on top of the window stack; Hide pops it,
	/// runs the close callback and destroys it.
	/// </summary>
	public class Popup : WND
	{
		const float ANIM_TIME = 0.15f;
		const float ANIM_SCALE = 0.8f;

		protected System.Action		mOnClose;
		bool						mIsHide;

		/// <summary>
		/// When true the popup scales in on Init and out on Hide. The animation runs in real time,
		/// because popups also open while Time.timeScale is 0.
		/// </summary>
		public bool IsEnableAnimating { get; set; }

		/// <summary>
		/// The prefab's name is the popup's class name, e.g. Make&lt;PopupShop&gt;("PopupShop").
		/// </summary>
		public static T Make<T>(string _name) where T : Popup
		{
			T popup = Util.MakeObj<T>(WNDMgr.Instance.transform, "Popup/" + _name);
			WNDMgr.Instance.PushWND(popup);
			return popup;
		}

		protected override void OnFree()
		{
			base.OnFree();

			mOnClose = null;
		}

		/// <summary>
		/// _isAnim turns the open and close animation on; _onClose runs once when the popup closes.
		/// </summary>
		public void Init(bool _isAnim, System.Action _onClose = null)
		{
			IsEnableAnimating = _isAnim;
			mOnClose = _onClose;

			if (IsEnableAnimating)
				StartCoroutine(PlayScale(ANIM_SCALE, 1f, null));

			OnShow();
		}

		/// <summary>
		/// Called by Init when the popup appears.
		/// </summary>
		protected virtual void OnShow()
		{
		}

		/// <summary>
		/// Closes this popup, which must be the top window. Without animation the close is done
		/// before this returns, so a caller may change screens straight after. A second call is
		/// ignored.
		/// </summary>
		public void Hide(bool _isAnim = true)
		{
			if (mIsHide)
				return;
			mIsHide = true;

			if (_isAnim && IsEnableAnimating)
				StartCoroutine(PlayScale(1f, ANIM_SCALE, Close));
			else
				Close();
		}

		void Close()
		{
			WNDMgr.Instance.PopWND();

			if (mOnClose != null)
				mOnClose();

			Destroy(gameObject);
		}

		IEnumerator PlayScale(float _from, float _to, FuncCallback _onFinish)
		{
			for (float time = 0f; time < ANIM_TIME; time += FRAME_DELTA_TIME)
			{
				float scale = Mathf.Lerp(_from, _to, time / ANIM_TIME);
				SCALE = new Vector2(scale, scale);
				yield return null;
			}
			SCALE = new Vector2(_to, _to);

			if (_onFinish != null)
				_onFinish();
		}

		/// <summary>
		/// Back closes the popup, which runs the close callback.
		/// </summary>
		public override void ClickBack()
		{
			SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);
			Hide();
		}
	}
}
