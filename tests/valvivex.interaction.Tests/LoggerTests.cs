using System;
using System.Runtime.CompilerServices;
using valvivex.interaction.logger;
using Xunit;

namespace valvivex.interaction.Tests
{
    public class LoggerTests
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Fails() => throw new InvalidOperationException("failed");

        [Fact]
        public void Exception_thrown_on_keeps_where_it_was_thrown()
        {
            Logger.ShowErrorRequested = false;
            try
            {
                var e = Assert.Throws<InvalidOperationException>(() =>
                {
                    try { Fails(); }
                    catch (Exception exc) { Logger.Exception(exc, true); }
                });
                Assert.True(e.StackTrace.Contains(nameof(Fails)), e.StackTrace);
            }
            finally
            {
                Logger.ShowErrorRequested = true;
            }
        }
    }
}
