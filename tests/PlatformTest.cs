/*
 * Drives the booted game through the settings popup, cloud save and load, sign-in and
 * achievements, the shop, the support flow, the server-read boot config, save merging and the
 * device helpers, then checks game state, screen text and console output. Each instance sends
 * Console output into mLog, so tests can read what the game printed and in what order; Dispose
 * restores the old writer and stops any server. A test that needs network answers calls Serve
 * before booting. SupportUnreachableIsAnError runs its request without Serve, and that request
 * ends in an error.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using GameServer;
using SOLVITIX;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Settings, cloud save, Play Games, shop, support, boot config and the device helpers, played from the menu.
	/// The game's requests go through http_proxy: to the game-server stand-in, or to a closed loopback port.
	/// </summary>
	public class PlatformTest : GameTest, IDisposable
	{
		/// <summary>
		/// Kept so Dispose can put back the writer that was in place before the constructor swapped
		/// it.
		/// </summary>
		readonly TextWriter mOut = Console.Out;
		/// <summary>
		/// Collects everything written to Console during one test; assertions read it with ToString
		/// and compare positions with IndexOf.
		/// </summary>
		readonly StringWriter mLog = new StringWriter();
		/// <summary>
		/// Stays null unless Serve ran, which is why Dispose checks it.
		/// </summary>
		BoostServer mServer;

		public PlatformTest()
		{
			// The synchronized wrapper keeps writes from more than one thread from corrupting the
			// shared log.
			Console.SetOut(TextWriter.Synchronized(mLog));
			// Starts each test signed out, so sign-in state from an earlier test cannot make
			// Authenticated true here.
			CGPGS.Logout();
		}

		void IDisposable.Dispose()
		{
			Console.SetOut(mOut);
			if (mServer != null) mServer.Dispose();
			// An explicit interface member cannot be called by its simple name, so this
			// unqualified call reaches a Dispose on the class or its base and does not recurse.
			Dispose();
		}

		void Serve(BoostServer.Options _options)
		{
			mServer = new BoostServer(_options);
			mServer.Start();
			// Set only after Start, once the server has a Url; the variable is process-wide, so
			// every request the game makes from here on goes to this server.
			Environment.SetEnvironmentVariable("http_proxy", mServer.Url);
		}

		string Text(string _path) { return Player.Find(_path).GetComponent<Text>().text; }

		/// <summary>
		/// The routine must finish within these five frames, because the caller asserts on its
		/// result straight after.
		/// </summary>
		void Run(IEnumerator _routine)
		{
			Singleton<GameBoost>.Instance.StartCoroutine(_routine);
			Player.RunFrames(5);
		}

		[Fact]
		public void SettingsSwitchSoundChangeLanguageAndShowVersionAndSaveDate()
		{
			// Stored as ticks; the settings popup must show this value formatted as year-month-day
			// for the next assertion to pass.
			PlayerData.LAST_SAVE_TIME = new DateTime(2024, 3, 5).Ticks;
			BootToMenu();
			Click("ButtonSetting");
			Assert.StartsWith("Android ver ", Text("PopupSetting/TextVer"));
			Assert.Equal("2024-03-05", Text("PopupSetting/LastSave/TextTime"));

			Click("PopupSetting/ButtonBGM");
			Assert.False(PlayerData.BGM);
			// An alpha below 1 is how the switched-off button shows.
			Assert.True(Player.Find("PopupSetting/ButtonBGM").GetComponent<Image>().color.a < 1f);

			Click("PopupSetting/ButtonLanguage");
			Assert.Equal(14, UnityEngine.Object.FindObjectsOfType<LanguageButton>().Length);
			Click("PopupLanguage/List/LanguageButton");
			Click("PopupLanguage/ButtonClose");
			Assert.Equal("설정", Text("PopupSetting/Title"));
			// Reloading from storage proves the language choice was saved and not only applied on
			// screen.
			PlayerData.Load();
			Assert.Equal(eLANGUAGE_TYPE.ko, PlayerData.LANGUAGE);

			Click("PopupSetting/ButtonHelp");
			Assert.Contains("PopupHelp", Host.ScreenDump.Windows());
		}

		[Fact]
		public void CloudSaveThenLoadBringsTheSaveBack()
		{
			BootToMenu();
			long gold = PlayerData.GOLD;
			Click("ButtonSetting");
			Click("PopupSetting/ButtonSave");
			Assert.Contains("Saved to the cloud.", Screen());
			// The logout button becomes active, which shows that saving signed the player in.
			Assert.True(Player.Find("PopupSetting/ButtonLogout").activeInHierarchy);

			// Gold changes after the save, so an equal value after loading shows the cloud copy
			// replaced the local one.
			PlayerData.AddGold(500);
			Click("PopupSetting/ButtonLoad");
			Click("PopupYesNo/ButtonYes");
			Assert.Contains("Loaded from the cloud.", Screen());
			Assert.Equal(gold, PlayerData.GOLD);
		}

		[Fact]
		public void LeaderboardButtonLogsInReportsTheBestScoreThenShowsAndLogoutSignsOut()
		{
			PlayerData.SetStageScore(0, 2, 4321);
			BootToMenu();
			Click("ButtonLeaderboard");
			Assert.True(CGPGS.Authenticated);
			string log = mLog.ToString();
			Assert.Contains("Score 4321 on", log);
			// Checks order in the log: sign-in is logged before the leaderboard UI is shown.
			Assert.True(log.IndexOf("Signed in") < log.IndexOf("Show leaderboards UI"));

			Click("ButtonSetting");
			Click("PopupSetting/ButtonLogout");
			Assert.False(CGPGS.Authenticated);
			Assert.Equal(ePLATFORM_TYPE.device, PlayerData.PLATFORM);
			Assert.True(Player.Find("PopupSetting/ButtonLogin").activeInHierarchy);
		}

		[Fact]
		public void AchievementsUnlockAsTheirCountersPassTheThresholds()
		{
			// Signs in first so the reports below have a session to go to.
			PlayerData.GameCenterLogin(null);
			// A counter of 100 passes the first two thresholds in the comment below but not 1000,
			// so two achievements unlock and the third stays locked.
			PlayerData.SetAchievement(eACHIEVEMENT_TYPE.MATCH3, 100);
			bool done = false;
			PlayerData.ReportAchievements(() => done = true);
			Assert.True(done);
			// achievement_data.csv: MATCH3 at 1, 100, 1000 and 5000.
			Assert.True(CGPGS.IsUnlockAchievement("CgkIq5iTnZYMEAIQAQ"));
			Assert.True(CGPGS.IsUnlockAchievement("CgkIq5iTnZYMEAIQAg"));
			Assert.False(CGPGS.IsUnlockAchievement("CgkIq5iTnZYMEAIQAw"));
		}

		[Fact]
		public void ShopRowsComeFromIapDataAndAPaidRowAnswersUnpaid()
		{
			BootToMenu();
			Click("ButtonGoldShop");
			// iap_data.csv: a free row (hidden: no video ads) and four paid rows.
			Transform rows = Player.Find("PopupShop/List").transform;
			Assert.Equal(5, rows.childCount);
			// The free row is still a child of the list but inactive, which gives five children
			// yet only four ShopItem components.
			Assert.False(rows.GetChild(0).gameObject.activeSelf);
			Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<ShopItem>().Length);
			Assert.Contains("x15000", Screen());

			long gold = PlayerData.GOLD;
			Click("PopupShop/List/ShopItem(Clone)/ButtonBuy");
			// Pressing buy on a paid row completes no payment here: gold and the BUY_GOLD counter
			// stay unchanged.
			Assert.Equal(gold, PlayerData.GOLD);
			Assert.Equal(0, PlayerData.GetAchievement(eACHIEVEMENT_TYPE.BUY_GOLD));
		}

		[Fact]
		public void SupportGivesANewIdThenTheRewardsWaitingForIt()
		{
			var options = new BoostServer.Options();
			// Two rewards wait for this id; their sum, 700 + 300 = 1000, is what the gold must
			// grow by and what the popup shows as "1,000".
			options.Rewards["CS1001"] = new System.Collections.Generic.List<int> { 700, 300 };
			Serve(options);
			BootToMenu();
			long gold = PlayerData.GOLD;
			Click("ButtonSetting");
			Click("PopupSetting/ButtonSupport");
			Assert.Equal("CS1001", PlayerData.USER_ID);
			Assert.Equal("USER ID(CS1001)", Text("PopupSetting/TextUserID"));

			Click("PopupCSCenter/ButtonNext");
			Assert.Equal(gold + 1000, PlayerData.GOLD);
			Assert.Equal("1,000", Text("PopupCSCenter/Info2/TextGold"));
		}

		[Fact]
		public void SupportWithNothingToGiveShowsTheFailStep()
		{
			Serve(new BoostServer.Options());
			// A preset id means support asks about an existing id instead of getting a new one,
			// and the server has no rewards for it.
			PlayerData.USER_ID = "CS77";
			BootToMenu();
			long gold = PlayerData.GOLD;
			Click("ButtonSetting");
			Click("PopupSetting/ButtonSupport");
			Click("PopupCSCenter/ButtonNext");
			// The popup stays on its first step, and the reward step never appears.
			Assert.NotNull(Player.Find("PopupCSCenter/Info1"));
			Assert.Null(Player.Find("PopupCSCenter/Info2"));
			Assert.Equal(gold, PlayerData.GOLD);
		}

		[Fact]
		public void SupportUnreachableIsAnError()
		{
			// No Serve here, so the request cannot be answered; the error flag is set and no id is
			// stored.
			Run(Singleton<GameBoost>.Instance.GetCS());
			Assert.True(GameBoost.IsError);
			Assert.Equal(string.Empty, PlayerData.USER_ID);
		}

		[Fact]
		public void BootReadsTheServerConfigAndTheMenuShowsItsBannerFromStage5()
		{
			Serve(new BoostServer.Options { AdShowPlayCount = 7 });
			// Scores on stages 1 to 5 put the menu past the point where the banner shows.
			for (int stage = 1; stage <= 5; stage++)
				PlayerData.SetStageScore(0, stage, 3000);
			BootToMenu();
			Assert.Equal(7, GameBoost.mConfigRequest.adshowplaycount);
			// The banner image is downloaded during boot and written under DataPath.
			Assert.True(File.Exists(Path.Combine(DataPath, "banner_img_0.png")));
			SpriteRenderer banner = Player.Find("Menu/ScrollPanel/Content/CrossBanner/Img").GetComponent<SpriteRenderer>();
			Assert.True(banner.gameObject.activeInHierarchy);
			Assert.Equal(660, banner.sprite.texture.width);

			// Taps the banner's place on screen in the first list; the link it opens is logged.
			PlayerInput.Touch(360, 554);
			PlayerInput.Release();
			Player.RunFrames(3);
			Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.promo", mLog.ToString());

			// The turn list has no banner before stage 5: a tap where it stood opens no link.
			Click("ButtonMode1");
			Vector3 p = Camera.main.WorldToScreenPoint(banner.transform.parent.position);
			PlayerInput.Touch(p.x, p.y);
			PlayerInput.Release();
			Player.RunFrames(3);
			// Exactly one OpenURL line in the log shows the tap on the turn list opened nothing.
			Assert.Single(mLog.ToString().Split('\n'), l => l.Contains("OpenURL:"));
		}

		[Fact]
		public void RefusedConfigKeepsTheDefaults()
		{
			// A game id the server does not know makes it refuse the config, so every value read
			// below must be a default.
			Serve(new BoostServer.Options { GameId = "OTHER_GAME" });
			Run(Singleton<GameBoost>.Instance.GetConfig());
			Assert.Equal(3, GameBoost.mConfigRequest.adshowplaycount);
			Assert.Equal(new[] { "vungle", "admob", "applovin", "fban" }, GameBoost.mConfigRequest.mediationArray);
			Assert.Null(GameBoost.BANNER.img);
		}

		[Fact]
		public void CloudDataMergesIntoTheSave()
		{
			PlayerData.USER_ID = "LOCAL";
			PlayerData.LOGIN_TIME = 500;
			PlayerData.Data cloud = JsonUtility.FromJson<PlayerData.Data>(PlayerData.GetString());
			cloud.player_id = "";
			cloud.gold = 4242;
			// Lower than the local 500, yet the local value is the one kept.
			cloud.login_time = 100;
			cloud.language = eLANGUAGE_TYPE.ko;
			cloud.is_review = true;
			cloud.scores = new[] { 900 };
			PlayerData.SetBytes(Encoding.UTF8.GetBytes(JsonUtility.ToJson(cloud)));

			Assert.Equal("LOCAL", PlayerData.USER_ID);
			Assert.Equal(500, PlayerData.LOGIN_TIME);
			Assert.Equal(4242, PlayerData.GOLD);
			Assert.Equal("설정", TextData.GetText(3));
			Assert.True(PlayerData.IsReview);
			// Merging cloud data also sets the platform, since the test never signed in.
			Assert.Equal(ePLATFORM_TYPE.google, PlayerData.PLATFORM);
			Assert.Equal(900, PlayerData.GetStageScore(0, 1));
		}

		[Fact]
		public void DeviceHelpersNotifyShareOpenLinksAndFlurryRecordsAStageFail()
		{
			BootToMenu();
			Assert.Equal(Application.persistentDataPath, NativeUtil.Instance.GetInternalPath());
			// Reachability is switched off, so the connection check must report no connection.
			Player.InternetReachability = NetworkReachability.NotReachable;
			Assert.False(NativeUtil.Instance.IsInternetConnected());
			Click("ButtonShare");
			Click("ButtonMoreGame");
			string log = mLog.ToString();
			Assert.Matches(@"NativeUtil: notification 1 at \S+ 13:30", log);
			Assert.Matches(@"NativeUtil: notification 2 at \S+ 16:30", log);
			// The shared link and the opened link both carry a leading zero-width space.
			Assert.Contains("NativeUtil: share \"\u200Bhttps://play.google.com/store/apps/details?id=com.example.marble\"", log);
			Assert.Contains("OpenURL: \u200Bhttps://play.google.com/store/apps/dev?id=", log);

			// The touch starts play that ends in a fail; the wait allows up to 8000 frames for the
			// analytics line.
			PlayerInput.Touch(90, 382);
			PlayerInput.Release();
			Assert.True(Player.RunUntil(() => mLog.ToString().Contains("[Flurry] STAGEFAIL stage=1"), 8000));
		}
	}
}
