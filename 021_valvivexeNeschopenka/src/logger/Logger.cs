/*
 * Writes diagnostic log entries on behalf of the calling code. Most public overloads first check
 * LoggerSettings.Disposed and an allowWrite flag, then find the caller with GetSourceMethod and
 * pass an entry label, that method and LoggerParams name/value pairs to LogWrite or WriteInfo. The
 * first write finds logger null and runs Init. LogWrite then formats a header line, one line per
 * parameter and any exception details under a shared lock, and hands each line to Write. Write
 * echoes it to the console and, when the entry's settings flag allows, to LoggerTraceListener.
 * Method returns a start time that Result(startTime) turns into a "Duration (ms)" parameter, so
 * the two are called as a pair around a method body.
 */
using valvivex.lib;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace valvivex.eNeschopenka.logger
{
    [ComVisible(false)]
    public static class Logger
    {
        /// <summary>
        /// Switch named after the lower-cased type name ("logger") with default value "1", so
        /// logging stays enabled unless the application configuration sets this switch off;
        /// LoggerOff reads it.
        /// </summary>
        internal static BooleanSwitch ssLoggerEnabled = new BooleanSwitch(typeof(Logger).Name.ToLowerInvariant(), $"Protokoluje rozhraní {typeof(Logger)}", "1");

        /// <summary>
        /// Událost vyvolaná při chybě smazání zámku souboru.
        /// </summary>
        public static event Action<string> OnFileDeleteFailed;

        /// <summary>
        /// Internal, so other classes in this assembly can report a lock file they failed to
        /// delete; the null-conditional call does nothing when no handler is subscribed.
        /// </summary>
        internal static void RaiseFileDeleteFailed(string filePath)
        {
            OnFileDeleteFailed?.Invoke(filePath);
        }

        /// <summary>
        /// Held by LogWrite so that the separator, header, variable and exception lines of one
        /// entry are written as a contiguous block even when several threads log at once.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Indikuje zda má být vyvolána chyba FailException
        /// </summary>
        public static bool ShowErrorRequested = true;

        /// <summary>
        /// Indikuje zda je logger vypnut
        /// </summary>
        public static bool LoggerOff
        {
            get
            {
                // Latches: once the switch or the "LoggerOff" config value has turned logging off,
                // _logoff stays true and the checks are skipped; while it is false, both are
                // re-read on every access.
                if (!_logoff)
                {
                  _logoff = !ssLoggerEnabled.Enabled || ConfigHelper.LoadString("LoggerOff", "0") == "1";
                }
                return _logoff;
            }
        }
        private static bool _logoff { get; set; } = false;

        /// <summary>
        /// Null means Init has not yet succeeded; Fulllog, Hint, LogWrite and WriteInfo test it and
        /// call Init lazily. It is also reset to null by Release.
        /// </summary>
        private static LoggerSettings logger { get; set; } = null;
        /// <summary>
        /// Receives every line whose writeToLog flag is true, in contrast to the console, which
        /// receives every line.
        /// </summary>
        private static LoggerTraceListener Listener { get; set; } = new LoggerTraceListener();

        /// <summary>
        /// Private memory size seen by the previous UsedMemory call; starts at 0, so the first
        /// reported change equals the whole current size.
        /// </summary>
        private static long lastUsingMemoryValue = 0;

        /// <summary>
        /// Inicializuje logger. Je vrácen stav zda je režim logování zapnut.
        /// </summary>
        /// <returns></returns>
        private static bool Init()
        {
            // When logging is off, logger stays null, so every later write calls Init again and
            // returns here; because LoggerOff latches, this is only a field check.
            if (LoggerOff) return false;

            // When ComStarter.Core is null, the null-conditional yields null, which differs from
            // the string, so the settings are loaded; only one specific AisType value skips the
            // load.
            if (ComStarter.Core?.AisType != "GALNOBEX")
            {
                LoggerSettings.Settings.Load();
            }
            
            // Assigned only after the settings are loaded, so a non-null logger marks the logger
            // as initialised.
            logger = LoggerSettings.Settings;
            
            if (LoggerSettings.Settings.CompressLog)
            {
                LoggerCleaner zipper = new LoggerCleaner();
                // The callback disposes the cleaner, so its lifetime ends inside
                // FindAndCompressOldLog rather than in this method.
                zipper.FindAndCompressOldLog(() => zipper.Dispose());
            }

            return true;
        }

        public static void OpenFolderLogs()
        {
            // Reads the settings directly and does not call Init, so an empty path (for example,
            // before settings were loaded) just returns.
            if (string.IsNullOrEmpty(LoggerSettings.Settings.PathLog))
                return;
            if (Directory.Exists(LoggerSettings.Settings.PathLog))
            {
                Process.Start("explorer.exe", LoggerSettings.Settings.PathLog);
            }
        }

        /// <summary>
        /// Uvolní použité prostředky.
        /// </summary>
        public static void Release()
        {
            // Writes one last "Method" entry before teardown. GetSourceMethod(2) lands on
            // Method(), skips it because its name matches Method(bool), and stops at Release, so
            // the entry is attributed to Logger.Release.
            Method();

            // Settings are released and logger cleared afterwards, so a later write finds logger
            // null and attempts Init again.
            LoggerSettings.Release();
            logger = null;
        }

        #region MetodyCommon
        /// <summary>
        /// Aktivuje zápis do logu i když je vypnutý v nastavení. Slouží pro krátkodobé sledování.
        /// </summary>
        public static void Fulllog()
        {
            // Ensures settings are loaded first; otherwise FullLog would act on settings that Init
            // might later reload.
            if (logger == null)
                if (!Init()) return;

            LoggerSettings.Settings.FullLog();
        }
        #endregion

        #region MetodyProHint 
        /// <summary>
        /// Zaloguje zprávu typu Hint.
        /// </summary>
        /// <param name="allowWrite">Indikuje povolení logování</param>
        /// <param name="message">Obsah zalogování</param>
        public static void Hint(bool allowWrite, string message)
        {
            // Hint builds its own line instead of going through LogWrite, so it repeats the
            // Disposed and Init checks itself.
            if (LoggerSettings.Disposed)
                return;

            if (allowWrite == false)
                return;

            if (logger == null)
                if (!Init()) return;

            // Header is "[assembly version]|yyyyMMdd HH:mm:ss.ffff|Hint|"; the caller's
            // "Type.Method" is appended next, then "|Hint\t: " and the message.
            string LogMessage = string.Format("[{0} {1}]" + "|{2}|{3}|",
                Assembly.GetExecutingAssembly().GetName().Name.ToString(),
                Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff"),
                "Hint");

            // Frame 0 is GetSourceMethod and frame 1 is this method. For Hint("x") called from
            // Foo.Bar, frame 2 is Hint(string); its name matches frame 1, so the search moves to
            // frame 3, Foo.Bar.
            System.Reflection.MethodBase aTrace = GetSourceMethod(2);
            // Dots are removed from the method name, so a constructor ".ctor" is logged as "ctor".
            LogMessage += (string.Format("{0}.{1}", aTrace.DeclaringType.Name, aTrace.Name.Replace(".", "")));

            // An empty or null result selects the format without the "(line)" part; otherwise that
            // value is placed in parentheses after "Hint".
            string StackTrace = GetNumberLine();
            if (string.IsNullOrEmpty(StackTrace))
                Write((LoggerSettings.Settings?.LoggedHint ?? false),
                string.Format("{0}|Hint\t: {1}",
                              LogMessage, message));
            else
                Write((LoggerSettings.Settings?.LoggedHint ?? false),
                string.Format("{0}|Hint({2})\t: {1}",
                              LogMessage, message, StackTrace));
        }

        public static void Hint(BooleanSwitch allowWrite, string message)
        {
            Hint(allowWrite.Enabled, message);
        }

        public static void Hint(string message)
        {
            Hint(true, message);
        }
        #endregion

        #region MetodyProInfo
        /// <summary>
        /// This overload does not check Disposed itself; WriteInfo passes the entry to LogWrite,
        /// which returns early when the settings are disposed.
        /// </summary>
        public static void Info(bool allowWrite)
        {
            if (allowWrite)
                WriteInfo(GetSourceMethod(2), null);
        }

        public static void Info(BooleanSwitch allowWrite)
        {
            Info(allowWrite.Enabled);
        }

        public static void Info()
        {
            Info(true);
        }

        public static void Info(bool allowWrite, params LoggerParams[] inParams)
        {
            if (LoggerSettings.Disposed)
                return;

            if (allowWrite == false)
                return;

            WriteInfo(GetSourceMethod(2), null, inParams);
        }

        public static void Info(BooleanSwitch allowWrite, params LoggerParams[] inParams)
        {
            Info(allowWrite.Enabled, inParams);
        }

        public static void Info(params LoggerParams[] inParams)
        {
            Info(true, inParams);
        }

        /// <param name="inParams">Kontrolní parametry, které mají být zalogovány</param>
        public static void Info(bool allowWrite, string message, params LoggerParams[] inParams)
        {
            if (LoggerSettings.Disposed)
                return;

            if (allowWrite == false)
                return;

            // inParams is null only when a caller passes null explicitly; calling with no
            // parameters gives an empty array, which WriteInfo treats like null.
            if (inParams != null)
                WriteInfo(GetSourceMethod(2), message, inParams);
            else
                WriteInfo(GetSourceMethod(2), message);
        }

        /// <param name="inParams"> Kontrolní parametry, které mají být zalogovány</param>
        public static void Info(BooleanSwitch allowWrite, string message, params LoggerParams[] inParams)
        {
            Info(allowWrite.Enabled, message, inParams);
        }

        public static void Info(string message, params LoggerParams[] inParams)
        {
            Info(true, message, inParams);
        }

        // ------------------------- Info and Trace ----------------

        public static void InfoAndTrace(bool allowWrite, string message, params LoggerParams[] inParams)
        {
            if (LoggerSettings.Disposed)
                return;

            if (allowWrite == false)
                return;

            if (inParams != null)
            {
                // The entry goes to the log file first; then, separately, one Trace line carries
                // the message and one Trace line is written per parameter.
                WriteInfo(GetSourceMethod(2), message, inParams);
                WriteToTrace(GetSourceMethod(2).Name, "", "DebugInfo|Message|" + message);
                foreach (var item in inParams)
                    WriteToTrace(GetSourceMethod(2).Name, "", $"DebugInfo|{item.name}|{item.value}<<");
            }
            else
            {
                WriteInfo(GetSourceMethod(2), message);
                WriteToTrace(GetSourceMethod(2).Name, "", "DebugInfo|Message|" + message);
            }
        }

        public static void InfoAndTrace(BooleanSwitch allowWrite, string message, params LoggerParams[] inParams)
        {
            InfoAndTrace(allowWrite.Enabled, message, inParams);
        }

        public static void InfoAndTrace(string message, params LoggerParams[] inParams)
        {
            InfoAndTrace(true, message, inParams);
        }
        #endregion


        #region MetodaProWarning
        public static void Warning(bool allowWrite, params LoggerParams[] inParams)
        {
            if (LoggerSettings.Disposed)
                return;

            if (allowWrite == false)
                return;

            // Warnings go through LogWrite with the "Warning" label, gated by the LoggedWarning
            // setting (false when settings are null).
            LogWrite(LoggerSettings.Settings?.LoggedWarning ?? false, "Warning", null, GetSourceMethod(2), inParams != null ? inParams : null);
        }

        public static void Warning(BooleanSwitch allowWrite, params LoggerParams[] inParams)
        {
            Warning(allowWrite.Enabled, inParams);
        }

        public static void Warning(params LoggerParams[] inParams)
        {
            Warning(true, inParams);
        }

        public static void Warning(bool allowWrite, string message, params LoggerParams[] inParams)
        {
            // The message is placed first as a "Message" parameter. This happens before the
            // Disposed and allowWrite checks, so the array is built even when nothing is written.
            inParams = new LoggerParams[] { new LoggerParams("Message", message) }.Concat(inParams).ToArray();

            if (LoggerSettings.Disposed)
                return;

            if (allowWrite == false)
                return;

            LogWrite((LoggerSettings.Settings?.LoggedWarning ?? false), "Warning", null, GetSourceMethod(2), inParams);
        }

        public static void Warning(BooleanSwitch allowWrite, string message, params LoggerParams[] inParams)
        {
            Warning(allowWrite.Enabled, message, inParams);
        }

        public static void Warning(string message, params LoggerParams[] inParams)
        {
            Warning(true, message, inParams);
        }

        #endregion


        #region MetodyPrologu
        public static DateTime Method(bool allowWrite)
        {
            // Captured before any check, so the caller always receives a start time for
            // Result(startTime), even when this entry is suppressed.
            DateTime StartTime = DateTime.Now;
            try
            {
                if (LoggerSettings.Disposed)
                    return StartTime;

                if (allowWrite == false)
                    return StartTime;

                LogWrite((LoggerSettings.Settings?.LoggedInputMethod ?? false), "Method", null, GetSourceMethod(2), null);
            }
            catch
            {
                // Any failure while logging the prologue is reduced to a "*" Trace line carrying
                // "isNull" for the calling method; the start time is still returned.
                WriteToTrace(GetSourceMethod(2).Name, "*", "isNull");
            }
            return StartTime;
        }

        public static DateTime Method(BooleanSwitch allowWrite)
        {
            return Method(allowWrite.Enabled);
        }

        public static DateTime Method()
        {
            return Method(true);
        }

        public static DateTime MethodAndTrace(bool allowWrite)
        {
            // The "+" Trace line is written before the Disposed and allowWrite checks, so it
            // appears even when the log entry is suppressed; this overload traces only the method
            // name, without its type.
            WriteToTrace(GetSourceMethod(2).Name, "+", "");
            DateTime StartTime = DateTime.Now;
            if (LoggerSettings.Disposed)
                return StartTime;

            if (allowWrite == false)
                return StartTime;

            LogWrite((LoggerSettings.Settings?.LoggedInputMethod ?? false), "Method", null, GetSourceMethod(2), null);
            return StartTime;
        }

        public static DateTime MethodAndTrace(BooleanSwitch allowWrite)
        {
            return MethodAndTrace(allowWrite.Enabled);
        }

        public static DateTime MethodAndTrace()
        {
            return MethodAndTrace(true);
        }

        public static DateTime Method(bool allowWrite, params LoggerParams[] inParams)
        {
            DateTime StartTime = DateTime.Now;
            if (LoggerSettings.Disposed)
                return StartTime;

            if (allowWrite == false)
                return StartTime;

            LogWrite((LoggerSettings.Settings?.LoggedInputMethod ?? false), "Method", null, GetSourceMethod(2), inParams);
            return StartTime;
        }

        public static DateTime Method(BooleanSwitch allowWrite, params LoggerParams[] inParams)
        {
            return Method(allowWrite.Enabled, inParams);
        }

        public static DateTime Method(params LoggerParams[] inParams)
        {
            return Method(true, inParams);
        }

        public static DateTime MethodAndTrace(bool allowWrite, params LoggerParams[] inParams)
        {
            // Only non-empty values are kept, joined by "|": parameters ("a",1), ("b",null) and
            // ("c","") give "1".
            var result = string.Join("|", inParams.Select(item => item.value?.ToString()).Where((val) => !string.IsNullOrEmpty(val)));
            // Unlike the parameterless overload, this one traces "Type.Method".
            WriteToTrace(GetSourceMethod(2).DeclaringType.Name + "." + GetSourceMethod(2).Name, "+", result);

            if (!LoggerSettings.Disposed && allowWrite)
                LogWrite((LoggerSettings.Settings?.LoggedInputMethod ?? false), "Method", null, GetSourceMethod(2), inParams);

            // Taken after the prologue has been logged, so a duration later computed from it
            // excludes the time spent writing this entry.
            return DateTime.Now;
        }

        public static DateTime MethodAndTrace(BooleanSwitch allowWrite, params LoggerParams[] inParams)
        {
            return MethodAndTrace(allowWrite.Enabled, inParams);
        }

        public static DateTime MethodAndTrace(params LoggerParams[] inParams)
        {
            return MethodAndTrace(true, inParams);
        }
        #endregion

        #region MetodyEpilogu
        public static void Result(bool allowWrite)
        {
            if (LoggerSettings.Disposed)
                return;

            if (allowWrite == false)
                return;

            // Epilogue entries use the "Result" label and are gated by LoggedResultMethod.
            LogWrite((LoggerSettings.Settings?.LoggedResultMethod ?? false), "Result", null, GetSourceMethod(2), null);
        }

        public static void Result(BooleanSwitch allowWrite)
        {
            Result(allowWrite.Enabled);
        }

        public static void Result()
        {
            Result(true);
        }

        public static void ResultAndTrace(bool allowWrite)
        {
            // "-" marks method exit in the Trace output and is written regardless of Disposed or
            // allowWrite.
            WriteToTrace(GetSourceMethod(2).DeclaringType.Name + "." + GetSourceMethod(2).Name, "-", "");
            try
            {
                if (LoggerSettings.Disposed)
                    return;

                if (allowWrite == false)
                    return;

                LogWrite((LoggerSettings.Settings?.LoggedResultMethod ?? false), "Result", null, GetSourceMethod(2), null);
            }
            catch
            {
                // ModulName searches one frame deeper than the other callers because it adds its
                // own frame between this method and GetSourceMethod.
                WriteToTrace(ModulName(), "*", "isNull");
            }
        }

        public static void ResultAndTrace(BooleanSwitch allowWrite)
        {
            ResultAndTrace(allowWrite.Enabled);
        }

        public static void ResultAndTrace()
        {
            ResultAndTrace(true);
        }

        public static void Result(bool allowWrite, DateTime startTime)
        {
            if (LoggerSettings.Disposed || !allowWrite)
                return;

            LoggerParams[] inParams = new LoggerParams[] { };
            // Duration prepends the single "Duration (ms)" parameter to the empty array. With a
            // start time 250 ms before now, the entry shows "Duration (ms): >>250<<".
            inParams = Duration(startTime, inParams);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(2), inParams);
        }

        public static void Result(BooleanSwitch allowWrite, DateTime startTime)
        {
            Result(allowWrite.Enabled, startTime);
        }

        public static void Result(DateTime startTime)
        {
            Result(true, startTime);
        }

        public static void ResultAndTrace(bool allowWrite, DateTime startTime)
        {
            WriteToTrace(GetSourceMethod(2).DeclaringType.Name + "." + GetSourceMethod(2).Name, "-", "");
            if (LoggerSettings.Disposed || !allowWrite)
                return;

            LoggerParams[] inParams = new LoggerParams[] { };
            inParams = Duration(startTime, inParams);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(2), inParams);
        }

        public static void ResultAndTrace(BooleanSwitch allowWrite, DateTime startTime)
        {
            ResultAndTrace(allowWrite.Enabled, startTime);
        }

        public static void ResultAndTrace(DateTime startTime)
        {
            ResultAndTrace(true, startTime);
        }

        public static void Result(bool allowWrite, params LoggerParams[] inParams)
        {
            if (LoggerSettings.Disposed || !allowWrite)
                return;

            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(2), inParams);
        }

        public static void Result(BooleanSwitch allowWrite, params LoggerParams[] inParams)
        {
            Result(allowWrite.Enabled, inParams);
        }

        public static void Result(params LoggerParams[] inParams)
        {
            Result(true, inParams);
        }

        public static void ResultAndTrace(bool allowWrite, params LoggerParams[] inParams)
        {
            // Same trace payload as MethodAndTrace(params), so the entry and exit Trace lines of
            // one method can be compared value by value.
            var result = string.Join("|", inParams.Select(item => item.value?.ToString()).Where((val) => !string.IsNullOrEmpty(val)));
            WriteToTrace(GetSourceMethod(2).DeclaringType.Name + "." + GetSourceMethod(2).Name, "-", result);

            if (LoggerSettings.Disposed || !allowWrite)
                return;

            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(2), inParams);
        }

        public static void ResultAndTrace(BooleanSwitch allowWrite, params LoggerParams[] inParams)
        {
            ResultAndTrace(allowWrite.Enabled, inParams);
        }

        public static void ResultAndTrace(params LoggerParams[] inParams)
        {
            ResultAndTrace(true, inParams);
        }

        public static void Result(bool allowWrite, DateTime startTime, params LoggerParams[] inParams)
        {
            if (LoggerSettings.Disposed || !allowWrite)
                return;

            // The duration is prepended, so it is logged before the caller's own parameters.
            inParams = Duration(startTime, inParams);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(2), inParams);
        }

        public static void Result(BooleanSwitch allowWrite, DateTime startTime, params LoggerParams[] inParams)
        {
            Result(allowWrite.Enabled, startTime, inParams);
        }

        public static void Result(DateTime startTime, params LoggerParams[] inParams)
        {
            Result(true, startTime, inParams);
        }

        public static void ResultAndTrace(bool allowWrite, DateTime startTime, params LoggerParams[] inParams)
        {
            var result = string.Join("|", inParams.Select(item => item.value?.ToString()).Where((val) => !string.IsNullOrEmpty(val)));
            WriteToTrace(GetSourceMethod(2).DeclaringType.Name + "." + GetSourceMethod(2).Name, "-", result);

            if (LoggerSettings.Disposed || !allowWrite)
                return;

            // The trace line above shows only the caller's values; the duration is added only to
            // the log entry.
            inParams = Duration(startTime, inParams);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(2), inParams);
        }

        public static void ResultAndTrace(BooleanSwitch allowWrite, DateTime startTime, params LoggerParams[] inParams)
        {
            ResultAndTrace(allowWrite.Enabled, startTime, inParams);
        }

        public static void ResultAndTrace(DateTime startTime, params LoggerParams[] inParams)
        {
            ResultAndTrace(true, startTime, inParams);
        }
        #endregion



        #region MetodyExec
        public static void Params(bool allowWrite, string methodName, params LoggerParams[] inParams)
        {
            if (LoggerSettings.Disposed || !allowWrite)
                return;

            // Falls back to the label "Params" when Tool.IsNotNullOrEmpty rejects the given name.
            methodName = Tool.IsNotNullOrEmpty(methodName) ? methodName : "Params";
            // No MethodBase is passed, so LogWrite prints "MethodLogger" as the method name.
            // methodName becomes the entry's type column instead of the caller.
            LogWrite(LoggerSettings.Settings.LoggedParams, methodName, null, null, inParams);
        }

        public static void Params(BooleanSwitch allowWrite, string methodName, params LoggerParams[] inParams)
        {
            Params(allowWrite.Enabled, methodName, inParams);
        }

        public static void Params(string methodName, params LoggerParams[] inParams)
        {
            Params(true, methodName, inParams);
        }

        /// <summary>
        /// Routes through the named overload with the default label, so both paths share the same
        /// checks.
        /// </summary>
        public static void Params(bool allowWrite, params LoggerParams[] inParams)
        {
            Params(allowWrite, "Params", inParams);
        }

        public static void Params(BooleanSwitch allowWrite, params LoggerParams[] inParams)
        {
            Params(allowWrite.Enabled, inParams);
        }

        public static void Params(params LoggerParams[] inParams)
        {
            Params(true, inParams);
        }
        #endregion

        #region MetodyExcept
        public static void Exception(Exception exc, bool showErrorOrThrow = false)
        {
            // The caller is resolved before logging so the same frame is used both for the log
            // entry and for the name passed to FailException.
            var TraceInfo = GetSourceMethod(2);

            // Exceptions are logged even when allowWrite-style flags are absent; only Disposed and
            // the LoggedException setting suppress the entry.
            if (!LoggerSettings.Disposed)
                LogWrite(LoggerSettings.Settings.LoggedException, "Exception", exc, TraceInfo, null);

            // With showErrorOrThrow false, the exception is only logged. With it true,
            // FailException is called when ShowErrorRequested is set, and the exception is
            // rethrown otherwise.
            if (ShowErrorRequested && showErrorOrThrow)
            {
                try
                {
                    // Passes "Type.Method" of the caller and a stack trace captured here with file
                    // and line information.
                    ValvivexContainer.FailException(exc, TraceInfo.DeclaringType.Name + "." + TraceInfo.Name.Replace(".", ""), new System.Diagnostics.StackTrace(true));
                }
                catch
                {
                    throw;
                }
            }

            if (!ShowErrorRequested && showErrorOrThrow)
                ExceptionDispatchInfo.Capture(exc).Throw();
        }

        public static void Exception(Exception exc, params LoggerParams[] inParams)
        {
            var TraceInfo = GetSourceMethod(2);

            if (!LoggerSettings.Disposed)
                LogWrite(LoggerSettings.Settings.LoggedException, "Exception", exc, TraceInfo, inParams);

            // This overload has no showErrorOrThrow flag, so after logging it either calls
            // FailException or rethrows; it never returns quietly unless FailException does.
            if (ShowErrorRequested)
            {
                try
                {
                    ValvivexContainer.FailException(exc, TraceInfo.DeclaringType.Name + "." + TraceInfo.Name.Replace(".", ""), new System.Diagnostics.StackTrace(true));
                }
                catch
                {
                    throw;
                }
            }
            else
                ExceptionDispatchInfo.Capture(exc).Throw();
        }

        public static void Exception(Exception exc, bool showErrorOrThrow, params LoggerParams[] inParams)
        {
            var TraceInfo = GetSourceMethod(2);

            if (!LoggerSettings.Disposed)
                LogWrite(LoggerSettings.Settings.LoggedException, "Exception", exc, TraceInfo, inParams);

            // Same decision matrix as the first overload, without the try/catch wrapper.
            if (ShowErrorRequested && showErrorOrThrow)
                ValvivexContainer.FailException(exc, TraceInfo.DeclaringType.Name + "." + TraceInfo.Name.Replace(".", ""), new System.Diagnostics.StackTrace(true));

            if (!ShowErrorRequested && showErrorOrThrow)
                ExceptionDispatchInfo.Capture(exc).Throw();
        }
        #endregion

        #region HttpWebRequest
        public static void HttpRequest(WebRequest request, byte[] data)
        {
            var inParams = new LoggerParams[] { };
            // Each LoggerEx.Add call returns a new array assigned back to inParams, so the
            // request's properties are logged in this order.
            inParams = LoggerEx.Add(inParams, "-->Request.Timeout", request.Timeout);
            inParams = LoggerEx.Add(inParams, "-->Request.Method", request.Method);
            inParams = LoggerEx.Add(inParams, "-->Request.AuthenticationLevel", request.AuthenticationLevel);
            if (request.ContentType != null)
                inParams = LoggerEx.Add(inParams, "-->Request.ContentType", request.ContentType);
            // The content length is logged only when a content type is set.
            if (request.ContentType != null)
                inParams = LoggerEx.Add(inParams, "-->Request.ContentLength", request.ContentLength);
            inParams = LoggerEx.Add(inParams, "-->Request.Uri", request.RequestUri);
            foreach (var key in request.Headers.AllKeys)
            {
                var value = request.Headers[key].ToString();
                // Contains also matches headers such as "Proxy-Authorization"; any matching header
                // is written under the Authorization label with its value masked.
                if (key.Contains("Authorization"))
                {
                    // Keeps only the scheme before the first space. "Bearer abc" gives index 6 and
                    // logs "Bearer ***********". With no space, IndexOf returns -1, Max makes it
                    // 0, and only the asterisks remain.
                    int idxEnd = Math.Max(value.IndexOf(' '), 0);
                    inParams = LoggerEx.Add(inParams, "<--Request.Headers.Authorization", value.Substring(0, idxEnd) + " ***********");
                }
                else
                    inParams = LoggerEx.Add(inParams, "-->Request.Headers." + key, value);
            }

            // The request body bytes are decoded as UTF-8 text for the log.
            inParams = LoggerEx.Add(inParams, "-->Request.Data", System.Text.Encoding.UTF8.GetString(data));
            // Passes true, so request entries reach the listener regardless of any settings flag.
            LogWrite(true, "WebRequest", null, GetSourceMethod(2), inParams);
        }

        public static string HttpResponse(WebResponse response, DateTime? timestamp = null)
        {
            string result = null;
            // A null response returns null without writing any entry.
            if (response == null)
                return( result);

            // Header parameters come first; the duration and body are appended after them.
            var inParams = HttpResponseHeaderReader(response);
            if (timestamp.HasValue)
                inParams = LoggerEx.Add(inParams, "<--Response.Duration (ms)", LoggerEx.Duration(DateTime.Now, timestamp));

            try
            {
                // Disposing the reader also disposes the response stream, so the body can be read
                // only once, here.
                using (var sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                    result = sr.ReadToEnd();
            }
            finally
            {
                // Runs even when reading throws. Then result is still null, only headers (and any
                // duration) are logged, and the exception continues to the caller.
                if (result != null)
                {
                    string resultToLog = null;
                    // Bodies shorter than LoggerResponseContentSize are logged whole; a negative
                    // size fails this test and falls through to the branch that appends the whole
                    // text.
                    if (result.Length < LoggerSettings.Settings.LoggerResponseContentSize)
                        resultToLog = result;
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        if (LoggerSettings.Settings.LoggerResponseContentSize > -1)
                        {
                            // Keeps the first and last size/2 characters. With size 1000 and a
                            // 5000-character body, half is 500, and the marker reports 5000 − 1000
                            // = 4000 omitted characters.
                            var LoggerResponseContentSize = LoggerSettings.Settings.LoggerResponseContentSize / 2;
                            sb.Append(result.Substring(0, LoggerResponseContentSize));
                            sb.AppendLine("");
                            sb.AppendLine(Environment.NewLine);
                            sb.AppendLine($" <!-- ... (zkráceno o {result.Length - (LoggerResponseContentSize * 2)} B) ... -->");
                            sb.AppendLine(Environment.NewLine);
                            sb.AppendLine("");
                            sb.Append(result.Substring(result.Length - LoggerResponseContentSize, LoggerResponseContentSize));
                        }
                        else
                            sb.AppendLine(result);

                        resultToLog = sb.ToString();
                    }

                    inParams = LoggerEx.Add(inParams, "<--Response.Data", resultToLog);
                }

                // Response entries from this method are always written to the listener; the caller
                // receives the full, untruncated body.
                LogWrite(true, "WebResponse", null, GetSourceMethod(2), inParams);
            }
            return result;
        }

        /// <summary>
        /// Úplné čtení, posle se responseData a nastaví v response
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static ResponseData HttpResponseData(WebResponse response)
        {
            if (response == null)
                return (null);

            // The body is placed in a new ResponseData and logged in full here, with no size
            // limit; only Write may shorten long values for the console.
            ResponseData result = new ResponseData();

            var inParams = HttpResponseHeaderReader(response);
            try
            {
                using (var sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                    result.ResponseBody = sr.ReadToEnd();
            }
            finally
            {
                if (result != null)
                    inParams = LoggerEx.Add(inParams, "<--Response.Data", result.ResponseBody);

                // Unlike HttpResponse, this entry is gated by the LoggedHttpResponse setting.
                LogWrite(LoggerSettings.Settings.LoggedHttpResponse, "WebResponse", null, GetSourceMethod(2), inParams);
            }
            return result;
        }

        public static MemoryStream HttpResponseBinary(WebResponse response, bool loggerResponseContent, DateTime? startTime = null)
        {
            // The whole response body is buffered in memory before anything is logged.
            MemoryStream result = new MemoryStream();
            if (response == null)
                return (null);

            var inParams = HttpResponseHeaderReader(response);
            if (startTime.HasValue)
                inParams = LoggerEx.Add(inParams, "<--Response.Duration (ms)", LoggerEx.Duration(DateTime.Now, startTime).TotalMilliseconds);
            try
            {
                // If copying throws, the finally block still logs the headers and the number of
                // bytes copied so far before the exception propagates.
                response.GetResponseStream().CopyTo(result);
            }
            finally
            {
                inParams = LoggerEx.Add(inParams, "<--Response.Stream.Size", result.Length);
                if (loggerResponseContent)
                {
                    string resultToLog = null;
                    // A negative LoggerResponseContentSize means no limit; otherwise content is
                    // decoded whole only when it is smaller than that size.
                    if (LoggerSettings.Settings.LoggerResponseContentSize < 0 || result.Length < LoggerSettings.Settings.LoggerResponseContentSize)
                        resultToLog = System.Text.Encoding.UTF8.GetString(result.GetBuffer(), 0, (int)result.Length);
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        // Works on bytes: with size 1000 and 3000 bytes, the first and last 500
                        // bytes are decoded, and the marker reports 3000 − 1000 = 2000 omitted
                        // bytes.
                        var LoggerResponseContentSize = LoggerSettings.Settings.LoggerResponseContentSize / 2;
                        sb.Append(System.Text.Encoding.UTF8.GetString(result.GetBuffer(), 0, LoggerResponseContentSize));
                        sb.AppendLine("");
                        sb.AppendLine(Environment.NewLine);
                        sb.AppendLine($" <!-- ... (zkráceno o {(int)result.Length - (LoggerResponseContentSize * 2)} B) ... -->");
                        sb.AppendLine(Environment.NewLine);
                        sb.AppendLine("");
                        sb.Append(System.Text.Encoding.UTF8.GetString(result.GetBuffer(), (int)result.Length - LoggerResponseContentSize, LoggerResponseContentSize));
                        resultToLog = sb.ToString();
                    }

                    inParams = LoggerEx.Add(inParams, "<--Response.Data", resultToLog);
                }

                LogWrite(LoggerSettings.Settings.LoggedHttpResponse, "WebResponse", null, GetSourceMethod(2), inParams);
            }

            // Rewound after CopyTo left the position at the end, so the caller reads the body from
            // the start.
            result.Position = 0;
            return result;
        }

        #endregion


        #region SafeXml
        public static XmlDocument SafeXml(XmlDocument sourceXml, params string[] pathForHiden)
        {
            // With no paths given, a built-in list of element names for secrets is used; any paths
            // passed replace that list entirely.
            var hidenPathsList = pathForHiden.ToList();
            if (hidenPathsList.Count == 0)
            {
                hidenPathsList.Add(".//*/password");
                hidenPathsList.Add(".//*/passw");
                hidenPathsList.Add(".//*/paswd");
                hidenPathsList.Add(".//*/heslo");
                hidenPathsList.Add(".//*/pin");
            }

            foreach (var path in hidenPathsList)
            {
                // SelectSingleNode only tests for a match; SelectNodes then masks every match.
                if (sourceXml.SelectSingleNode(path) != null)
                {
                    foreach (XmlNode xmlNode in sourceXml.SelectNodes(path))
                        xmlNode.InnerText = new string('*', xmlNode.InnerText.Length);
                }
            }
            return (sourceXml);
        }

        public static XmlDocument SafeXml(string sourceXml, params string[] pathForHiden)
        {
            XmlDocument xmlOutput = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
            // text.
            xmlOutput.XmlResolver = null;
            try
            {
                // A null or empty string skips loading and returns an empty document.
                if (!string.IsNullOrEmpty(sourceXml))
                    xmlOutput.LoadXml(sourceXml);
                return (SafeXml(xmlOutput, pathForHiden));
            }
            catch (Exception exc)
            {
                // Passing false logs the parse error without calling FailException or rethrowing,
                // so this method returns the document object in whatever state loading left it.
                Exception(exc, false);
                return (xmlOutput);
            }
        }
        #endregion

        #region utils
        internal static string UsedMemory()
        {
            Process pProcess = System.Diagnostics.Process.GetCurrentProcess();
            // "#,0," groups digits and divides by 1000, followed by a literal " K". 52,428,800
            // bytes shows as "52,429 K"; if the previous value was 50,000,000, the change shows as
            // "2,429 K". Separators follow the current culture.
            string result = $"Current: {string.Format("{0:#,0, K}", pProcess.PrivateMemorySize64)}, Change: {string.Format("{0:#,0, K}", pProcess.PrivateMemorySize64 - lastUsingMemoryValue)}";
            // Each call moves the baseline, so the change is measured from the previous call, from
            // whichever caller.
            lastUsingMemoryValue = pProcess.PrivateMemorySize64;
            pProcess = null;

            return result;
        }

        private static LoggerParams[] HttpResponseHeaderReader(WebResponse response)
        {
            var result = new LoggerParams[] { };
            try
            {
                // A response that is not an HttpWebResponse makes this cast throw; the empty catch
                // then returns an empty array.
                var httpResponse = (HttpWebResponse)response;
                result = LoggerEx.Add(result, "<--Response.StatusCode", (int)httpResponse.StatusCode);
                result = LoggerEx.Add(result, "<--Response.ContentLength", response.ContentLength);
                result = LoggerEx.Add(result, "<--Response.ContentType", response.ContentType);
                result = LoggerEx.Add(result, "<--Response.ResponseUri", response.ResponseUri);
                result = LoggerEx.Add(result, "<--Response.IsFromCache", response.IsFromCache);

                foreach (var key in response.Headers.AllKeys)
                {
                    var value = response.Headers[key].ToString();
                    result = LoggerEx.Add(result, "<--Response.Headers." + key, value);
                    // The five fixed entries count toward the limit, so headers stop being added
                    // once the array holds 100 entries.
                    if (result.Length == 100)
                        break;
                }
            }
            catch
            {
            }
            return (result);
        }
        #endregion


        #region CoreProcess
        private static MethodBase GetSourceMethod(int level = 2)
        {
            // Captured without file information; only method identities are needed here.
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();

            var method = stackTrace.GetFrame(level).GetMethod();
            // Climbs past Logger frames whose name equals the frame below, so an overload chain
            // such as Info(string) → Info(bool, string) resolves to the real caller. The level + 1
            // bound stops before the last frame.
            while (method.DeclaringType == typeof(Logger) && level + 1 < stackTrace.FrameCount && method.Name == stackTrace.GetFrame(level - 1).GetMethod().Name)
                method = stackTrace.GetFrame(++level).GetMethod();

            // Resolves the frame's method through its handle, giving the MethodBase used for names
            // and parameter lists.
            return MethodBase.GetMethodFromHandle(method.MethodHandle);
        }

        private static string ModulName()
        {
            var TraceInfo = GetSourceMethod(3);
            return (TraceInfo.DeclaringType.Name + "." + TraceInfo.Name.Replace(".", ""));
        }

        /// <summary>
        /// Callers pass a DateTime, so startTime always has a value in this file; the null check
        /// only matters for a direct call with null.
        /// </summary>
        private static LoggerParams[] Duration(DateTime? startTime, params LoggerParams[] inParams)
        {
            if (!startTime.HasValue)
                return (inParams);

            TimeSpan lduration = DateTime.Now - startTime.Value;
            LoggerParams duration = new LoggerParams("Duration (ms)", lduration.TotalMilliseconds.ToString());

            // The duration goes first, so it is printed before the caller's parameters.
            return new LoggerParams[] { duration }.Concat(inParams).ToArray();
        }

        private static void LogWrite(bool writeToLog, string methodType, Exception exc, MethodBase methodBase, params LoggerParams[] param)
        {
            if (LoggerSettings.Disposed)
                return;

            // Every LogWrite path goes through this lazy initialisation; if logging is off, the
            // entry is dropped here.
            if (logger == null)
                if (!Init()) return;

            // Header prefix shared by all lines of the entry: "[assembly version]|yyyyMMdd
            // HH:mm:ss.ffff|<type>".
            var logTime = string.Format("[{0} {1}]" + "|{2}|{3}",
                Assembly.GetExecutingAssembly().GetName().Name,
                Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff"),
                methodType);

            var logMethodName = "MethodLogger";
            if (methodBase != null)
                logMethodName = $"{methodBase.DeclaringType.Name}.{methodBase.Name.Replace(".", "")}";

            var logMethodParams = "";
            // Builds the caller's signature. void Foo(string a, out int b) gives "System.String a,
            // out System.Int32& b", because a by-ref parameter type prints with "&".
            if (methodBase != null)
                foreach (var p in methodBase.GetParameters())
                {
                    if (p.IsOut) logMethodParams += "out ";
                    if (p.ParameterType.IsByRef && !p.IsOut) logMethodParams += "ref ";
                    logMethodParams += $"{p.ParameterType?.ToString()} {p.Name}";
                    // Comparing each position with the last index puts ", " between parameters but
                    // not after the last one.
                    if (p.Position != methodBase.GetParameters().Count() - 1) logMethodParams += ", ";
                }

            lock (_lock)
            {
                // The separator line is written with LoggedSeparator, independent of writeToLog,
                // so separators can appear in the file even when the entry itself is not written
                // there.
                Write((LoggerSettings.Settings?.LoggedSeparator ?? false), $"{logTime}" + "|-----------: --------------------------------------------------------------------------------------------------------");
                var logLineStackTrace = GetNumberLine();
                var logMemory = "";
                // Memory is sampled inside the lock, so the change reported by UsedMemory is
                // measured between consecutive entries.
                if (LoggerSettings.Settings?.LoggedMemory ?? false)
                    logMemory = ", memory: " + UsedMemory();
                // An empty or null value from GetNumberLine selects the format without the
                // trailing ", line:" part.
                if (string.IsNullOrEmpty(logLineStackTrace))
                    Write(writeToLog, "{0}|Method name:\t{1}({2}) {3}", logTime, logMethodName, logMethodParams, logMemory);
                else
                    Write(writeToLog, "{0}|Method name:\t{1}({2}) {3}, line: {4}", logTime, logMethodName, logMethodParams, logMemory, logLineStackTrace);

                if (param != null)
                    foreach (LoggerParams parr in param)
                    {
                        if (parr != null)
                        {
                            if (parr.value != null)
                                Write(writeToLog, String.Format("{0}|Variable:\t\t{1}: >>{2}<<", logTime, parr.name, parr.value.ToString().Replace(Environment.NewLine, "")));
                            else
                                Write(writeToLog, String.Format("{0}|Variable:\t\t{1}: >>null<<", logTime, parr.name));
                        }
                    }

                if (exc != null)
                {
                    // With settings null, the fallback is true, so exception details are still
                    // written.
                    Write((LoggerSettings.Settings?.LoggedException ?? true), "{0}|Source\t\t: {1}", logTime, exc.Source?.ToString().Trim());
                    Write((LoggerSettings.Settings?.LoggedException ?? true), "{0}|Method\t\t: {1}", logTime, exc.TargetSite?.Name);
                    Write((LoggerSettings.Settings?.LoggedException ?? true), "{0}|Errors\t\t: {1}", logTime, exc.Message);
                    // Prefers the inner exception's stack trace. Each line break is followed by
                    // the header and "Trace" label, so every stack line carries the entry's
                    // timestamp.
                    Write((LoggerSettings.Settings?.LoggedException ?? true), "{0}|Trace\t\t: {1}", logTime, (exc.InnerException?.StackTrace ?? exc.StackTrace)?.ToString().Replace(Environment.NewLine, Environment.NewLine + $"{logTime}|Trace\t\t: "));
                    // A "*" line also goes to System.Diagnostics.Trace, so exceptions appear next
                    // to the "+" and "-" method-boundary lines.
                    WriteToTrace(logMethodName, "*", exc.Message);
                }
            }
        }

        private static void WriteToTrace(string methodName, string type, string message = "")
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // Format is "[assembly version]|<type><method>|<sortable time>|message", with type
                // "+", "-" or "*" placed directly before the method name.
                sb.Append("[").Append($"{Assembly.GetExecutingAssembly().GetName().Name} {Assembly.GetExecutingAssembly().GetName().Version.ToString()}").Append("]")
                  .Append("|")
                  .Append(type).Append(methodName)
                  .Append("|")
                  .Append(DateTime.Now.ToString("s"))
                  .Append("|")
                  .Append(message);

                // Trace.WriteLine reaches every listener registered with System.Diagnostics.Trace.
                Trace.WriteLine(sb.ToString());
            }
            catch (Exception exc)
            {
                // If building the line fails, a shorter line carrying "*" and the failure message
                // is traced instead, so this method does not throw from its try block.
                Trace.WriteLine("[" + Assembly.GetExecutingAssembly().GetName().Name + "]" + "|" + "*" + "|" + exc.Message + "|" + DateTime.Now.ToString("s") + "|");
            }
            finally
            {
                sb.Clear();
            }
        }

        private static string GetNumberLine()
        {
            var result = string.Empty;
            var Successfull = false;

            // Requests file information so frame text can include source positions.
            StackTrace stackTrace = new StackTrace(true);

            try
            {
                // Walks from the innermost frame outward and stops at the first frame whose text
                // does not mention Logger.cs, which is the first frame outside this file.
                for (var i = 0; i < stackTrace.FrameCount; i++)
                {
                    if (Successfull)
                        break;
                    result = stackTrace.GetFrame(i).ToString();

                    if (!result.Contains("Logger.cs"))
                    {
                        Successfull = true;
                        // Takes the fifth ':'-separated field of that frame's text as the value
                        // printed after "line". If there are fewer fields, the catch returns null;
                        // if every frame mentions Logger.cs, the last frame's whole text is
                        // returned.
                        result = result.Split(':')[4];
                    }
                }
            }
            catch
            {
                result = null;
            }

            return result;
        }
        #endregion

        #region funkce pro psaní do logu

        // -- samotný zápis

        private static void Write(bool writeToLog, string messageToLog)
        {
            var message = messageToLog;
            // When LoggerResponseContentSize is not negative, messages over 5120 characters are
            // shortened to their first and last 1024 characters for the console. A 6000-character
            // line shows 1024 characters, a marker and 1024 characters.
            if ((LoggerSettings.Settings.LoggerResponseContentSize > -1) && (message.Length > 5120))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(message.Substring(0, 1024));
                sb.AppendLine("");
                sb.AppendLine("");
                sb.AppendLine(" ... (zkráceno) ... ");
                sb.AppendLine("");
                sb.Append(message.Substring(message.Length - 1024, 1024));
                message = sb.ToString();
            }
            Console.WriteLine(message);

            if (writeToLog)
                Listener.WriteLine(messageToLog);
        }

        private static void Write(bool writeToLog, string messageToLog, params object[] args)
        {
            var message = messageToLog;
            var arg_list = args;

            if (LoggerSettings.Settings.LoggerResponseContentSize > -1)
            {
                var i = 0;
                // arg_list refers to the same array as args, so long string arguments shortened
                // here also reach the listener's string.Format below.
                foreach (var arg in arg_list)
                {
                    var arg_string = arg as string;
                    // Only string arguments longer than 5120 characters are cut, keeping 1024
                    // characters from each end; other argument types are left as they are.
                    if ((arg_string != null) && (arg_string.Length > 5120))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(arg_string.Substring(0, 1024));
                        sb.AppendLine("");
                        sb.AppendLine("");
                        sb.AppendLine(" ... (zkráceno) ...");
                        sb.AppendLine("");
                        sb.Append(arg_string.Substring(arg_string.Length - 1024, 1024));
                        arg_list[i] = sb.ToString();
                    }
                    i++;
                }
            }
            // Uses the composite-format overload, so messageToLog must be a format string matching
            // the number of arguments.
            Console.WriteLine(message, arg_list);

            if (writeToLog)
                Listener.WriteLine(string.Format(messageToLog, args));
        }

        private static void WriteInfo(MethodBase methodBase, string message, LoggerParams[] inParams = null)
        {
            // Initialises on demand like LogWrite, so an Info call that comes first still loads
            // the settings.
            if (logger == null)
                if (!Init()) return;

            var logTime = string.Format("[{0} {1}]" + "|{2}|{3}|",
            Assembly.GetExecutingAssembly().GetName().Name,
            Assembly.GetExecutingAssembly().GetName().Version,
            DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff"),
            "Info");

            if (methodBase != null)
                logTime += string.Format("{0}.{1}", methodBase.DeclaringType.Name, methodBase.Name.Replace(".", ""));

            // With parameters, the message is prepended as "Message". With only a message, it
            // becomes the single parameter. With neither, only the header line is written.
            if (inParams != null && inParams.Count() > 0)
            {
                if (!string.IsNullOrEmpty(message))
                    inParams = new LoggerParams[] { new LoggerParams("Message", message) }.Concat(inParams).ToArray();

                if (methodBase != null)
                    LogWrite((LoggerSettings.Settings?.LoggedInfo ?? false), "Info", null, methodBase, inParams);
                else
                    LogWrite((LoggerSettings.Settings?.LoggedInfo ?? false), "Info", null, null, inParams);
            }
            else if (!string.IsNullOrEmpty(message))
                LogWrite((LoggerSettings.Settings?.LoggedInfo ?? false), "Info", null, methodBase, new LoggerParams("Message", message));
            else
                LogWrite((LoggerSettings.Settings?.LoggedInfo ?? false), "Info", null, methodBase);
        }
        #endregion
    }
}
