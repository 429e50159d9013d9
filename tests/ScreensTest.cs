/*
 * Plays the game from boot through the terms, logo, mode select and menu, checking the open
 * windows from Host.ScreenDump and the dumped screen text. WaitFor polls up to 600 frames until
 * the open windows match an expected list exactly and in order. Key and Tap send input and then
 * advance frames, so the game reacts before the next check. Tests set PlayerPrefs and PlayerData
 * before Boot or BootToMenu so the start reads those values.
 */
using System;
using System.Linq;
using SOLVITIX;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

namespace Tests
{
	/// <summary>Boot, terms, logo, mode select and the menu, played from the start.</summary>
	public class ScreensTest : GameTest
	{
		static string[] Windows() { return Host.ScreenDump.Windows().ToArray(); }

		static void WaitFor(params string[] _windows)
		{
			// When the wait times out, the failure message shows the window chain at that moment,
			// joined by " > ".
			Assert.True(Player.RunUntil(() => Windows().SequenceEqual(_windows), 600), string.Join(" > ", Windows()));
		}

		static void Key(KeyCode _key) { PlayerInput.Key(_key); Player.RunFrames(20); }

		// A touch and release where the object shows on the screen.
		static void Tap(Transform _t)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(_t.position);
			PlayerInput.Touch(p.x, p.y);
			PlayerInput.Release();
			Player.RunFrames(3);
		}

		/// <summary>
		/// First throws when no scroll item has that stage, so a missing cell fails loudly.
		/// </summary>
		static Transform Cell(int _stage)
		{
			return UnityEngine.Object.FindObjectsOfType<StageScrollItem>().First(c => c.Stage == _stage).transform;
		}

		/// <summary>
		/// Only a Korean player who has not accepted is sent to the terms; acceptance or another
		/// language goes straight to the logo.
		/// </summary>
		[Theory]
		[InlineData(SystemLanguage.Korean, 0, "TermsUse")]
		[InlineData(SystemLanguage.Korean, 1, "Logo")]
		[InlineData(SystemLanguage.English, 0, "Logo")]
		public void StartSendsAFirstTimeKoreanPlayerToTheTermsOthersToTheLogo(SystemLanguage _lang, int _accepted, string _first)
		{
			PlayerPrefs.SetInt("terms_use", _accepted);
			Boot(_lang);
			WaitFor(_first);
		}

		[Fact]
		public void TermsNeedBothBoxesTickedThenStoreAndGoToTheLogo()
		{
			Boot(SystemLanguage.Korean);
			WaitFor("TermsUse");
			Click("ButtonCheck0");
			// Two clicks leave box 0 unticked, so the screen must stay on the terms with nothing
			// stored.
			Click("ButtonCheck0");	// unticked again
			Click("ButtonCheck1");
			Player.RunFrames(20);
			Assert.Equal(new[] { "TermsUse" }, Windows());
			Assert.Equal(0, PlayerPrefs.GetInt("terms_use", 0));

			Click("ButtonCheck0");
			// Acceptance is stored as soon as both boxes are ticked, before the logo appears.
			Assert.Equal(1, PlayerPrefs.GetInt("terms_use", 0));
			WaitFor("Logo");
		}

		[Fact]
		public void BackOnTheTermsQuits()
		{
			Boot(SystemLanguage.Korean);
			WaitFor("TermsUse");
			Key(KeyCode.Escape);
			Assert.True(Player.QuitRequested);
		}

