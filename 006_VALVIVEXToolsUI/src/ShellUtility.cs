/*
 * Opens a URL (http, https, mailto) in the user's default program.
 */
using System;
using System.Diagnostics;

namespace VALVIVEX.Tools.UI
{
    public static class ShellUtility
    {
        public static void OpenUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException(nameof(url));
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + url.Replace("\"", "%22") + "\"") { UseShellExecute = false });
            else
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
