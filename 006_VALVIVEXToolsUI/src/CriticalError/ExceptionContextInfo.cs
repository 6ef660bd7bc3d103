/*
 * The context of a critical error: which module of which product failed, on which machine, and the
 * steps that led to it. The static members read what the running process can tell (its main module,
 * the product name and version in its version resource) and write one log entry per error to the
 * trace listeners.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace VALVIVEX.Tools.UI.CriticalError
{
    internal class ExceptionContextInfo
    {
        public string ModuleFileNameWithoutExtension;
        public string Directory;
        public string ProductVersion;
        public string MachineId;
        public string ProductName;
        public string SerialNo;
        public string StepsToReplicate;

        /// <summary>
        /// The steps the program has recorded; none are recorded outside the caller's track lines,
        /// so the user describes them in the dialog.
        /// </summary>
        public static string ObtainStepsToReplicate()
        {
            return null;
        }

        /// <summary>
        /// Fills the product name from the version resource of the process's main module when it is
        /// blank; the serial number is not known to the process and stays as given.
        /// </summary>
        public static void ObtainProductNameAndSerialNo(ref string productName, ref string serialNo)
        {
            var info = TryGetMainModuleVersionInfo();
            if (string.IsNullOrWhiteSpace(productName) && info != null && !string.IsNullOrWhiteSpace(info.ProductName))
                productName = info.ProductName;
        }

        public static string ObtainProductVersion()
        {
            return TryGetMainModuleVersionInfo()?.ProductVersion;
        }

        /// <summary>
        /// The main module's file name without extension (unless one is given), its folder and its
        /// product version.
        /// </summary>
        public static void ObtainProcessInfo(ref string moduleFileNameWithoutExtension, out string directory, out string productVersion)
        {
            directory = null;
            productVersion = null;
            string path = TryGetMainModulePath();
            if (path == null)
                return;
            if (string.IsNullOrEmpty(moduleFileNameWithoutExtension))
                moduleFileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
            directory = Path.GetDirectoryName(path);
            productVersion = TryGetMainModuleVersionInfo()?.ProductVersion;
        }

        /// <summary>
        /// Writes the error with its context to the trace listeners.
        /// </summary>
        public static void LogException(Exception ex, string detailMessage, StackTrace sourceStack, string[] trackLines, ExceptionContextInfo ctx)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine($"[CriticalError]|{DateTime.Now:o}|{ctx?.ProductName} {ctx?.ProductVersion}|{ctx?.ModuleFileNameWithoutExtension}|{ctx?.Directory}|SN={ctx?.SerialNo}|MachineId={ctx?.MachineId}");
                if (!string.IsNullOrEmpty(detailMessage))
                    sb.AppendLine(detailMessage);
                if (ex != null)
                    sb.AppendLine(ex.ToString());
                if (sourceStack != null)
                    sb.AppendLine("SourceCallStack:").AppendLine(sourceStack.ToString());
                if (trackLines != null && trackLines.Length > 0)
                    sb.AppendLine("Track:").AppendLine(string.Join(Environment.NewLine, trackLines));
                else if (!string.IsNullOrEmpty(ctx?.StepsToReplicate))
                    sb.AppendLine("StepsToReplicate:").AppendLine(ctx.StepsToReplicate);
                Trace.WriteLine(sb.ToString());
                Trace.Flush();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
        }

        private static string TryGetMainModulePath()
        {
            try
            {
                var entry = System.Reflection.Assembly.GetEntryAssembly();
                if (entry != null && !string.IsNullOrEmpty(entry.Location))
                    return entry.Location;
                using (var process = Process.GetCurrentProcess())
                    return process.MainModule?.FileName;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                return null;
            }
        }

        private static FileVersionInfo TryGetMainModuleVersionInfo()
        {
            var path = TryGetMainModulePath();
            try
            {
                return path == null ? null : FileVersionInfo.GetVersionInfo(path);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                return null;
            }
        }
    }
}
