using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using SOLVITIX;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A stage played from the start, opened as the mode button or the menu opens it (Menu.GoGame -> WNDMgr -> Game),
	/// shot with touches at the launcher (screen x = 360 + 100 * world x, y 180).
	/// </summary>
	public class GameplayTest : GameTest
	{
		const eCOLOR_TYPE R = eCOLOR_TYPE.RED, Y = eCOLOR_TYPE.YELLOW, B = eCOLOR_TYPE.BLUE, Gr = eCOLOR_TYPE.GREEN, P = eCOLOR_TYPE.PURPLE;
		static Game G { get { return Game.Instance; } }
		static BubbleMgr Mgr { get { return Object.FindObjectOfType<BubbleMgr>(); } }
		Bullet mBullet;

		void Play(int _stage, int _mode = 0, int _seed = 5)
		{
			Boot();
			Wait(() => Window("ModeSelect"), 600);
			SOLVITIX.Math.RandSeed(_seed);
			if (_stage == 1) Click("ButtonMode" + _mode);
			else { PlayerData.GameMode = _mode; Menu.GoGame(_stage); }
			Wait(Ready);
			if (_mode == 1) Player.RunFrames(300);	// the opening run-in of turn mode ends
			mBullet = Player.Find("BulletParent/Bullet").GetComponent<Bullet>();
		}

		static bool Ready() { return G != null && Mgr != null && Mgr.IsReady && !G.CANNON.IsLock && Shown("BulletParent/Bullet"); }
		static bool Shown(string _name) { GameObject go = Player.Find(_name); return go != null && go.activeInHierarchy; }
		static void Wait(System.Func<bool> _until, int _max = 3000) { Assert.True(Player.RunUntil(_until, _max)); }
		static bool Window(string _name) { return Host.ScreenDump.Windows().Contains(_name); }

		static List<Bubble> Chain()
		{
			return ((List<Bubble>)typeof(BubbleMgr).GetField("mBubbles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Mgr)).ToList();
		}

		// Paints the chain in two colours other than _c, alternating, so that no run of three stands anywhere.
		static void PaintAround(eCOLOR_TYPE _c)
		{
			var others = new[] { R, Y, Gr, P }.Where(c => c != (eCOLOR_TYPE)((int)_c % 10)).ToArray();
			List<Bubble> chain = Chain();
			for (int i = 0; i < chain.Count; i++) chain[i].SetColor(others[i % 2], others[i % 2]);
		}
		static void Paint(int _from, params eCOLOR_TYPE[] _cs) { for (int i = 0; i < _cs.Length; i++) Mgr.GetLiveBubble(_from + i).SetColor(_cs[i], _cs[i]); }

		// The head-most pair of touching marbles on the lowest row, away from the walls: a shot straight up meets them first.
		static int Lowest()
		{
			List<Bubble> c = Chain();
			var ok = Enumerable.Range(0, c.Count - 1).Where(i => c[i].Z <= 0 && c[i + 1].Z <= 0 && Mathf.Abs(c[i].SELF.position.x) < 2.5f
				&& Mathf.Abs(c[i + 1].SELF.position.x) < 2.5f && Mathf.Abs(c[i].SELF.position.y - c[i + 1].SELF.position.y) < 0.2f).ToList();
			return ok.Count == 0 ? -1 : ok.OrderBy(i => c[i].SELF.position.y + c[i + 1].SELF.position.y).First();
		}
		// Once the chain has slowed from its opening rush to its stage speed.
		static int Target() { Player.RunFrames(120); Wait(() => Lowest() >= 0, 600); return Lowest(); }
		static float MidX(int _i) { return (Mgr.GetLiveBubble(_i).SELF.position.x + Mgr.GetLiveBubble(_i + 1).SELF.position.x) * 0.5f; }

		// Press on the launcher, slide to _x, release there.
		static void Fire(float _x)
		{
			PlayerInput.Touch(360 + 100 * G.CANNON.X, 180);
			PlayerInput.Move(360 + 100 * _x, 180);
			PlayerInput.Release();
		}
		// Fire at _x, then wait for the shot, its matches and roll-backs to settle.
		void Shoot(float _x)
		{
			Fire(_x);
			Player.RunFrames(15);
			Wait(() => mBullet.transform.parent.name == "BulletParent" && !G.CANNON.IsLock && !Mgr.IsBackBubble(), 600);
			Player.RunFrames(30);
		}
		static void Swipe(float _y) { PlayerInput.Drag(360 + 100 * G.CANNON.X, 180, 360 + 100 * G.CANNON.X, _y); PlayerInput.Release(); Player.RunFrames(8); }
		static string HudCount() { Transform t = Player.Find("HUD/Targets").transform; return t.GetChild(t.childCount - 1).Find("Count").GetComponent<TextMesh>().text; }

		[Fact]
		public void StageStartsWithItsTrackBannerChainAndUnlockedCannon()
		{
			Boot();
			Wait(() => Window("ModeSelect"), 600);
			Menu.GoGame(6);
			Wait(() => Shown("StageMission/Panel"));
			// Stage 6 asks for 50 marbles of any colour: the banner shows the stage's three colours, the count on the last.
			Transform banner = Player.Find("StageMission/Panel/Targets").transform;
			Assert.Equal(new[] { "target_icon00", "target_icon01", "target_icon03" },
				Enumerable.Range(0, 3).Select(i => banner.GetChild(i).Find("mTk2dImg").GetComponent<tk2dSprite>().CurrentSprite.name));
			Assert.Equal("x50", banner.GetChild(2).Find("Count").GetComponent<TextMesh>().text);
			Assert.True(G.CANNON.IsLock);
			Wait(Ready);
			Assert.True(Mgr.MAX_WAYPOINT_CNT > 100);
			Assert.True(Chain().Count >= Game.BALANCE_DATA.MARBLE_START_MAKE_COUNT);
			Assert.Equal("50", HudCount());
		}

		[Fact]
		public void SwipeUpSwapsTheLoadedColoursAndAShotJoinsTheChainWhereItHits()
		{
			Play(1);
			G.CANNON.AddMagicColor(eCOLOR_TYPE.RED_MAGIC);
			Bullet next = Player.Find("Cannon/NextBullet").GetComponent<Bullet>();
			eCOLOR_TYPE loaded = mBullet.COLOR, queued = next.COLOR;
			Swipe(400);
			Assert.Equal((queued, loaded), (mBullet.COLOR, next.COLOR));

			Bubble target = Mgr.GetLiveBubble(Target());
			PaintAround(queued);
			Shoot(target.SELF.position.x);
			List<Bubble> chain = Chain();
			int t = chain.IndexOf(target);
			Assert.Contains(queued, chain.Where((b, k) => k == t - 1 || k == t + 1).Select(b => b.COLOR));
			Assert.Equal(0, Game.SCORE);

			// The head is taken (as a meteor takes it) while the next shot slides in: the shot still joins beside its target.
			target = Chain()[Target() + 1];
			eCOLOR_TYPE c = mBullet.COLOR;
			PaintAround(c);
			Fire(target.SELF.position.x);
			Wait(() => mBullet.transform.parent.name != "BulletParent", 20);
			Wait(() => mBullet.transform.parent.name == "BulletParent", 300);
			Mgr.StartRemoveAnim(Mgr.GetLiveBubble(0));
			Player.RunFrames(60);
			chain = Chain();
			t = chain.IndexOf(target);
			Assert.Contains(c, chain.Where((b, k) => k == t - 1 || k == t + 1).Select(b => b.COLOR));
		}

		[Fact]
		public void AMatchScoresClosesTheGapByRollingBackAndFourLoadAMagicMarble()
		{
			Play(6);
			int i = Target();
			eCOLOR_TYPE c = mBullet.COLOR, d = c == R ? Y : R, e = c == Gr || d == Gr ? (c == Y || d == Y ? R : Y) : Gr;
			PaintAround(c);
			Paint(i - 3, e, d, d, c, c, d, d, e);
			Shoot(MidX(i));
			// c c c go (3 x 10), the d pairs roll together and go as a second link: 4 x 10 + combo 30 + seriality 30.
			Assert.Equal(130, Game.SCORE);
			Assert.Equal((eCOLOR_TYPE)((int)d + 10), mBullet.COLOR);
			Assert.Equal("43", HudCount());
			Assert.True(Player.Find("mScoreGauge").GetComponent<tk2dClippedSprite>().ClipRect.width > 0);
		}

		[Theory]
		[InlineData(R), InlineData(Y), InlineData(B), InlineData(Gr), InlineData(P)]
		public void EachMagicMarbleWorksItsMagicOnAMatch(eCOLOR_TYPE _c)
		{
			Play(1, 1);
			PaintAround(_c);
			Paint(3, _c, _c);
			Bubble head = Mgr.GetLiveBubble(0);
			float len = head.MOVE_LEN;
			int n = Chain().Count;
			G.CANNON.AddMagicColor(_c + 10);
			Shoot(MidX(3));
			if (_c == B)
				Assert.True(head.MOVE_LEN < len);	// the chain is pushed back
			else if (_c == Gr)
			{
				// the head marbles are sorted into one block per colour
				List<int> first = Chain().Take(n - 2).Select(b => (int)b.COLOR % 10).ToList();
				Assert.Equal(first.Distinct().Count(), first.Where((c, k) => k == 0 || first[k - 1] != c).Count());
			}
			else
				Assert.True(Game.SCORE > 30);	// more go than the three matched
		}

		void UseItem(int _button) { Swipe(40); Click("Items/ItemButton" + _button); }

		[Fact]
		public void ItemsFromTheSwipeDownMenuRemoveMarblesAndSpendOneOrSellOneForGold()
		{
			foreach (eITEM_TYPE t in new[] { eITEM_TYPE.LOCKON, eITEM_TYPE.BOMB, eITEM_TYPE.METEO }) PlayerData.AddItemCnt(t, 1);
			Play(1);
			Bubble target = Mgr.GetLiveBubble(Target());
			PaintAround(R);
			UseItem(1);
			Vector3 p = target.SELF.position;
			PlayerInput.Touch(360 + 100 * p.x, 640 + 100 * p.y);
			PlayerInput.Release();
			Player.RunFrames(60);
			Assert.Equal(10, Game.SCORE);
			var queue = (List<eCOLOR_TYPE>)typeof(Cannon).GetField("mColorLists", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(G.CANNON);
			List<eCOLOR_TYPE> loaded = queue.ToList();
			UseItem(2);
			for (int k = 0; k < 2; k++)	// a second press while the bomb flies fires nothing more
			{
				PlayerInput.Touch(360, 180);
				PlayerInput.Release();
				Player.RunFrames(2);
			}
			Player.RunFrames(120);
			Assert.True(Game.SCORE > 10);
			Assert.Equal(loaded, queue);
			int score = Game.SCORE;
			UseItem(3);
			Player.RunFrames(200);
			Assert.True(Game.SCORE > score);
			Assert.Equal(new[] { 0, 0, 0 }, new[] { eITEM_TYPE.LOCKON, eITEM_TYPE.BOMB, eITEM_TYPE.METEO }.Select(PlayerData.GetItemCnt));

			// None left: the shop sells three lock-ons for 300 gold; with too little gold it opens the gold shop.
			UseItem(1);
			Assert.True(Window("PopupItemShop"));
			Click("PopupItemShop/ButtonBuy");
			Assert.Equal((700L, 3), (PlayerData.GOLD, PlayerData.GetItemCnt(eITEM_TYPE.LOCKON)));
			Assert.False(Window("PopupItemShop"));
			PlayerData.AddGold(-600);
			Click("Items/ItemButton3");
			Click("PopupItemShop/ButtonBuy");
			Assert.True(Window("PopupShop"));
			Assert.Equal((100L, 0), (PlayerData.GOLD, PlayerData.GetItemCnt(eITEM_TYPE.METEO)));
		}

		[Fact]
		public void MetGoalsAddTheBonusesSaveTheClearAndOfferRetryAndNext()
		{
			Play(1);
			PaintAround(R);
			G.AddScore(500);
			Wait(() => Window("PopupStageClear"));
			// 1,350 for a clear inside a minute (1,500 x 0.9), then 10 for each free slot between the packed chain and the goal.
			int slots = 0, w = 0;
			for (float len = Chain().Count * Bubble.SIZE; len < Mgr.MAX_WAYPOINT_LENGTH; len += Bubble.SIZE)
				if (Mgr.GetPosition(len, ref w).z <= 0) slots++;
			Assert.Equal(500 + 1350 + 10 * slots, Game.SCORE);
			Assert.Equal(Game.SCORE, PlayerData.GetStageScore(0, 1));
			Assert.Equal(1050, PlayerData.GOLD);
			Assert.All(Enumerable.Range(0, 3), k => Assert.Equal(Color.white, Player.Find("PopupStageClear/mImgStars" + k).GetComponent<UnityEngine.UI.Image>().color));

			Click("PopupStageClear/ButtonRetry");
			Wait(Ready);
			Assert.Equal(0, Game.SCORE);
			G.AddScore(500);
			Wait(() => Window("PopupStageClear"));
			Assert.Equal(1050, PlayerData.GOLD);	// the reward is for the first clear only
			Click("PopupStageClear/ButtonNext");
			Wait(Ready);
			Assert.Equal(2, Game.STAGE);
		}

		[Fact]
		public void ClearingStageFifteenAsksForARatingOnce()
		{
			Play(15);
			for (int k = 0; k < 4; k++) G.AddRemoveMissionBubble(eCOLOR_TYPE.FAIRY);
			Wait(() => Window("PopupReview"));
			Assert.True(PlayerData.IsReview);
			Click("PopupReview/ButtonClose");
			Click("PopupStageClear/ButtonRetry");
			Wait(Ready);
			for (int k = 0; k < 4; k++) G.AddRemoveMissionBubble(eCOLOR_TYPE.FAIRY);
			Wait(() => Window("PopupStageClear"));
			Player.RunFrames(5);
			Assert.False(Window("PopupReview"));
			Click("PopupStageClear/ButtonMenu");
			Wait(() => Window("Menu"));
		}

		[Fact]
		public void AtTheGoalAContinueForGoldRollsTheChainBackAndDecliningOffersRetry()
		{
			Play(1);
			Wait(() => Shown("PopupContinue/Canvas/Panel"), 12000);
			Assert.Equal("100", Player.Find("TextNeedGold").GetComponent<UnityEngine.UI.Text>().text);
			Bubble head = Mgr.GetLiveBubble(0);
			float len = head.MOVE_LEN;
			Player.RunFrames(60);
			Click("ButtonContinue");
			Player.RunFrames(120);
			Assert.False(Game.IsGameOver);
			Assert.Equal(900, PlayerData.GOLD);
			Assert.True(head.MOVE_LEN < len - 2);

			Wait(() => Game.IsGameOver, 12000);
			Player.RunFrames(60);
			Click("ButtonClose");
			Wait(() => Shown("PopupGameOver/Canvas/Buttons"), 60);
			Assert.Equal(Game.SCORE.ToString("#,#0"), Player.Find("PopupGameOver/Canvas/Result/TextScore").GetComponent<UnityEngine.UI.Text>().text);
			Click("ButtonRetry");
			Wait(Ready);
			Assert.False(Game.IsGameOver);
		}

		[Fact]
		public void PauseStopsPlayKeepsTheSoundSwitchesAndExitsToTheMenu()
		{
			Play(1);
			Click("ButtonPause");
			Assert.True(Window("PopupPause"));
			Bubble head = Mgr.GetLiveBubble(0);
			float len = head.MOVE_LEN;
			Player.RunFrames(50);
			Assert.Equal(len, head.MOVE_LEN);
			Click("PopupPause/ButtonBGM");
			Click("PopupPause/ButtonFX");
			string save = File.ReadAllText(Path.Combine(DataPath, "savedata"));
			Assert.Contains("\"bgm_on\":false", save);
			Assert.Contains("\"fx_on\":false", save);
			Click("PopupPause/ButtonResume");
			Player.RunFrames(50);
			Assert.True(head.MOVE_LEN > len);

			PlayerInput.Key(KeyCode.Escape);
			Player.RunFrames(3);
			Assert.True(Window("PopupPause"));
			Click("PopupPause/ButtonMenu");
			Wait(() => Window("Menu"));
		}

		[Fact]
		public void TheFirstTutorialWalksItsStepsAndHandsOverThePlay()
		{
			Play(2);
			Wait(() => Game.TutorialStep == 1 && Shown("TutorialGroup"));
			UnityEngine.UI.Text text = Player.Find("TutorialGroup/TextTutorial").GetComponent<UnityEngine.UI.Text>();
			Assert.Equal(TextData.GetText(89), text.text);
			Assert.Equal(0, BubbleMgr.TimeScale);
			Click("ButtonPause");	// on screen, pause does nothing during the tutorial (the back key would end it)
			Assert.Equal((eTUTORIAL_TYPE.MATCH3, 1), (Game.TutorialType, Game.TutorialStep));
			Assert.False(Window("PopupPause"));
			PlayerInput.Touch(360, 180);	// the launcher is held still: the marked pair sits above it
			PlayerInput.Release();
			Wait(() => Game.TutorialStep == 2 && Shown("TutorialGroup"), 300);
			Assert.Equal(TextData.GetText(90), text.text);
			Assert.Equal("27", HudCount());
			Click("Gamma");
			Assert.Equal(eTUTORIAL_TYPE.NONE, Game.TutorialType);
			Assert.Equal(1, BubbleMgr.TimeScale);
		}

		[Fact]
		public void AShotThatClearsTheWholeTrackStillLoadsAColourAndPlayGoesOn()
		{
			Play(1, 0, 8);
			eCOLOR_TYPE c = mBullet.COLOR;
			Assert.Equal(c, Player.Find("Cannon/NextBullet").GetComponent<Bullet>().COLOR);
			int i = Target();
			Fire(MidX(i));
			// Until the shot lands every marble on the track is of its colour: it clears them all, and the
			// reload finds only the colour that the launcher may not hold a third time in a row.
			bool done = System.Threading.Tasks.Task.Run(() =>
			{
				for (int k = 0; k < 100 && Game.SCORE == 0; k++)
				{
					foreach (Bubble b in Mgr.transform.Find("LiveGroup").GetComponentsInChildren<Bubble>()) b.SetColor(c, c);
					Player.RunFrames(1);
				}
				Player.RunFrames(60);
			}).Wait(20000);
			Assert.True(done, "the game froze");
			Assert.True(Game.SCORE >= 100);
			Wait(Ready);
			Assert.NotEqual(eCOLOR_TYPE.NONE, mBullet.COLOR);
			Assert.True(Chain().Count > 0);
		}

		[Theory]
		[InlineData(17), InlineData(69)]
		public void AMarbleNearTheStartIsNotRespawnedWhileTheChainHoldsIt(int _seed)
		{
			// Stage 2 played with seeded dice and shots. Seed 17: near the start, a roll-back match takes the marble
			// next to a sliding shot; the cleared marble must not be queued to spawn again (as a colourless, dead tail).
			// Seed 69: a shot slides in behind a tail at the start; it must not be queued while the slide owns it.
			Play(2, 0, _seed);
			Wait(() => Game.TutorialStep == 1 && Shown("TutorialGroup"));
			PlayerInput.Touch(360, 180);
			PlayerInput.Release();
			Wait(() => Game.TutorialStep == 2 && Shown("TutorialGroup"), 300);
			Click("Gamma");
			System.Random rnd = new System.Random(_seed);
			for (int f = 0; f < 2000; f += 5)
			{
				if (Shown("PopupContinue/Canvas/Panel")) { Player.RunFrames(60); PlayerInput.Click(Player.Find("ButtonContinue")); Player.RunFrames(5); continue; }
				if (f % 25 == 0 && Ready())
				{
					Fire((float)(rnd.NextDouble() * 5 - 2.5));
				}
				Player.RunFrames(5);
				Assert.DoesNotContain(Mgr.GetComponentsInChildren<Bubble>(true), b => b.COLOR == eCOLOR_TYPE.NONE && b.transform.parent.name != "DeadGroup");
				Assert.All(Chain(), b => Assert.Equal("LiveGroup", b.transform.parent.name));
			}
			if (Game.IsStageClear || Game.IsGameOver) return;
			float len = Mgr.GetLiveBubble(0).MOVE_LEN;
			Player.RunFrames(30);
			Assert.NotEqual(len, Mgr.GetLiveBubble(0).MOVE_LEN);
		}

		[Fact]
		public void InTurnModeTheChainMovesOnlyAfterEachShot()
		{
			Play(1, 1);
			Bubble head = Mgr.GetLiveBubble(0);
			float len = head.MOVE_LEN;
			Player.RunFrames(100);
			Assert.Equal(len, head.MOVE_LEN);
			Shoot(3.3f);
			Assert.True(head.MOVE_LEN > len + 0.4f);
			len = head.MOVE_LEN;
			Player.RunFrames(100);
			Assert.Equal(len, head.MOVE_LEN);
		}

		[Theory]
		[InlineData(1, 3, 0.2f, 3), InlineData(1, 3, -0.2f, 4)]
		[InlineData(2, 8, 0f, 8)]	// struck from straight below where the track dips right: ahead, though the marble behind sits higher
		public void AShotJoinsOnTheSideOfTheMarbleItStrikes(int _stage, int _target, float _dx, int _at)
		{
			Play(_stage, 1);
			eCOLOR_TYPE c = mBullet.COLOR;
			PaintAround(c);
			Bubble target = Mgr.GetLiveBubble(_target);
			Shoot(target.SELF.position.x + _dx);
			Assert.Equal(c, Mgr.GetLiveBubble(_at).COLOR);
			Assert.Equal(2 * _target + 1 - _at, Chain().IndexOf(target));
		}

		[Fact]
		public void ConsecutiveMatchesEarnTheComboBonusUntilAShotMatchesNothing()
		{
			Play(1, 1);
			var scores = new List<int>();
			for (int k = 0; k < 4; k++)
			{
				eCOLOR_TYPE c = mBullet.COLOR;
				PaintAround(c);
				if (k != 2) Paint(3, c, c);
				Shoot(MidX(3));
				scores.Add(Game.SCORE);
			}
			Assert.Equal(new[] { 30, 90, 90, 120 }, scores);
		}

		[Theory]
		[InlineData(3, "RED", 15, true), InlineData(3, "RED", 14, false)]
		[InlineData(6, "YELLOW", 50, true), InlineData(6, "RED_MAGIC", 50, false)]
		[InlineData(18, "GREEN_MAGIC", 3, true), InlineData(18, "GREEN", 3, false)]
		[InlineData(10, "RED", 20, false), InlineData(10, "RED,YELLOW", 20, true)]
		[InlineData(8, "FAIRY", 3, true)]
		public void RemovedMarblesCountTowardTheStageGoals(int _stage, string _colors, int _n, bool _clear)
		{
			Play(_stage);
			foreach (string c in _colors.Split(','))
				for (int k = 0; k < _n; k++) G.AddRemoveBubble((eCOLOR_TYPE)System.Enum.Parse(typeof(eCOLOR_TYPE), c));
			Player.RunFrames(5);
			Assert.Equal(_clear, Game.IsStageClear);
		}
	}
}
