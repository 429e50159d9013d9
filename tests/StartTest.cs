/*
 * Runs Host.Program.Main on scripted stdin (wait, screen, quit) with stdout captured, checking the
 * exit code, the logo state and the printed window line.
 */
using System;
using System.IO;
using SOLVITIX;
using Xunit;

namespace Tests
{
	/// <summary>The start (host/Program) fed typed commands, as the README runs it.</summary>
	public class StartTest : GameTest
	{
		[Fact]
		public void StartRunsAppStartThenWndMgrAndPrintsTheScreen()
		{
			TextReader stdin = Console.In;
			TextWriter stdout = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetIn(new StringReader("wait 50\nscreen\nquit\n"));
			Console.SetOut(output);
			// Restored in finally so a failing Main cannot leave later tests on the scripted
			// input.
			try { Assert.Equal(0, Host.Program.Main(new[] { "--data", DataPath })); }
			finally { Console.SetIn(stdin); Console.SetOut(stdout); }
			Assert.Equal(WNDMgr.eSTATE.LOGO, WNDMgr.mState);
			Assert.Contains("windows: Logo\n", output.ToString().Replace("\r", ""));
		}
	}
}
