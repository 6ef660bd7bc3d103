/*
 * Reads typed values from the application's appSettings, falling back to caller defaults when a
 * key is absent or cannot be parsed.
 */
using valvivex.lib;
using valvivex.lib.Support;
using System;
using System.Collections.Concurrent;
using System.Configuration;

namespace valvivex.eNeschopenka.UI.Tools.Helpers
{
  using logger;

  #region ConfigurationHelper
  [System.Runtime.InteropServices.ComVisible(false)]
  class ConfigurationHelper
  {
    #region Method Load...

    public static string LoadString(string key, string defaultValue = null)
    {
      var result = ConfigurationHelper.ReadKey(key, defaultValue);

      return result;
    }


    #endregion

    #region Method Read...

    public static string ReadKey(string key, string defaultValue = null)
    {
      string result = null;
      // A missing key yields the default, but any exception yields null rather than the default.
      try { result = ConfigurationManager.AppSettings[key] ?? defaultValue; }
      catch { result = null; }

      return result;
    }

    public static bool ReadBool(string key, bool defaultValue)
    {
      var s = ConfigurationManager.AppSettings[key];
      if (s.IsNotNullOrEmpty())        
      {
        // Only "1" or "true" in any letter case counts as true; a non-empty "yes" returns false,
        // not the default.
        return s == "1" || String.Equals(s, Boolean.TrueString, StringComparison.OrdinalIgnoreCase);
      }
      return defaultValue;
    }

    internal static int ReadInt(string key, int defaultValue)
    {
      int result;
      // TryParse fails on null or non-numeric text: "12" gives 12, but "abc" gives the default.
      if (!Int32.TryParse(ConfigurationManager.AppSettings[key], out result))
        result = defaultValue;

      return result;
    }

    #endregion
  }
  #endregion
}
