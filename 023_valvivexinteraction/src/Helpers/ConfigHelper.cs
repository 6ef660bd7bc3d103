/*
 * Reads appSettings values through ConfigurationManager and falls back to the caller's default
 * when a key is absent.
 */
using System;
using System.Configuration;

namespace valvivex.interaction.Helpers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConfigHelper
    {
        public static string LoadString(string fieldName, string defaultValue)
        {
            return ConfigurationManager.AppSettings[fieldName] ?? defaultValue;
        }

        public static bool LoadBool(string fieldName, bool defaultValue)
        {
            string valueInString = ConfigurationManager.AppSettings[fieldName];
            if (Tool.IsNullOrEmpty(valueInString))
            {
                return defaultValue;
            }
            // A non-empty value counts as true only when it is exactly "1", so "true" or "yes"
            // give false.
            return "1".Contains(valueInString);
        }
    }
}
