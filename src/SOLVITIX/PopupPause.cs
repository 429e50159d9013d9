/*
 * Pause popup that toggles music and sound effects and can leave to the menu. Init stores the menu
 * callback and dims each toggle image to 30% alpha when its setting is off. Each toggle flips its
 * PlayerData flag, saves it, and sets the matching volume to full or zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace SOLVITIX
{
    public class PopupPause : Popup
    {
        [SerializeField]
        private Image mImageBGM;
        [SerializeField]
        private Image mImageFX;

        Action mOnMenu;

        protected override void OnFree()
        {
            base.OnFree();

            mOnMenu = null;
        }

        public virtual void Init(System.Action _onClose = null, System.Action _onMenu = null)
        {
            Init(false, _onClose);

            mOnMenu = _onMenu;

            SetImageOnOff(mImageBGM, PlayerData.BGM);
            SetImageOnOff(mImageFX, PlayerData.FX);
        }

        void SetImageOnOff(Image _img, bool _b)
        {
            _img.color = _b ? Color.white : new Color(1, 1, 1, 0.3f);
        }

        public void ClickBGM()
        {
            PlayerData.BGM = !PlayerData.BGM;
            SetImageOnOff(mImageBGM, PlayerData.BGM);
            PlayerData.Save();

            if (PlayerData.BGM)
            {
                Singleton<Sound>.Instance.SetBgmVolume(1f);

                // Turning music back on restarts the current track only when it is not already
                // playing. If it is playing, raising the volume is enough.
                if (!SndMgr.IsPlayingBgm(SndMgr.CURR_BGM))
                {
                    SndMgr.PlayBgm(SndMgr.CURR_BGM, true);
                }
            }
            else
            {
                Singleton<Sound>.Instance.SetBgmVolume(0f);
            }
        }

        public void ClickFX()
        {
            PlayerData.FX = !PlayerData.FX;
            SetImageOnOff(mImageFX, PlayerData.FX);
            PlayerData.Save();

            if (PlayerData.FX)
            {
                Singleton<Sound>.Instance.SetEffVolume(1f);
                SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_FIRE);
            }
            else
            {
                Singleton<Sound>.Instance.SetEffVolume(0f);
            }
        }

        public void ClickExit()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            // Restores normal time before leaving. It then swaps the close callback for the menu
            // callback, so hiding runs mOnMenu instead of the original close action.
            Time.timeScale = 1f;
            mOnClose = mOnMenu;
            Hide(false);
        }
    }
}
