using UnityEngine.Headless;
using SOLVITIX;
using Xunit;

namespace Tests
{
	public class StartTest : GameTest
	{
		[Fact]
		public void StartRunsAppStartThenWndMgrWithTheLogo()
		{
			Boot();
			Player.RunFrames(50);
			Assert.Equal(WNDMgr.eSTATE.LOGO, WNDMgr.mState);
			Assert.Contains("Logo", Host.ScreenDump.Windows());
		}
	}
}
