using System;
using System.IO;
using System.Linq;
using Galnobex.Tools.logger;
using Xunit;

namespace Galnobex.Tests
{
    [Collection("Galnobex")]
    public class LoggerTests
    {
        readonly Fixture fixture;

        public LoggerTests(Fixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Exception_logs_the_method_that_caught_it()
        {
            Logger.Exception(new InvalidOperationException("logged by its catcher"));

            var log = Directory.GetFiles(fixture.LogDirectory, "Galnobex_*.log").Select(File.ReadAllText).Single(t => t.Contains("logged by its catcher"));
            Assert.Contains("Method name:\t" + nameof(LoggerTests) + "." + nameof(Exception_logs_the_method_that_caught_it) + "(", log);
        }
    }
}
