/*
 * Scrolls a content transform along y when mVertical is set, otherwise along x, inside a fixed
 * clip size, driven by Unity mouse events on this object. MouseDown stops any running motion and
 * records the world-space press point. MouseDrag moves the content by each pointer delta through
 * Move, which clamps to an overscroll margin and reports reaching either end. MouseUp then reports
 * a click, starts a decaying fling, or starts the spring-back. Fling and spring-back are
 * coroutines that relaunch themselves once per frame, so StopScroll's StopAllCoroutines ends
 * either one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SOLVITIX {
	/// <summary>
	/// 화면스크롤 컨텐츠
	/// </summary>
	public class ScrollPanel : OBJ {
		/// <summary>
		/// Turns Input.mousePosition into world coordinates, so drag deltas and click distances are
		/// measured in this camera's world units.
		/// </summary>
		[SerializeField] Camera mCam;
		/// <summary>
		/// OnInit copies this into mClipW and mClipH, so a later change has no effect until the
		/// next OnInit.
		/// </summary>
		[SerializeField] protected UnityEngine.Vector2 mPanelSize = UnityEngine.Vector2.one;
		[SerializeField] protected BoxCollider2D mBoxCollider;
		[SerializeField] protected bool mVertical;
		[SerializeField] protected bool mHorizontal = true;
		[SerializeField] protected Transform mContent;
		/// <summary>
		/// Overscroll margin: Move lets the content go this far past either end, and CheckBound
		/// pulls it back by 5% of this value per frame.
		/// </summary>
		[SerializeField] protected float mBoundLen;
		/// <summary>
		/// Full content extent. Along y the content's local y runs from 0 to mContentSize.y -
		/// mClipH, and along x it runs from 0 down to -(mContentSize.x - mClipW).
		/// </summary>
		public Vector2 mContentSize = Vector2.one;
		/// <summary>
		/// Pointer position at the previous drag step and the base for each drag delta. MouseUp
		/// hands it to mOnClick.
		/// </summary>
		protected Vector3 mPrevClickPos = Vector3.zero;
		/// <summary>
		/// World point of the initial press, kept for the click-distance test in MouseUp.
		/// </summary>
		protected Vector2 mClickPos = Vector3.zero;
		protected float mClipW;
		protected float mClipH;
		/// <summary>
		/// Time when the current drag run started, stalled or reversed. A release within 0.25 s of
		/// it becomes a fling.
		/// </summary>
		protected float mClickTime;
		/// <summary>
		/// Signed sum of drag deltas since mClickTime. It is reset on a stall or a change of
		/// direction, and it sets the fling's starting speed.
		/// </summary>
		protected float mDragLen;
		
		/// <summary>
		/// Listener hooks. Each one is checked for null before use, and OnFree clears them all.
		/// </summary>
		public System.Action<Vector2>	mOnPress;
        public System.Action			mOnRelease;
        public System.Action<Vector2>	mOnClick;
		public System.Action<Vector3>	mOnScroll;
		public System.Action<Vector3>	mOnDragEnd;
		public System.Action			mOnScrollStartPos;
		public System.Action			mOnScrollEndPos;
		// 누름 상태 체크
		protected bool IsPress;
        /// <summary>
        /// World-space bounds of the assigned box collider, which is independent of mPanelSize.
        /// </summary>
        public Bounds ClipBound { get { return mBoxCollider.bounds; } }

        /// <summary>
        /// Resets press state, caches the clip size and puts the content back at local origin on x
        /// and y while keeping its z. No mOnScroll is raised for this reset.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
            IsPress = false;
			mClipW = mPanelSize.x;
			mClipH = mPanelSize.y;
			enabled = true;
			Vector3 pos = mContent.localPosition;
			pos.x = 0.0f;
			pos.y = 0.0f;
			mContent.localPosition = pos;
        }

        protected override void OnFree()
        {
            base.OnFree();
            // With the listeners dropped, nothing registered before OnFree is called again until
            // it is reassigned.
            mOnPress = null;
            mOnRelease = null;
            mOnClick = null;
            mOnScroll = null;
            mOnDragEnd = null;
            mOnScrollStartPos = null;
            mOnScrollEndPos = null;
        }

        /// <summary>
        /// Halts fling and spring-back and restarts drag accounting, so a new press begins from
        /// rest with mDragLen at 0.
        /// </summary>
        public virtual void StopScroll()
        {
			mClickTime = Time.realtimeSinceStartup;
			mDragLen = 0.0f;
			StopAllCoroutines();
		}
        #region 터치
        /// <summary>
        /// Unity calls these mouse handlers for a collider on this GameObject. The public virtual
        /// counterparts let other code drive the same logic.
        /// </summary>
        void OnMouseDown () {
			MouseDown();
		}
		public virtual void MouseDown() {
			IsPress = true;
			StopScroll();
			// The previous and initial points start equal, so the first drag delta and the click
			// distance are both measured from the press.
			mPrevClickPos = mCam.ScreenToWorldPoint(Input.mousePosition);
            mClickPos = mPrevClickPos;
            if (null != mOnPress) mOnPress(mClickPos);
		}
		void OnMouseDrag () {
			// Drags that arrive without a prior MouseDown, or after MouseUp, are ignored.
			if (IsPress) MouseDrag();
		}
		public virtual void MouseDrag() {
            Vector3 curTouchPos = mCam.ScreenToWorldPoint(Input.mousePosition);
			Vector3 pos = Vector3.zero;
			float dragLen = 0.0f;
			if (mVertical) {
				// A movement under 0.01 counts as a stall: the run restarts now with zero length,
				// so holding still before release cancels the fling, and mOnScroll still fires.
				// mPrevClickPos is not updated here, so slow motion accumulates until it passes
				// 0.01. In this vertical branch, a step of 0.1 or more also fires mOnRelease.
				float movePos = Math.Abs(curTouchPos.y - mPrevClickPos.y);
				if (movePos < 0.01f) {
					mDragLen = 0.0f;
					mClickTime = Time.realtimeSinceStartup;
                    if (null != mOnScroll) mOnScroll(mContent.localPosition);
					return;
				} else if (movePos >= 0.1f) {
                    if(null != mOnRelease) mOnRelease();
				}
				// The sign makes the content follow the pointer. Moving the pointer up by 0.5
				// gives dragLen -0.5 and pos (0, 0.5, 0).
				dragLen = mPrevClickPos.y - curTouchPos.y;
				pos = Vector3.down * dragLen; 
			} else {
				float movePos = Math.Abs(curTouchPos.x - mPrevClickPos.x);
				if (movePos < 0.01f) {
					mDragLen = 0.0f;
					mClickTime = Time.realtimeSinceStartup;
                    if (null != mOnScroll) mOnScroll(mContent.localPosition);
					return;
				}
				dragLen = mPrevClickPos.x - curTouchPos.x;
				pos = Vector3.left * dragLen;
			}
			// On a change of direction the run restarts, and the reversing step itself is not
			// added. For example, mDragLen 3 followed by a step of -0.2 leaves 0.
			if( (mDragLen > 0 && dragLen < 0) || (mDragLen < 0 && dragLen > 0)) {
				mDragLen = 0.0f;
				mClickTime = Time.realtimeSinceStartup;
			} else {
				mDragLen += dragLen;
			}
            mPrevClickPos = curTouchPos;
            Move(pos);
		}

		void OnMouseUp () {
			if (IsPress) MouseUp();
		}
		public virtual void MouseUp() {
            IsPress = false;

            // 터치 강제 릴리즈
            if (null != mOnRelease) mOnRelease();

			// 터치
            if (null != mOnClick)
            {
                // Compares the release with the initial press. A squared distance of 0.01 means
                // within 0.1 units. A click returns early, so no fling, spring-back or mOnDragEnd
                // follows. Without an mOnClick listener, every release goes on to the scroll
                // handling.
                Vector2 mouseUpPos = mCam.ScreenToWorldPoint(Input.mousePosition);
                Vector2 mouseV = mouseUpPos - mClickPos;
                float dis = mouseV.sqrMagnitude;
                if(dis <= 0.01f)
                {
                    mOnClick(mPrevClickPos);
                    return;
                }
            }

			// Drag End 스크롤
			if(Time.realtimeSinceStartup <= mClickTime + 0.25f) {
				// This branch is the fling, taken on release within 0.25 s of mClickTime. Its
				// starting step is 0.2 × mDragLen: a vertical mDragLen of 2 gives 0.4 before
				// decay.
				if (mVertical)
					StartCoroutine(Scrolling(Vector3.down * mDragLen * 0.2f));
				else
					StartCoroutine(Scrolling(Vector3.left * mDragLen * 0.2f));
			} else {
				// On a slow release there is no fling, only a spring back if the content is
				// overscrolled.
				StartCoroutine(CheckBound());
			}

            // Reports the position at release, before any fling or spring-back has moved the
            // content.
            if (null != mOnDragEnd)
            {
                if (null != mContent)
                {
                    mOnDragEnd(mContent.localPosition);
                }
            }
		}
		#endregion

        /// <summary>
        /// Returns false when the move hit the overscroll limit, which is how Scrolling knows to
        /// stop.
        /// </summary>
        public bool Move(Vector3 _move)
        {
            // 스크롤하지 못할 경우 false 반환
            bool bMove = true;
            mContent.localPosition += _move;
            if (CheckPos()) bMove = false;
            if (null != mOnScroll) mOnScroll(mContent.localPosition);
            return bMove;
        }

        /// <summary>
        /// One fling step per frame. The step shrinks by 2% before each move, and the chain ends at
        /// a limit or once its squared length is 0.0001 or less (length 0.01), handing over to
        /// CheckBound. Starting from 0.4, that takes about 183 frames.
        /// </summary>
        protected IEnumerator Scrolling(Vector3 _move)
        {
			yield return EndOfFrame;
			_move *= 0.98f;
			if (!Move(_move) || Vector3.SqrMagnitude(_move) <= 0.0001f) {
				StartCoroutine(CheckBound());
				yield break;
			}
			StartCoroutine(Scrolling(_move));
		}


	
		// 현재 스크롤컨텐츠 좌표
		protected bool CheckPos() {
			// Fires mOnScrollStartPos at or beyond the start, otherwise mOnScrollEndPos at or
			// beyond the end, on every call while there. It then clamps to the range widened by
			// mBoundLen and returns true only if it clamped. With content 10, clip 4 and margin 1,
			// y stays within -1..7.
			Vector3 pos = mContent.localPosition;
			if (mVertical) {
				if (mOnScrollStartPos != null && pos.y <= 0) {
					mOnScrollStartPos();
				} else if (mOnScrollEndPos != null && pos.y >= mContentSize.y - mClipH) {
					mOnScrollEndPos();
				}
				if( pos.y <= -mBoundLen ) { pos.y = -mBoundLen; mContent.localPosition = pos; return true;}
				if( pos.y >= mContentSize.y -mClipH + mBoundLen ) { pos.y = mContentSize.y - mClipH + mBoundLen; mContent.localPosition = pos; return true; }
			} else {
				// The horizontal axis runs negative: the start is x >= 0 and the end is x <=
				// -(content width - clip width).
				if (mOnScrollStartPos != null && pos.x >= 0) {
					mOnScrollStartPos();
				} else if (mOnScrollEndPos != null && pos.x <= -(mContentSize.x - mClipW)) {
					mOnScrollEndPos();
				}
                if (pos.x >= mBoundLen) { pos.x = mBoundLen; mContent.localPosition = pos; return true;}
				if( pos.x <= -(mContentSize.x -mClipW +mBoundLen) ) { pos.x = -(mContentSize.x - mClipW + mBoundLen); mContent.localPosition = pos; return true; }
			}
			return false;
		}

		// 현재 스크롤컨텐츠 좌표 (무조건 체크)
		protected void CheckBoundNow() {
			// Snaps straight into the exact range, without margin or animation.
			Vector3 pos = mContent.localPosition;
			if (mVertical) {
				if( pos.y < 0 ) {
					pos.y = 0;
					mContent.localPosition = pos;
                    if (null != mOnScroll) mOnScroll(mContent.localPosition);
                } else if( pos.y > mContentSize.y - mClipH ) {
					pos.y = mContentSize.y - mClipH;
                    mContent.localPosition = pos;
                    if (null != mOnScroll) mOnScroll(mContent.localPosition);
                }
			} else {
				if( pos.x > 0 ) {
					pos.x = 0;
					mContent.localPosition = pos;
                    if (null != mOnScroll) mOnScroll(mContent.localPosition);
                } else if( pos.x < -(mContentSize.x - mClipW) ) {
					pos.x = -(mContentSize.x - mClipW);
                    mContent.localPosition = pos;
                    if (null != mOnScroll) mOnScroll(mContent.localPosition);
                }
			}
            if (null != mOnScroll) mOnScroll( mContent.localPosition );
		}

        // 범위 체크
        protected IEnumerator CheckBound() {
            // One spring-back step per frame toward the nearer edge, by 5% of mBoundLen. It snaps
            // to the edge and ends once it crosses, and ends at once when already inside. With
            // margin 1 and y = -1, it takes about 20 steps.
            yield return EndOfFrame;

            Vector3 pos = mContent.localPosition;
			if (mVertical) {
				if( pos.y < 0 ) {
					pos.y += mBoundLen * 0.05f;
					mContent.localPosition = pos;
					if( pos.y >= 0 ) {
						pos.y = 0;
						mContent.localPosition = pos;
                        if (null != mOnScroll) mOnScroll(mContent.localPosition);
                        yield break;
					}
				} else if( pos.y > mContentSize.y - mClipH ) {
					pos.y -= mBoundLen * 0.05f;
					mContent.localPosition = pos;
					if( pos.y <= mContentSize.y - mClipH ) {
						pos.y = mContentSize.y - mClipH;
						mContent.localPosition = pos;
                        if (null != mOnScroll) mOnScroll(mContent.localPosition);
                        yield break;
					}
				} else { yield break; }
			} else {
				if( pos.x > 0 ) {
					pos.x -= mBoundLen * 0.05f;
					mContent.localPosition = pos;
					if( pos.x <= 0 ) {
						pos.x = 0;
						mContent.localPosition = pos;
                        if (null != mOnScroll) mOnScroll(mContent.localPosition);
                        yield break;
                    }
				} else if( pos.x < - (mContentSize.x - mClipW) ) {
					pos.x += mBoundLen * 0.05f;
					mContent.localPosition = pos;
					if( pos.x >= -(mContentSize.x - mClipW) ) {
						pos.x = -(mContentSize.x - mClipW);
						mContent.localPosition = pos;
                        if (null != mOnScroll) mOnScroll(mContent.localPosition);
                        yield break;
					}
				} else { yield break; }
			}
            if( null != mOnScroll ) mOnScroll( mContent.localPosition );
            // Relaunched as a new coroutine instead of looping, which lets StopScroll cancel it.
            StartCoroutine(CheckBound());
        }
		
		/// <summary>
		/// 스크롤 위치 수동 지정
		/// </summary>
		public void SetPosY(float _y) {
			// Values outside 0..mContentSize.y - mClipH end at the nearer edge on a vertical
			// panel. On a horizontal panel only x is checked.
			Vector3 pos = mContent.localPosition;
			pos.y = _y;
			mContent.localPosition = pos;
			CheckBoundNow();
		}
	}
}
