using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using SOLVITIX;
using Xunit;
using Xunit.Abstractions;
namespace Tests
{
	public class ZzH12Scratch : GameTest
	{
		readonly ITestOutputHelper o;
		public ZzH12Scratch(ITestOutputHelper _o) { o = _o; }
		[Fact] public void A() { Run(); }
		[Fact] public void B() { Run(); }
		void Run()
		{
			var sw = new System.IO.StringWriter(); var old = System.Console.Out; System.Console.SetOut(sw);
			Boot();
			bool ms = Player.RunUntil(() => Host.ScreenDump.Windows().Contains("ModeSelect"), 600);
			o.WriteLine("modeselect " + ms + " frame " + Time.frameCount + " state " + WNDMgr.mState);
			Menu.GoGame(6);
			for (int i = 0; i < 10; i++) { Player.RunFrames(50); o.WriteLine(Time.frameCount + " " + string.Join(">", Host.ScreenDump.Windows()) + " state " + WNDMgr.mState + " G " + (Game.Instance != null) + " ts " + Time.timeScale + " bts " + BubbleMgr.TimeScale + " mgr " + (Object.FindObjectOfType<BubbleMgr>()?.IsReady)); }
			System.Console.SetOut(old); foreach (var l in sw.ToString().Split('\n').Where(l => l.Contains("xception") || l.Contains("   at ")).Take(30)) o.WriteLine("LOG " + l);
		}
	}
}
