using System;
using System.IO;
using System.Reflection;
using Galnobex.Tools.logger;
using LoopbackServers;
using Xunit;

namespace Galnobex.Tests
{
    /// <summary>
    /// The stand-ins (DPGW token on 18443, interaction service on 18444) and the log settings of the module.
    /// The test process's configuration holds no Galnobex_logger section, so the values that section would give
    /// (DirectoryLogs, SizeOneLog, CompressUnusedLogs) are set before anything logs.
    /// </summary>
    public class Fixture : IDisposable
    {
        public const int TokenPort = 18443, InteractionPort = 18444;
        public readonly string LogDirectory = Path.Combine(Path.GetTempPath(), "galnobex-logs-" + Guid.NewGuid().ToString("N"));
        readonly ILoopbackService token = new DpgwTokenService(), interaction = new InteractionService();

        public Fixture()
        {
            Set("PathLog", LogDirectory + "/");
            Set("SizeMbOneLog", 1);
            Set("CompressLog", false);
            token.Start(TokenPort);
            interaction.Start(InteractionPort);
        }

        static void Set(string property, object value) =>
            typeof(LoggerSettings).GetProperty(property).SetValue(LoggerSettings.Settings, value);

        public void Dispose()
        {
            token.Stop();
            interaction.Stop();
            try { Directory.Delete(LogDirectory, true); }
            catch (IOException) { }
        }
    }

    [CollectionDefinition("Galnobex")]
    public class GalnobexCollection : ICollectionFixture<Fixture> { }
}
