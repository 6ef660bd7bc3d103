/*
 * Extension wrappers over string.IsNullOrEmpty that can be called directly on a null string
 * reference without throwing.
 */
namespace valvivex.eNeschopenka.UI.Tools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    static class Helper
    {
      internal static bool IsNullOrEmpty(this string value)
      {
        return string.IsNullOrEmpty(value);
      }

      internal static bool IsNotNullOrEmpty(this string value)
      {
        return !string.IsNullOrEmpty(value);
      }
    }
}