		[Theory]
		[InlineData(false, "ModeSelect")]
		[InlineData(true, "Menu")]
		public void LogoStaysFourSecondsThenModeSelectTheFirstTimeAndTheMenuAfter(bool _modeChosen, string _next)
		{
			PlayerData.IsGameModeSelect = _modeChosen;
			Boot();
			WaitFor("Logo");
			int start = Time.frameCount;
			Assert.True(Player.RunUntil(() => Windows().FirstOrDefault() == _next, 600));
			// The frames counted from the logo's first appearance to the next window must fall
			// between 200 and 210.
			Assert.InRange(Time.frameCount - start, 200, 210);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ModeSelectStartsStageOneWhenThereAreNoStarsElseOpensTheMenu(bool _hasStars)
		{
			// Without stars, mode select starts stage 1 of the chosen mode; with one scored stage
			// it goes to the menu.
			if (_hasStars) PlayerData.SetStageScore(0, 1, 3000);
			Boot();
			WaitFor("ModeSelect");
			Click("ButtonMode1");
			Assert.Equal(1, PlayerData.GameMode);
			Assert.True(PlayerData.IsGameModeSelect);
			if (_hasStars)
				Assert.True(Player.RunUntil(() => Windows().FirstOrDefault() == "Menu", 600));
			else
			{
				WaitFor("Game");
				Assert.Equal((1, 1), (Game.MODE, Game.STAGE));
			}
		}

		[Fact]
		public void MenuListsTheStagesScrollsSwitchesModesAndOpensOnlyAnOpenStage()
		{
			PlayerData.SetStageScore(0, 1, 3000);
			BootToMenu();
			// The cell count rounds MAX_CNT up to a multiple of 20; for example, 45 stages gives
			// (45 + 19) / 20 * 20 = 60 cells.
			Assert.Equal((StageData.MAX_CNT + 19) / 20 * 20, UnityEngine.Object.FindObjectsOfType<StageScrollItem>().Length);
			string screen = Screen();
			Assert.Contains("Gold: number " + PlayerData.GOLD, screen);
			// Cell00 is stage 1: played, it shows 3 stars; stage 2 pulses as the current stage,
			// and stage 3 is dimmed.
			Assert.Contains("Cell00: number 1 stars 3/3", screen);
			Assert.Contains("Cell01: number 2 pulsing", screen);
			Assert.Contains("Cell02: number 3 dimmed", screen);

			Click("ButtonMode1");	// the turn list: nothing played there yet
			Assert.Contains("Cell00: number 1 pulsing", Screen());
			Click("ButtonMode0");
			Assert.Contains("Cell01: number 2 pulsing", Screen());

			float y = Cell(1).position.y;
			PlayerInput.Drag(360, 150, 360, 400);
			PlayerInput.Release();
			Player.RunFrames(60);
			// Dragging up moves the cells up; the drag back and 150 frames must restore the first
			// position to three decimals.
			Assert.True(Cell(1).position.y > y + 1f);
			PlayerInput.Drag(360, 400, 360, 100);
			PlayerInput.Release();
			Player.RunFrames(150);
			Assert.Equal(y, Cell(1).position.y, 3);

			// Stage 3 is dimmed, so tapping it keeps the menu alone; stage 2 then opens a game in
			// mode 0.
			Tap(Cell(3));
			Player.RunFrames(60);
			Assert.Equal(new[] { "Menu" }, Windows());
			Tap(Cell(2));
			WaitFor("Game");
			Assert.Equal((0, 2), (Game.MODE, Game.STAGE));
		}

		[Fact]
		public void StageOneOpensWithNoStageBeforeIt()
		{
			BootToMenu();
			Assert.DoesNotContain("number 1 dimmed", Screen());
			Tap(Cell(1));
			Assert.True(Player.RunUntil(() => WNDMgr.mState == WNDMgr.eSTATE.GAME, 150));
		}

		[Fact]
		public void WithEveryStagePlayedTheLastStageIsTheCurrentOne()
		{
			for (int stage = 1; stage <= StageData.MAX_CNT; stage++)
				PlayerData.SetStageScore(0, stage, 3000);
			BootToMenu();
			Assert.Contains("number " + StageData.MAX_CNT + " pulsing stars 3/3", Screen());
		}

		[Fact]
		public void TheFirstMenuOfADayGivesTodaysGiftAndShowsItTheSameDayAgainNothing()
		{
			KeepClearOfMidnight(60);	// both starts on the day whose gift is read first
			int cnt = 0;
			eGIFT_TYPE type = DailyGiftData.GetToday(ref cnt);
			// Gold gift types read gold; any other type is looked up by name as an item, so
			// Enum.Parse throws if an eITEM_TYPE with that name is missing.
			Func<long> have = () => type == eGIFT_TYPE.GOLD ? PlayerData.GOLD : PlayerData.GetItemCnt((eITEM_TYPE)Enum.Parse(typeof(eITEM_TYPE), type.ToString()));
			long before = have();
			BootToMenu(false);
			WaitFor("Menu", "PopupDailyBonus");
			Assert.Contains("TextItemNum: text \"x" + cnt + "\"", Screen());
			Assert.Equal(before + cnt, have());
			Click("ButtonOk");
			WaitFor("Menu");
			Assert.Contains("Gold: number " + PlayerData.GOLD, Screen());
			Key(KeyCode.Escape);	// the menu takes input again
			WaitFor("Menu", "PopupExit");

			// Resetting and reloading from DataPath keeps the stored login time, so the second
			// start sees it is the same day.
			Player.Reset(DataPath);	// a second start the same day
			PlayerData.Load();
			BootToMenu(false);
			Player.RunFrames(60);
			Assert.Equal(new[] { "Menu" }, Windows());
			Assert.Equal(before + cnt, have());
		}

		[Theory]
		[InlineData(-1, true)]			// yesterday 23:59: a new calendar day, though not 24 hours ago
		[InlineData(2 * 1440, false)]	// a later date (the clock went back)
		public void TheDailyGiftComesOncePerCalendarDay(int _minutesFromMidnight, bool _gift)
		{
			// LOGIN_TIME holds ticks; one minute before today's midnight is a new day, and a login
			// two days ahead gives no gift.
			PlayerData.LOGIN_TIME = DateTime.Today.AddMinutes(_minutesFromMidnight).Ticks;
			BootToMenu(false);
			Assert.Equal(_gift, Windows().Contains("PopupDailyBonus"));
		}

		[Fact]
		public void BackInTheMenuAsksToQuitAndTheHelpBannerOpensTheHelp()
		{
			BootToMenu();
			Tap(Player.Find("Menu/ScrollPanel/Content/HelpBanner").transform);
			WaitFor("Menu", "PopupHelp");
			Assert.Equal(17, Player.Find("PopupHelp").GetComponentsInChildren<HelpItem>().Length);
			string screen = Screen();
			// Ids 65 to 81 give 17 texts, one per help item; each must appear on screen up to and
			// including its first ']'.
			for (int id = 65; id <= 81; id++)
				Assert.Contains(TextData.GetText(id).Substring(0, TextData.GetText(id).IndexOf(']') + 1), screen);
			Key(KeyCode.Escape);
			WaitFor("Menu");

			Key(KeyCode.Escape);
			WaitFor("Menu", "PopupExit");
			Key(KeyCode.Escape);
			WaitFor("Menu");
			// Back opens the exit popup again, and Yes requests quit.
			Key(KeyCode.Escape);
			Click("ButtonYes");
			Assert.True(Player.QuitRequested);
		}

		[Fact]
		public void BackClosesTheTopPopupFirst()
		{
			BootToMenu();
			Click("ButtonSetting");
			Click("ButtonHelp");
			WaitFor("Menu", "PopupSetting", "PopupHelp");
			Key(KeyCode.Escape);
			WaitFor("Menu", "PopupSetting");
			Assert.True(Player.Find("PopupSetting").GetComponent<PopupSetting>().enabled);
			Key(KeyCode.Escape);
			WaitFor("Menu");
			// The menu's z must be back at 0 once every popup is closed.
			Assert.Equal(0f, Player.Find("Menu").transform.position.z);
		}
	}
}
