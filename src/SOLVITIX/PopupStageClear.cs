/*
 * Result popup for a cleared stage that shows stars, score, gold and time, with menu, retry and
 * next actions. Init stores the three callbacks, and each click handler plays a sound and then
 * runs its callback if one is set. The next button is shown only when a next callback is given.
 * OnShow plays the mission-complete music.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace SOLVITIX
{
    public class PopupStageClear : Popup
    {
        [SerializeField]
        Image[] mImgStars;
        [SerializeField]
        UIImgNum mImgNumScore;
        [SerializeField]
        UIImgNum mImgNumTimeMin;
        [SerializeField]
        UIImgNum mImgNumTimeSec;
        [SerializeField]
        UIImgNum mImgNumGold;
        [SerializeField]
        GameObject mNextButton;

        Action mOnMenu, mOnRetry, mOnNext;

        protected override void OnFree()
        {
            base.OnFree();

            mOnMenu = null;
            mOnRetry = null;
            mOnNext = null;
        }

        public void Init(int _star, long _score, int _time, int _gold, System.Action _onMenu, System.Action _onRetry, System.Action _onNext = null)
        {
            Init(false);

            mOnMenu = _onMenu;
            mOnRetry = _onRetry;
            mOnNext = _onNext;

            for (int i = 0; i < mImgStars.Length; i++)
            {
                // Stars below the earned count are white and the rest are gray. With 2 earned and
                // 3 images, indexes 0 and 1 are white.
                if (i < _star) mImgStars[i].color = Color.white;
                else mImgStars[i].color = Color.gray;
            }

            mImgNumScore.Set(_score);
            mImgNumGold.Set(_gold);

            // Times under an hour show as two-digit minutes and seconds, so 125 becomes 02:05. An
            // hour or more is capped at 60:00.
            if (_time < 3600)
            {
                mImgNumTimeMin.Set(string.Format("{0:D2}", _time / 60));
                mImgNumTimeSec.Set(string.Format("{0:D2}", _time % 60));
            }
            else
            {
                mImgNumTimeMin.Set("60");
                mImgNumTimeSec.Set("00");
            }

            if (_onNext == null)
            {
                mNextButton.SetActive(false);
            }
            else
            {
                mNextButton.SetActive(true);
            }
        }

        protected override void OnShow()
        {
            SndMgr.PlayBgm(eSOUND_TYPE.BG_MISSION_COMPLETE, false);
        }

        public override void ClickBack()
        {
            // Back does not close the popup directly. It plays the sound and runs the menu
            // callback, the same as the menu button.
            ClickMenu();
        }

        public void ClickMenu()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            if (mOnMenu != null)
                mOnMenu();
        }

        public void ClickRetry()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            if (mOnRetry != null)
                mOnRetry();
        }

        public override void ClickNext()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            if (mOnNext != null)
                mOnNext();
        }
    }
}
