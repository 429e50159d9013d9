/*
 * Boot splash window that sets up shared services and then moves on. OnInit seeds the random
 * generator, initializes fonts, data, purchases, ads and analytics, applies the saved sound
 * switches and starts the logo music. Start then polls every frame and moves on only after both
 * conditions below hold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SOLVITIX
{
	public class Logo : WND
	{
		[SerializeField]
		private GameObject		mZephyr;
		[SerializeField]
		private AudioClip		mAudioClip;

		private bool mIsInit;

		protected override void OnInit()
		{
			Math.RandSeed((int)System.DateTime.Now.Ticks);
			CFont.Init();
			DataMgr.Init();

			Singleton<CIAP>.Instance.Init(true, "YOUR_IAP_KEY", IAPData.GetPIDs().ToArray(), IAPData.GetPrices().ToArray());
			Singleton<AdsMgr>.Instance.Init();
			Flurry.Init(false, "YOUR_FLURRY_API_KEY");

			mIsInit = true;

			// Only the google platform gets a sign-in attempt here, with no callback.
			if(PlayerData.PLATFORM==ePLATFORM_TYPE.google)
			{
				PlayerData.GameCenterLogin(null);
			}

			mZephyr.SetActive(true);

			if(!PlayerData.FX)
				Sound.Instance.SetEffVolume (0);
			
			if(!PlayerData.BGM)
				Sound.Instance.SetBgmVolume (0);
			
			Sound.Instance.PlayBgm(mAudioClip, false);
		}

		IEnumerator Start()
		{
			float t = Time.realtimeSinceStartup;

			StartCoroutine(GameBoost.Instance.GetConfig());

			// Leaves only when at least four real-time seconds have passed, which ignores time
			// scale, and mIsInit has been set at the end of OnInit.
			while(Time.realtimeSinceStartup - t < 4.0f || !mIsInit)
				yield return null;

			GoMenu();
		}

		/// <summary>
		/// Players who have not picked a game mode go to mode selection. In that case notifications
		/// are scheduled with false rather than true.
		/// </summary>
		void GoMenu()
		{
			if(!PlayerData.IsGameModeSelect)
			{
				Menu.ScheduleLocalNotification (false);

				WNDMgr.Instance.SetState (WNDMgr.eSTATE.MODE_SELECT);
			}
			else
			{
				Menu.ScheduleLocalNotification (true);

				WNDMgr.Instance.SetState (WNDMgr.eSTATE.MENU);
			}
		}
	}
}
