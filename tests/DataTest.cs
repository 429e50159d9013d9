/*
 * Checks that the game's loaders read the shipped data. A headless boot must reach the mode-select
 * window without logging a missing text or an exception, and the tables must then hold known
 * values. Further tests cover star thresholds, the day-of-week gift, text language, a save round
 * trip, padding of an older save and CSV row parsing, each starting from the fresh save folder
 * that GameTest sets up.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Headless;
using SOLVITIX;
using Xunit;

namespace Tests
{
	/// <summary>The tables, texts and the save, through the game's own loaders.</summary>
	public class DataTest : GameTest
	{
		[Fact]
		public void BootLoadsTheTablesWithTheFilesValuesAndNoDataError()
		{
			// Console output is captured so the boot log can be searched for errors afterwards.
			// The finally restores it even when the boot assertion fails; otherwise later tests
			// would keep writing into this writer.
			StringWriter log = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(log);
			try
			{
				Boot();
				Assert.True(Player.RunUntil(() => Host.ScreenDump.Windows().Contains("ModeSelect"), 400));
			}
			finally { Console.SetOut(stdout); }
			Assert.DoesNotContain("no text", log.ToString());
			Assert.DoesNotContain("Exception", log.ToString());

			Assert.Equal(0.4f, BalanceData.GetValue(eBALANCE_TYPE.MARBLE_MOVE_SPD));
			Assert.Equal(1000, PlayerData.GOLD); // a fresh save starts with START_GOLD
			StageData stage = StageData.Get(0, 8);
			Assert.Equal(4, stage.STAGE_ID);
			Assert.Equal(new[] { eMISSION_TYPE.FAIRY, eMISSION_TYPE.TERM }, StageData.GetMissionDatas(stage).ConvertAll(m => m.type).ToArray());
			Assert.Equal(15, StageData.GetMissionDatas(stage)[1].param);
			Assert.Equal(20, StageData.MAX_CNT);
			Assert.Equal(500, ItemData.Get(eITEM_TYPE.METEO).ITEM_PRICE);
			Assert.Equal(0, IAPData.Get(0).IAP_PRICE);
			Assert.Equal(100, IAPData.FREE_BONUS_NUM);
			Assert.Equal(new[] { "gold_1000", "gold_3300", "gold_6000", "gold_15000" }, IAPData.GetPIDs().ToArray());
			Assert.Equal("Sound/fx_marble_fire", SoundData.GetPath(eSOUND_TYPE.FX_MARBLE_FIRE));
		}

		/// <summary>
		/// The thresholds are inclusive: 499 earns no star, exactly 500 earns one, and 1500 earns
		/// all three.
		/// </summary>
		[Theory]
		[InlineData(499, 0), InlineData(500, 1), InlineData(1000, 2), InlineData(1500, 3)]
		public void StarsFollowTheStageScoreThresholds(int _score, int _stars)
		{
			// Stage 1: STAR1..3_SCORE = 500, 1000, 1500.
			Assert.Equal(_stars, StageData.GetStar(0, 1, _score));
		}

		[Fact]
		public void DailyGiftIsTheRowOfTodaysDayOfWeekSundayFirst()
		{
			// Indexed by DayOfWeek, where Sunday is 0, so rows[0] is Sunday's 300 gold and rows[6]
			// is Saturday's meteor.
			var rows = new[] { (eGIFT_TYPE.GOLD, 300), (eGIFT_TYPE.GOLD, 100), (eGIFT_TYPE.LOCKON, 1), (eGIFT_TYPE.GOLD, 150),
				(eGIFT_TYPE.BOMB, 1), (eGIFT_TYPE.GOLD, 200), (eGIFT_TYPE.METEO, 1) };
			int cnt = 0;
			// GetToday and DateTime.Today each read the date, so waiting out a midnight that is
			// near keeps both reads on the same day.
			KeepClearOfMidnight(10);
			eGIFT_TYPE type = DailyGiftData.GetToday(ref cnt);
			Assert.Equal(rows[(int)DateTime.Today.DayOfWeek], (type, cnt));
		}

		[Fact]
		public void TextsFollowThePlayersLanguage()
		{
			PlayerData.LANGUAGE = eLANGUAGE_TYPE.ko;
			TextData.Load(PlayerData.LANGUAGE);
			Assert.Equal("골드", TextData.GetText(82));
			PlayerData.LANGUAGE = eLANGUAGE_TYPE.en;
			TextData.Load(PlayerData.LANGUAGE);
			Assert.Equal("Gold", TextData.GetText(82));
			// A quoted cell keeps its comma.
			Assert.Equal("Your daily gift is waiting, come back and play!", TextData.GetText(14));
		}

		[Fact]
		public void SaveThenLoadKeepsTheProgressAndSettings()
		{
			// Added to the fresh save's 1000 gold this gives the 1234 that the load must bring
			// back.
			PlayerData.AddGold(234);
			PlayerData.SetStageScore(0, 3, 1200);
			PlayerData.SetStageScore(1, 20, 800);
			PlayerData.AddItemCnt(eITEM_TYPE.BOMB, 2);
			PlayerData.LANGUAGE = eLANGUAGE_TYPE.ja;
			PlayerData.BGM = false;
			PlayerData.FX = false;
			PlayerData.SetAchievement(eACHIEVEMENT_TYPE.MATCH4, 7);
			PlayerData.Save();

			PlayerData.Load();
			Assert.Equal(1234, PlayerData.GOLD);
			Assert.Equal(1200, PlayerData.GetStageScore(0, 3));
			Assert.Equal(800, PlayerData.GetStageScore(1, 20));
			Assert.Equal(2, PlayerData.GetItemCnt(eITEM_TYPE.BOMB));
			Assert.Equal(eLANGUAGE_TYPE.ja, PlayerData.LANGUAGE);
			Assert.False(PlayerData.BGM || PlayerData.FX);
			Assert.Equal(7, PlayerData.GetAchievement(eACHIEVEMENT_TYPE.MATCH4));
		}

		[Fact]
		public void AnOlderSaveWithShorterArraysLoadsPadded()
		{
			// The file is written directly, with arrays shorter than the current save's and no
			// scores_turn field at all.
			File.WriteAllText(Path.Combine(DataPath, PlayerData.FILE_NAME),
				"{\"gold\":777,\"language\":1,\"item_cnts\":[0,5],\"scores\":[300,200],\"achievements\":[4]}");
			PlayerData.Load();

			// GetString gives the loaded save as JSON; parsing it back exposes the raw arrays and
			// their lengths.
			PlayerData.Data data = JsonUtility.FromJson<PlayerData.Data>(PlayerData.GetString());
			Assert.Equal(777, data.gold);
			// Missing entries are filled with zeros up to the current sizes: four item counts,
			// 1000 scores and turn scores, and one achievement per type. Values already present
			// keep their places.
			Assert.Equal(new[] { 0, 5, 0, 0 }, data.item_cnts);
			Assert.Equal((1000, 200, 0), (data.scores.Length, data.scores[1], data.scores[2]));
			Assert.Equal(1000, data.scores_turn.Length);
			Assert.Equal(((int)eACHIEVEMENT_TYPE.MAX, 4), (data.achievements.Length, data.achievements[0]));
		}

		/// <summary>
		/// The cases are a quoted cell that keeps its comma, CRLF endings with a final newline, an
		/// extra blank last line, and a header with no rows.
		/// </summary>
		[Theory]
		[InlineData("SOUND_ID,PATH\n1,a\n2,\"b, c\"", 2, "b, c")]
		[InlineData("SOUND_ID,PATH\r\n1,a\r\n2,b\r\n", 2, "b")]
		[InlineData("SOUND_ID,PATH\n1,a\n2,b\n\n", 2, "b")]
		[InlineData("SOUND_ID,PATH", 0, null)]
		public void CsvRowsSkipTheHeaderKeepQuotedCommasAndIgnoreABlankLastLine(string _text, int _rows, string _lastPath)
		{
			var list = CSVReader.MakeList<SoundData.Data>(_text, 1);
			Assert.Equal(_rows, list.Count);
			// Rows carry ids 1 and 2 in order, so the last row's SOUND_ID equals the row count.
			if (_rows > 0)
				Assert.Equal((_rows, _lastPath), (list[_rows - 1].SOUND_ID, list[_rows - 1].PATH));
		}
	}
}
