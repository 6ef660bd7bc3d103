/*
 * The module's built-in defaults, overridden by the appSettings of its own configuration file
 * (ETrzby.dll.config beside the assembly) under the keys "<group>_<name>", e.g. Common_AutoResolveExceptions.
 */
using System;
using System.Configuration;
using System.Reflection;

namespace ETrzby.Configuration
{
    internal sealed class Defaults
    {
        private static readonly Lazy<Defaults> _instance = new Lazy<Defaults>(() => new Defaults());

        public static Defaults Instance => _instance.Value;

        public CommonDefaults Common { get; }

        private Defaults()
        {
            KeyValueConfigurationCollection settings = null;
            try
            {
                settings = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location).AppSettings.Settings;
            }
            catch (ConfigurationErrorsException) { }
            Common = new CommonDefaults(name => settings?["Common_" + name]?.Value);
        }
    }
}
