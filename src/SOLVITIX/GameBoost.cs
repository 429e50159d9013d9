// Facade : GameBoost
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace SOLVITIX {

	/// <summary>
	/// Singleton that holds the downloaded ad and banner config and the result of the last reward
	/// check in statics. GetConfig and GetCS return IEnumerator and yield on web requests, so they
	/// only do their work when run as coroutines.
	/// </summary>
	public class GameBoost : Singleton<GameBoost>
	{
		public const string GAME_ID = "YOUR_GAME_ID";

		public const string CONFIG_URL = "http://boost-service.example/svc/?cfg=YOUR_GAME_ID_YOUR_CONFIG_ID";
		const string CS_URL = "http://boost-service.example/svc/cs.php?q=";

		/// <summary>
		/// ClearConfig fills this with defaults and GetConfig replaces it with the parsed response;
		/// BANNER reads its Android banner list.
		/// </summary>
		public static GameBoost.ConfigRequest mConfigRequest;

		/// <summary>
		/// GetCS sets this to false when it starts and to true when the request fails or the
		/// decoded reply is not a JSON object.
		/// </summary>
		public static bool IsError { get; private set; }

		/// <summary>
		/// Gold granted by the last GetCS run: reset to 0 at its start, then every "gold" item is
		/// added to it.
		/// </summary>
		public static int REWARD_GOLD { get; private set; }

		////////////////////////
		[System.Serializable]
		public struct BannerAOS
		{
			public string adlink_andro;		//	배너 AD 
			public string adimgurl;			//	이미지 URL
		}

		[System.Serializable]
		public struct BannerIOS
		{
			public string adlink_ios;		//	배너 AD 
			public string adimgurl;			//	이미지 URL
		}

		/// <summary>
		/// link comes from the config; img is the same file name that GetConfig passed to
		/// Util.DownloadTexture for that banner index.
		/// </summary>
		public struct BannerInfo
		{
			public string link;
			public string img;
		}

		[System.Serializable]
		public struct CSRequest
		{
			public string gid;
			public string csid;
		}

		////////////////////////
		
		const int GAME_ID_NOT_FOUND = 999;
		/// <summary>
		/// These codes are compared against the "result" field that GetCS receives; GetConfig also
		/// treats 200 as the code that marks a usable config.
		/// </summary>
		const int GET_NEW_USER_ID = 100;
		const int REWARD_ITEM_EXIST = 200;
		const int REWARD_ITEM_NOT_EXIST = 404;
		
		/// <summary>
		/// The banner index and ".png" are appended to this, so index 2 gives "banner_img_2.png".
		/// </summary>
		const string BANNER_IMG_FILE_NAME = "banner_img_";

		[System.Serializable]
		public struct ConfigRequest
		{
			public int goldBonusPercent;		//	패자부활 확률 (10)	
			
			public BannerAOS[] androbannerad;	//	안드로이드 용 배너
			public BannerIOS[] iosbannerad;		//	iOS 용 배너
			
			// mediationArray 에 입력되는 순서대로 올라가다가 한계점이 오면 다음 mediationArray으로 넘어감.
			public int adshowplaycount;			//	기본 출현 빈도
			public string[] mediationArray;		//	전/후 반 시 우선 프조세서 적용.
			public string[] videomediArray;		//	나중에 수정시 우선 프로세서로 적용.

			//////////////////////////////

			public int result;
			public int cfgver;
			public long time;
		}

		/// <summary>
		/// Each read returns the next Android banner in round-robin order and advances BannerIndex,
		/// so with 3 banners successive reads use indexes 0, 1, 2, 0. With no banners it returns a
		/// BannerInfo whose fields are null.
		/// </summary>
		public static BannerInfo BANNER
		{
			get
			{
				BannerInfo bannerInfo = new BannerInfo();

				if(mConfigRequest.androbannerad != null && mConfigRequest.androbannerad.Length > 0)
				{
					bannerInfo.link = mConfigRequest.androbannerad[BannerIndex].adlink_andro;
					bannerInfo.img  = BANNER_IMG_FILE_NAME + BannerIndex + ".png";

					BannerIndex++;
					if( BannerIndex >= mConfigRequest.androbannerad.Length )
					{
						BannerIndex = 0;
					}
				}

				return bannerInfo;
			}
		}

		/// <summary>
		/// Shared cursor for BANNER reads; it wraps to 0 when it reaches the array length.
		/// </summary>
		static int BannerIndex = 0;

		/// <summary>
		/// Resets to defaults: no gold bonus, adshowplaycount 3 and fixed mediation orders. The
		/// banner arrays stay null, so BANNER returns an empty BannerInfo.
		/// </summary>
		public void ClearConfig()
		{
			mConfigRequest = new GameBoost.ConfigRequest();
			mConfigRequest.goldBonusPercent = 0;

			// mediationArray을 입력된 순서대로 노출함.
			mConfigRequest.adshowplaycount = 3;
			mConfigRequest.mediationArray = new string[] {	"vungle", 
															"admob", 
															"applovin", 
															"fban",
			}; 

			// videomediArray은 후반 설정시 우선적으로 스케줄 할 서비스.
			mConfigRequest.videomediArray = new string[] {	
															"vungle", 
															"applovin", 
															"adcolony",
			}; 
		}
		
		public IEnumerator GetConfig()
		{
			// The defaults stay in place while the request is pending and if it fails.
			ClearConfig();

			yield return null;

			using (WWW www = new WWW(CONFIG_URL))
			{
				yield return new WaitUntil( () => www.isDone );

				if( string.IsNullOrEmpty( www.error ) )
				{
					// The whole struct is replaced, and JsonUtility leaves fields missing from the
					// JSON at their default values.
					mConfigRequest = JsonUtility.FromJson<ConfigRequest>( www.text );

					// Trims each link and image URL, then starts a texture download per banner
					// under an index-based name that matches BANNER's img.
					for(int i = 0 ; i < mConfigRequest.androbannerad.Length ; i++ )
					{
						mConfigRequest.androbannerad[i].adlink_andro = mConfigRequest.androbannerad[i].adlink_andro.Trim();
						mConfigRequest.androbannerad[i].adimgurl     = mConfigRequest.androbannerad[i].adimgurl.Trim();

						StartCoroutine( Util.DownloadTexture(mConfigRequest.androbannerad[i].adimgurl, BANNER_IMG_FILE_NAME + i + ".png") );
					}
				}

				// Any result other than 200 reverts to defaults. After a network error result is
				// still 0 from ClearConfig, so this branch runs then as well.
				if( mConfigRequest.result != REWARD_ITEM_EXIST )
				{
					ClearConfig();
				}

				www.Dispose();
			}
	    }

		/// <summary>
		/// The request is {gid, csid} as JSON, Base64-encoded into the query string. The reply text
		/// is Base64-decoded and then parsed with MiniJSON.
		/// </summary>
		public IEnumerator GetCS()
		{
			IsError = false;
			REWARD_GOLD = 0;
			
			CSRequest request = new CSRequest();
			request.gid  = GAME_ID;
			request.csid = PlayerData.USER_ID;

			string data = JsonUtility.ToJson(request);
			data = Util.Base64Encoding(data);

			using (WWW www = new WWW( CS_URL + data ))
			{
				yield return new WaitUntil( () => www.isDone );
				
				if( string.IsNullOrEmpty( www.error ) )
				{
					data = Util.Base64Decoding(www.text);

					var dic = Json.Deserialize(data) as Dictionary<string, System.Object>;

					if( dic == null )
					{
						IsError = true;
					}
					else if( dic.ContainsKey("result") )
					{
						// Codes 999 and 404 do nothing, 100 stores and saves a new user id, and
						// 200 grants items. A reply with no "result" key changes nothing, and
						// IsError stays false.
						int result = int.Parse( dic["result"].ToString() );

						if( result == GAME_ID_NOT_FOUND )
						{
							// 세팅이 되어 있지 않은 상태. => 별도의 처리 하지 않음.
						}
						else if( result == GET_NEW_USER_ID )
						{
							if( dic.ContainsKey("csid") )
							{
								PlayerData.USER_ID = dic["csid"].ToString();
								PlayerData.Save();
							}
						}
						else if( result == REWARD_ITEM_EXIST )
						{
							if( dic.ContainsKey("items") )
							{
								// Each item is a [key, amount] pair and only "gold" keys count, so
								// [["gold",1000],["gold",500]] adds 1500 to REWARD_GOLD and to
								// PlayerData.
								List<System.Object> items = (List<System.Object>)dic["items"];

								// items : [["gold",1000]]

								for(int i = 0 ; i < items.Count ; i++ )
								{
									List<System.Object> pair = (List<System.Object>)items[i];

									string itemKey  = pair[0].ToString();

									if( itemKey.Equals("gold") )
									{
										int gold = int.Parse( pair[1].ToString() );
										REWARD_GOLD += gold;
										PlayerData.AddGold(gold);
										PlayerData.Save();
									}
								}
							}
						}
						else if( result == REWARD_ITEM_NOT_EXIST )
						{
							// 지급할 상자가 없는 상태.
						}
					}
				}
				else
				{
					IsError = true;
				}

				www.Dispose();
			}
		}

	}

}
