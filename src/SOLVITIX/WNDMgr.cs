/*
 * Keeps a stack of windows whose bottom entry is the window for the current state. SetState
 * replaces that base window, freeing resources and waiting for garbage collection before loading
 * the new state's window. PushWND and PopWND layer windows over it, pausing and offsetting the
 * ones below. Escape, Space and Return go to the top window. A separate saved-state list falls
 * back to MENU.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

namespace SOLVITIX
{
	/// <summary>
	/// WND 전환 및 스택관리 
	/// </summary>
	public class WNDMgr : Singleton<WNDMgr>
	{
		/// <summary>
		/// Static and starting at TERMS, so the first Start opens the terms window; later SetState
		/// calls overwrite it.
		/// </summary>
		public static eSTATE mState = eSTATE.TERMS;

		public enum eSTATE
		{
			TERMS = 0,
			LOGO = 1,
			MODE_SELECT = 2,
			MENU = 3,
			GAME = 4,
		}

		[SerializeField]
		private GameObject				mGroupEventSystem;
		private Transform				mTransform;
		private WND						mWND;
		private List<WND>				mList = new List<WND>();
		private List<eSTATE> 			mListState = new List<eSTATE>();

		public bool IsEnableEventSystem
		{
			get
			{
				if(mGroupEventSystem != null)
					return mGroupEventSystem.activeSelf;
				else
					return false;
			}

			set
			{
				if(mGroupEventSystem != null)
					mGroupEventSystem.SetActive(value);
			}
		}

		protected override void OnInit()
		{
			mTransform = transform;
		}

		protected override void OnFree()
		{
			mWND = null;
			mTransform = null;
			int i = 0;
			
			if(mList != null)
			{
				for(i = 0; i < mList.Count; ++i)
				{
					DestroyImmediate(mList[i].gameObject);
					mList[i] = null;
				}
				
				mList.Clear();
			}
			
			mList = null;
		}

		void Start()
		{
			int threshold = EventSystem.current.pixelDragThreshold;
			// Scales the drag threshold by screen density relative to 160 dpi but never lowers it.
			// For example, 10 pixels at 320 dpi becomes 20.
			EventSystem.current.pixelDragThreshold = Mathf.Max(threshold, (int)(threshold * Screen.dpi / 160.0f));

			SetState(mState);
		}

		void Update()
		{
			if(Input.GetKeyUp (KeyCode.Escape))
			{
				if (PopupIndicator.IsShowing)
				{
					PopupIndicator.Instance.Hide ();
				}
				else
					ClickBack ();
			}
			else if(Input.GetKeyUp (KeyCode.Space) || Input.GetKeyUp (KeyCode.Return))
			{
				ClickNext ();
			}
		}

		public void PushSaveState(eSTATE _state)
		{
			mListState.Add (_state);
		}

		/// <summary>
		/// An empty list reads as MENU.
		/// </summary>
		public eSTATE GetSaveState()
		{
			if (mListState.Count <= 0)
				return eSTATE.MENU;

			return mListState[mListState.Count-1];
		}

		public eSTATE PopSaveState()
		{
			// The bottom entry is never removed, so popping one entry leaves its last value in
			// place.
			if(mListState.Count>1)
			{
				mListState.RemoveAt(mListState.Count-1);
			}

			return GetSaveState ();
		}
	
		public void ClearSaveState()
		{
			mListState.Clear ();
			mListState.Add (eSTATE.MENU);
		}
	     
		public void SetState(eSTATE _state)
		{
			// Asking for the state already shown does nothing once a window exists.
			if(mWND != null && _state == mState)
				return;

			// States up to MENU reset the saved list to just MENU, while GAME keeps it.
			if(_state <= eSTATE.MENU)
				ClearSaveState ();

			StartCoroutine(ChangeState(_state));
		}

		IEnumerator ChangeState(eSTATE _state)
		{
			if(mWND != null)
			{
				if(mState == _state)
					yield break;

				// The base window is assumed to be the last entry in mList when it is removed.
				DestroyImmediate(mWND.gameObject);
				mList.RemoveAt(mList.Count - 1);
			}

			// Resources are freed and collected before the next window loads, so the old and new
			// windows' assets are not held together.
			ResMgr.FreeAll();
			SndMgr.Free();

			yield return StartCoroutine (WaitGC());

			mState = _state;

			if(mState == eSTATE.TERMS)
			{
				mWND = Util.MakeObj<WND>(mTransform, "WND/TermsUse");
			}
			else if(mState == eSTATE.LOGO)
			{
				mWND = Util.MakeObj<WND>(mTransform, "WND/Logo");
			}
			else if(mState == eSTATE.MODE_SELECT)
			{
				mWND = Util.MakeObj<WND>(mTransform, "WND/ModeSelect");
			}
			else if(mState == eSTATE.MENU)
			{
				mWND = Util.MakeObj<WND>(mTransform, "WND/Menu");
			}
			else if(mState == eSTATE.GAME)
			{
				mWND = Util.MakeObj<WND>(mTransform, "WND/Game");
			}

			// The base window always gets sort order 0.
			mWND.SORT_ORDER = 0;
			mList.Add(mWND);
		}

		IEnumerator WaitGC()
		{
			System.GC.Collect();
			yield return Resources.UnloadUnusedAssets();
		}

		public void PushWND(WND _wnd)
		{
			int i = 0;
			int j = mList.Count;

			for(i = 0; i < j; ++i)
			{
				// Every window below is pushed back 100 on Z and paused. The new window's sort
				// order equals the stack size before it was added.
				mList[i].Z += 100.0f;
				mList[i].Pause();
			}

			_wnd.SORT_ORDER = j;
			mList.Add(_wnd);

			Transform t = _wnd.transform;
			t.SetParent(mTransform);
			t.SetAsLastSibling();
			t.localPosition = Vector3.zero;
		}

		public void PopWND()
		{
			// Removes the top entry without destroying it. It then undoes the Z offset, resumes
			// the new top window and unloads unused assets.
			mList.RemoveAt(mList.Count - 1);
			int i = 0;
			int j = mList.Count;

			for(i = 0; i < j; ++i)
			{
				mList[i].Z -= 100.0f;
			}

			WND wnd = GetFocusWND();
			if(wnd != null)
				wnd.Resume();

			StartCoroutine(WaitGC());
		}

		public WND GetFocusWND()
		{
			if(mList.Count > 0)
				return mList[mList.Count - 1];

			return null;
		}

		public void ClickBack()
		{
			WND wnd = GetFocusWND();
			if(wnd != null)
				wnd.ClickBack();
		}

		void ClickNext()
		{
			WND wnd = GetFocusWND();
			if(wnd != null)
				wnd.ClickNext();
		}


	}
}
