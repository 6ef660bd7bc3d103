// Runs the program as a user does (under the README's xvfb-run); a window that holds it open is then closed by ending it.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALVIVEXBrowserLoader.Tests
{
    public class LoaderTests
    {
        static readonly string Dir = Path.GetDirectoryName(typeof(LoaderTests).Assembly.Location);

        // Starts the loader and gives back whether a window held the program open for a while and what it traced.
        static (bool waited, string output) Run(string args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "VALVIVEXBrowserLoader.exe") + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Dir,
            };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var errors = process.StandardError.ReadToEndAsync();
                bool waited = !process.WaitForExit(4000);
                if (waited)
                    process.Kill();
                process.WaitForExit();
                return (waited, output.Result + errors.Result);
            }
        }

        [Fact]
        public void OpensTheBrowserWindowForTheConfigFile()
        {
            string config = Path.Combine(Dir, "config.xml");
            File.WriteAllText(config, "<browser><startPage>http://127.0.0.1:1/start</startPage></browser>");
            var run = Run("-path" + config);
            Assert.True(run.waited);
            Assert.DoesNotContain("Exception", run.output);
            Assert.Contains("Program.Main", run.output);
        }

        [Fact]
        public void AnUnreadableConfigFileGivesTheErrorBox()
        {
            var run = Run("-path" + Path.Combine(Dir, "no-such-config.xml"));
            Assert.True(run.waited);
            Assert.Contains("Could not find file", run.output);
        }

        [Fact]
        public void WithoutPathTheMissingStartPageIsLogged()
        {
            var run = Run("");
            Assert.Contains("Není zadána výchozí stránka pro zobrazení.", run.output);
        }
    }
}
