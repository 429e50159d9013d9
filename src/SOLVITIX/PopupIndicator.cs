/*
 * A lazily created busy indicator. Instance loads the Popup/PopupIndicator resource only when no
 * instance is registered, and OnInit then registers itself and clears IsShowing. Show and Hide
 * flip the static IsShowing flag that gates the spin in Update.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class PopupIndicator : OBJ
    {
        [SerializeField]
        private RectTransform mImg;
        [SerializeField]
        private GameObject mTextMsg;

        private static PopupIndicator mInst = null;
        public static PopupIndicator Instance
        {
            get
            {
                if (mInst == null)
                {
                    var obj = (GameObject)GameObject.Instantiate(Resources.Load("Popup/PopupIndicator"));
                    mInst = obj.GetComponent<PopupIndicator>();
                }

                return mInst;
            }
        }

        public static bool IsShowing { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();

            mInst = this;
            IsShowing = false;
        }

        public void Show(bool _isText = true)
        {
            // A second Show while already showing returns early, so it cannot change the text
            // visibility set by the first call.
            if (IsShowing) return;

            IsShowing = true;
            IsActive = true;
            mTextMsg.SetActive(_isText);
        }

        void Update()
        {
            if (!IsShowing) return;

            // Turns one degree per frame, so the spin speed depends on the frame rate.
            mImg.Rotate(Vector3.back, 1f);
        }

        public void Hide()
        {
            IsShowing = false;
            StopAllCoroutines();
            IsActive = false;

            if (WNDMgr.mState == WNDMgr.eSTATE.MENU)
            {
                SndMgr.ResumeBgm(eSOUND_TYPE.BG_STAGE_SELECT);
            }
        }
    }
}
