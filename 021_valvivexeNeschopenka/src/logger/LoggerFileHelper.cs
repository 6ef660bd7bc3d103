/*
 * Builds daily log file names and paths and manages access rules on log files. BuildTodayLogPath
 * strips the extension from a file name and hands it to BuildLogFileMask, which adds today's
 * yyyyMMdd stamp and, in a terminal server session, the process's session id; .log is then
 * appended inside the given folder. SetFileEveryoneFullControl adds an allow-full-control rule for
 * the world SID, and HasEveryoneFullControl looks for one. Both report failures through Trace and
 * return false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.logger
{
    [ComVisibleAttribute(false)]
    public static class LoggerFileHelper
    {
        /// <summary>
        /// Throws ArgumentException for a null, empty or whitespace base. sessionId is used only
        /// when isTerminalSession is true: base "app" in session 2 gives "app_" plus the
        /// eight-digit day plus "(2)".
        /// </summary>
        public static string BuildLogFileMask(string fileLogBase, DateTime day, bool isTerminalSession, int sessionId)
        {
            if (string.IsNullOrWhiteSpace(fileLogBase))
                throw new ArgumentException("Základ názvu log souboru nesmí být prázdný.", nameof(fileLogBase));

            if (!isTerminalSession)
                return $"{fileLogBase}_{day.ToString("yyyyMMdd")}";
            else
                return $"{fileLogBase}_{day.ToString("yyyyMMdd")}({sessionId})";
        }

        public static string BuildTodayLogPath(string directory, string logFileName)
        {
            if (string.IsNullOrWhiteSpace(directory))
                throw new ArgumentException("Adresář nesmí být prázdný.", nameof(directory));

            if (string.IsNullOrWhiteSpace(logFileName))
                throw new ArgumentException("Název log souboru nesmí být prázdný.", nameof(logFileName));

            // Only the name part is kept, so "app.txt" becomes "app" and the resulting file always
            // ends in .log.
            string baseName = Path.GetFileNameWithoutExtension(logFileName);
            bool isTerminalSession = SystemInformation.TerminalServerSession;

            string todayMask;
            // The Process object is disposed right after its SessionId is read.
            using (Process currentProcess = Process.GetCurrentProcess())
            {
                todayMask = BuildLogFileMask(baseName, DateTime.Today, isTerminalSession, currentProcess.SessionId);
            }

            return Path.Combine(directory, $"{todayMask}.log");
        }

        public static bool SetFileEveryoneFullControl(string filePath)
        {
            try
            {
                // Reads the current ACL, appends an allow FullControl rule for the world SID and
                // writes the whole ACL back. Any I/O or permission exception is traced and turns
                // into false.
                FileSecurity fs = File.GetAccessControl(filePath);
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                fs.AddAccessRule(new FileSystemAccessRule(
                    sid,
                    FileSystemRights.FullControl,
                    AccessControlType.Allow));

                File.SetAccessControl(filePath, fs);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"LoggerFileHelper.SetFileEveryoneFullControl.Exception: {ex.Message}");
            }

            return false;
        }

        public static bool HasEveryoneFullControl(string filePath)
        {
            try
            {
                SecurityIdentifier everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // Both explicit and inherited rules are read, with identities translated to SIDs
                // so they can be compared with the world SID directly.
                AuthorizationRuleCollection rules = File.GetAccessControl(filePath).GetAccessRules(true, true, typeof(SecurityIdentifier));
                for (int i = 0; i < rules.Count; i++)
                {
                    AuthorizationRule authorizationRule = rules[i] as FileSystemAccessRule;
                    FileSystemAccessRule accessRule = authorizationRule as FileSystemAccessRule;
                    if (accessRule == null)
                    {
                        continue;
                    }

                    // IdentityReference overloads the inequality operator to compare values rather
                    // than references.
                    if (accessRule.IdentityReference != everyoneSid)
                    {
                        continue;
                    }

                    if (accessRule.AccessControlType != AccessControlType.Allow)
                    {
                        continue;
                    }

                    // A rule passes only if it carries every FullControl bit, so a narrower allow
                    // rule such as Modify is skipped.
                    if ((accessRule.FileSystemRights & FileSystemRights.FullControl) != FileSystemRights.FullControl)
                    {
                        continue;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"LoggerFileHelper.HasEveryoneFullControl.Exception: {ex.Message}");
            }

            return false;
        }
    }
}
