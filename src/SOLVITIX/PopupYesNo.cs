/*
 * Confirmation popup with an optional title and message. Init hides the title or message text when
 * it is null or empty. It passes the no callback as the close action and stores the yes callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class PopupYesNo : Popup
    {
        [SerializeField]
        Text mTextTitle;
        [SerializeField]
        Text mTextMsg;

        System.Action mOnYes;

        public static PopupYesNo Make()
        {
            return Popup.Make<PopupYesNo>("PopupYesNo");
        }

        protected override void OnFree()
        {
            base.OnFree();

            mOnYes = null;
        }

        public void Init(string _title, string _msg, System.Action _onYes, System.Action _onNo = null)
        {
            Init(false, _onNo);

            mOnYes = _onYes;

            if (string.IsNullOrEmpty(_title))
            {
                mTextTitle.gameObject.SetActive(false);
            }
            else
            {
                mTextTitle.gameObject.SetActive(true);
                mTextTitle.text = _title;
            }

            if (string.IsNullOrEmpty(_msg))
            {
                mTextMsg.gameObject.SetActive(false);
            }
            else
            {
                mTextMsg.gameObject.SetActive(true);
                mTextMsg.text = _msg;
            }
        }

        public override void ClickNext()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            // Swaps in the yes callback as the close action before hiding. Hiding then runs the
            // yes action rather than the no action.
            mOnClose = mOnYes;
            Hide();
        }
    }
}
