/*
 * Reads appSettings values from the application configuration, matching key names without regard
 * to case.
 */
using System;
using System.Configuration;

namespace valvivex.interaction
{
    class ConfigHelper
    {
        // ak neexistuje, vráti defaultValue
        public static string GetString(string keyName, string defaultValue = null)
        {
            var appSettings = System.Configuration.ConfigurationManager.AppSettings;
            // Scans every key and returns the first case-insensitive match. keyName must not be
            // null, or ToLower throws.
            foreach (var key in appSettings.AllKeys)
                if (keyName.ToLower() == key.ToLower())
                    return appSettings[key];

            return defaultValue;
        }

        // ak neexistuje, vráti defaultValue
        public static int GetInt(string keyName, int defaultValue)
        {
            int value = defaultValue;
            var stringValue = GetString(keyName, null);
            // Missing or non-integer values fall back to the default. For example, "15" gives 15,
            // but "abc" gives defaultValue.
            if (stringValue != null && int.TryParse(stringValue, out var intvalue))
                value = intvalue;
            return value;
        }
    }
}
