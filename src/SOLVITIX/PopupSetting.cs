using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

namespace SOLVITIX
{
    public class PopupSetting : PopupPause
    {
        [SerializeField]
        Text mTextUserID;
        [SerializeField]
        UITextFont mTextLastSaveTime;
        [SerializeField]
        GameObject mButtonLogin, mButtonLogout; 
        [SerializeField]
        Text mTextVer;

        bool IsClickSupport = false;

        public override void Init(System.Action _onClose = null, System.Action _onMenu = null)
        {
            base.Init(_onClose, _onMenu);

            IsClickSupport = false;

            RefreshLastSaveTime();
            RefreshUserID();
            RefreshLoginState();

#if UNITY_ANDROID
            mTextVer.text = string.Format("Android ver {0}", Application.version);
#elif UNITY_IOS
            mTextVer.text = string.Format("iOS ver {0}", Application.version);
#else
            mTextVer.text = string.Format("pc ver {0}", Application.version);
#endif
        }

        public override void Resume()
        {
            base.Resume();

            RefreshLastSaveTime();
            RefreshUserID();
            RefreshLoginState();
        }

        public void ClickLanguage()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            PopupLanguage popup = Popup.Make<PopupLanguage>("PopupLanguage");
            popup.Init();
        }

        public void ClickHelp()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            var popup = Popup.Make<PopupHelp>("PopupHelp");
            popup.Init();
        }

        public void ClickSave()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            PopupIndicator.Instance.Show();

            long save_time = PlayerData.LAST_SAVE_TIME;
            PlayerData.LAST_SAVE_TIME = DateTime.Now.Ticks;
            PlayerData.SaveCloud((_success) =>
            {
                PopupIndicator.Instance.Hide();

                if (_success)
                {
                    RefreshLastSaveTime();
                    RefreshLoginState();
                    ToastMsg.Instance.Show(TextData.GetText(60), 1f);
                }
                else
                {
                    PlayerData.LAST_SAVE_TIME = save_time;
                    PlayerData.Save();
                    ToastMsg.Instance.Show(TextData.GetText(61), 1f);
                }
            });
        }

        public void ClickLoad()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            PopupYesNo.Make().Init(string.Empty, TextData.GetText(64), LoadCloud);
        }

        void LoadCloud()
        {
            PopupIndicator.Instance.Show();

            PlayerData.LoadCloud((_success) =>
            {
                PopupIndicator.Instance.Hide();

                if (_success)
                {
                    ToastMsg.Instance.Show(TextData.GetText(62), 1f);
                    Menu.Instance.RefreshGold();
                    Menu.Instance.RefreshStageList();
                    Resume();
                }
                else
                {
                    RefreshLoginState();
                    ToastMsg.Instance.Show(TextData.GetText(63), 1f);
                }
            });
        }

        public void ClickSupport()
        {
            if (IsClickSupport)
                return;

            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            IsClickSupport = true;

            StartCoroutine(WaitForSupport());
        }

        IEnumerator WaitForSupport()
        {
            if (string.IsNullOrEmpty(PlayerData.USER_ID))
            {
                yield return StartCoroutine(Singleton<GameBoost>.Instance.GetCS());
                if (!GameBoost.IsError)
                {
                    RefreshUserID();
                }
            }

            PopupCSCenter popup = Popup.Make<PopupCSCenter>("PopupCSCenter");
            popup.Init();

            IsClickSupport = false;
        }

        void RefreshUserID()
        {
            mTextUserID.gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(PlayerData.USER_ID))
            {
                mTextUserID.gameObject.SetActive(true);
                mTextUserID.text = string.Format("USER ID({0})", PlayerData.USER_ID);
            }
        }

        #region Account

        public void ClickLogin()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

#if UNITY_ANDROID
            if (!CGPGS.Authenticated)
            {
                PlayerData.GameCenterLogin((_success) =>
                {
                    if (_success)
                    {
                        RefreshLoginState();
                    }
                });
            }
            else
            {
                RefreshLoginState();
            }
#elif UNITY_IOS
            if (!CGGameCenter.Authenticated)
            {
                PlayerData.GameCenterLogin((_success) =>
                {
                    if (_success)
                    {
                        RefreshLoginState();
                    }
                });
            }
            else
            {
                RefreshLoginState();
            }
#endif
        }

        public void ClickLogout()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

#if UNITY_ANDROID
            if (CGPGS.Authenticated)
            {
                CGPGS.Logout();
            }
#elif UNITY_IOS
            if (CGGameCenter.Authenticated)
            {
                CGGameCenter.Logout();
            }
#endif

            PlayerData.PLATFORM = ePLATFORM_TYPE.device;
            PlayerData.Save();
            RefreshLoginState();
        }

        void RefreshLoginState()
        {
#if UNITY_ANDROID
            if (CGPGS.Authenticated)
            {
                mButtonLogin.SetActive(false);
                mButtonLogout.SetActive(true);
            }
            else
            {
                mButtonLogin.SetActive(true);
                mButtonLogout.SetActive(false);
            }
#elif UNITY_IOS
            if (CGGameCenter.Authenticated)
            {
                mButtonLogin.SetActive(false);
                mButtonLogout.SetActive(true);
            }
            else
            {
                mButtonLogin.SetActive(true);
                mButtonLogout.SetActive(false);
            }
#endif
        }

        #endregion

        void RefreshLastSaveTime()
        {
            long last_save_time = PlayerData.LAST_SAVE_TIME;
            if (last_save_time <= 0)
            {
                mTextLastSaveTime.SELF.parent.gameObject.SetActive(false);
            }
            else
            {
                mTextLastSaveTime.SELF.parent.gameObject.SetActive(true);
                DateTime dateTime = new DateTime(last_save_time);
                mTextLastSaveTime.TEXT = string.Format("{0}-{1:D2}-{2:D2}", dateTime.Year, dateTime.Month, dateTime.Day);
            }
        }
    }
}
