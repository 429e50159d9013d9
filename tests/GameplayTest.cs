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
	/// Issue 5: a stage played from the start, opened as the mode button or the menu opens it (Menu.GoGame -> WNDMgr -> Game),
	/// shot with touches at the launcher (screen x = 360 + 100 * world x, y 180).
	/// </summary>
	public class GameplayTest : GameTest, System.IDisposable
	{
		const eCOLOR_TYPE R = eCOLOR_TYPE.RED, Y = eCOLOR_TYPE.YELLOW, B = eCOLOR_TYPE.BLUE, Gr = eCOLOR_TYPE.GREEN, P = eCOLOR_TYPE.PURPLE;
		static Game G { get { return Game.Instance; } }
		static BubbleMgr Mgr { get { return Object.FindObjectOfType<BubbleMgr>(); } }
		Bullet mBullet;

		void Play(int _stage, int _mode = 0)
		{
			Boot();
			Assert.True(Player.RunUntil(() => Host.ScreenDump.Windows().Contains("ModeSelect"), 600));
			SOLVITIX.Math.RandSeed(5);
			if (_stage == 1) Click("ButtonMode" + _mode);
			else { PlayerData.GameMode = _mode; Menu.GoGame(_stage); }
			Assert.True(Player.RunUntil(Ready, 3000));
			mBullet = Player.Find("BulletParent/Bullet").GetComponent<Bullet>();
		}

		// The game keeps effect pools and tables in statics that its objects free on destroy: end as quitting the app does.
		public new void Dispose()
		{
			foreach (GameObject root in Player.Roots.ToList()) Object.DestroyImmediate(root);
			base.Dispose();
		}

		static bool Ready() { return G != null && Mgr != null && Mgr.IsReady && !G.CANNON.IsLock; }
		static void Click(string _path) { Assert.True(PlayerInput.Click(Player.Find(_path)), _path); Player.RunFrames(2); }
		static bool Shown(string _name) { GameObject go = Player.Find(_name); return go != null && go.activeInHierarchy; }
		static int Frames(System.Func<bool> _until, int _max = 3000) { int f = Time.frameCount; Assert.True(Player.RunUntil(_until, _max)); return Time.frameCount - f; }

		static List<Bubble> Chain()
		{
			int n = Mgr.transform.Find("LiveGroup").childCount;
			return Enumerable.Range(0, n).Select(i => Mgr.GetLiveBubble(i)).ToList();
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
		static int Target() { Player.RunFrames(120); Frames(() => Lowest() >= 0, 600); return Lowest(); }
		static float MidX(int _i) { return (Mgr.GetLiveBubble(_i).SELF.position.x + Mgr.GetLiveBubble(_i + 1).SELF.position.x) * 0.5f; }

		// Press on the launcher, slide to _x, release there; then wait for the shot, its matches and roll-backs to settle.
		void Shoot(float _x)
		{
			PlayerInput.Touch(360 + 100 * G.CANNON.X, 180);
			PlayerInput.Move(360 + 100 * _x, 180);
			PlayerInput.Release();
			Player.RunFrames(15);
			Frames(() => mBullet.transform.parent.name == "BulletParent" && !G.CANNON.IsLock && !Mgr.IsBackBubble(), 600);
			Player.RunFrames(30);
		}
		static void Swipe(float _y) { PlayerInput.Drag(360 + 100 * G.CANNON.X, 180, 360 + 100 * G.CANNON.X, _y); PlayerInput.Release(); Player.RunFrames(8); }
		static string HudCount() { Transform t = Player.Find("HUD/Targets").transform; return t.GetChild(t.childCount - 1).Find("Count").GetComponent<TextMesh>().text; }

		[Fact]
		public void StageStartsWithItsTrackBannerChainAndUnlockedCannon()
		{
			Boot();
			Player.RunUntil(() => Host.ScreenDump.Windows().Contains("ModeSelect"), 600);
			Menu.GoGame(6);
			Frames(() => Shown("StageMission/Panel"));
			// Stage 6 asks for 50 marbles of any colour: the banner shows the stage's three colours, the count on the last.
			Transform banner = Player.Find("StageMission/Panel/Targets").transform;
			Assert.Equal(new[] { "target_icon00", "target_icon01", "target_icon03" },
				Enumerable.Range(0, 3).Select(i => banner.GetChild(i).Find("mTk2dImg").GetComponent<tk2dSprite>().CurrentSprite.name));
			Assert.Equal("x50", banner.GetChild(2).Find("Count").GetComponent<TextMesh>().text);
			Assert.True(G.CANNON.IsLock);
			Frames(Ready);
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
	}
}
