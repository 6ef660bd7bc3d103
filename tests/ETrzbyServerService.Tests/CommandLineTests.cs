// 019's hand-run switches, run as a user runs them (mono bin/ETrzbyServerService.exe ..., under the test's X display).
// The -debug run that hosts the web service is exercised by tests/ETrzbyServer.Tests.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ETrzbyServerService.Tests
{
    public class CommandLineTests
    {
        static Process Start(string arguments)
        {
            string exe = null;
            for (var dir = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(CommandLineTests).Assembly.CodeBase).LocalPath)); dir != null && exe == null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Backend.sln")))
                    exe = Path.Combine(dir.FullName, "bin", "ETrzbyServerService.exe");
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        }

        static int Run(string arguments)
        {
            using (var process = Start(arguments))
            {
                Assert.True(process.WaitForExit(60000), "no exit: " + arguments);
                return process.ExitCode;
            }
        }

        [Theory]
        [InlineData("-install -quiet")]
        [InlineData("/u /q")]
        public void InstallAndUninstall_FailWithoutTheServiceControlManager_GivingTheHResult(string arguments)
        {
            // the exit code is the failure's HRESULT (Linux keeps its low byte); success would be 0
            Assert.NotEqual(0, Run(arguments));
        }

        [Fact]
        public void UnknownSwitch_WhenQuiet_ExitsWithInvalidArgument()
        {
            Assert.Equal(unchecked((int)0x80070057) & 0xFF, Run("-x -q") & 0xFF);
        }

        [Fact]
        public void NoSwitch_ShowsTheUsageBox_AndWaitsForIt()
        {
            using (var process = Start(""))
            {
                Assert.False(process.WaitForExit(5000));
                process.Kill();
            }
        }
    }
}
