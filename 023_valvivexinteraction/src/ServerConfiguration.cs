/*
 * Adapts ConfigHelper's application-settings lookups to IServerConfiguration. Default is one
 * shared instance that callers can use without constructing their own.
 */
using valvivex.interaction.Interfaces;

namespace valvivex.interaction
{
    internal class ServerConfiguration : IServerConfiguration
    {
        internal static IServerConfiguration Default { get; } = new ServerConfiguration();

        public string GetString(string key, string defaultValue = null)
        {
            return ConfigHelper.GetString(key, defaultValue);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return ConfigHelper.GetInt(key, defaultValue);
        }
    }
}
