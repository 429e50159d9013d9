/*
 * Runs once at startup: it sizes the screen, sets frame rate, sleep and touch options, resets
 * local notifications, stores the internal data path, then picks the first window state and loads
 * scene index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SOLVITIX
{
	/// <summary>
	/// Lobby 씬 이전에 사용된 유틸리티 씬. 
	/// </summary>
	public class AppStart : MonoBehaviour
    {
		private void Awake()
		{
			System.GC.Collect();

			// Screens with no more pixels than 720x1280 keep their own size. Larger ones are
			// scaled by the bigger of the two ratios. For example, 1080x2340 gives ratio_W 0.667
			// and ratio_H 0.547, so the result is 720x1560.
			if (Screen.width * Screen.height <= 720 * 1280) {		// 단말이 너무 작은 경우
				Screen.SetResolution(Screen.width, Screen.height, true, 50);
			} else {
				float ratio_W = 720f / Screen.width;
				float ratio_H = 1280f / Screen.height;

                if (ratio_W > ratio_H) {
					Screen.SetResolution(720, Mathf.RoundToInt(Screen.height*ratio_W), true, 50);
				} else {
					Screen.SetResolution(Mathf.RoundToInt(Screen.width*ratio_H), 1280, true, 50);
				}
			}

            Application.targetFrameRate = 50;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Input.multiTouchEnabled = false;

            NativeUtil.Instance.ClearLocalNotifications();
            NativeUtil.Instance.RegisterForNotifications();

            CFile.DATA_PATH = NativeUtil.Instance.GetInternalPath();
            // 언어가 한국어가 아니거나, 약관을 보았다면 바로 LOGO로 넘어갑니다.
            if (Application.systemLanguage != SystemLanguage.Korean || PlayerPrefs.GetInt("terms_use", 0) > 0) {
                WNDMgr.mState = WNDMgr.eSTATE.LOGO;
            } else {
                WNDMgr.mState = WNDMgr.eSTATE.TERMS;
            }
			SceneManager.LoadScene(1);
		}
	}
}
