/*
 * Writes diagnostic lines for calling methods to the console and, depending on per-category flags
 * in LoggerSettings, to a trace listener. The categories are method entry, result with duration,
 * info, hint, warning, free parameters, exceptions and HTTP traffic. Public entry points find
 * their caller on the stack, then hand a category flag, a label and named values to LogWrite.
 * LogWrite runs Init lazily, formats a shared header and emits its lines under one lock. Init is
 * refused while LoggerOff holds, and Release clears the cached settings so the next write
 * initializes again. Method returns a start time meant for a Result overload, and the *AndTrace
 * variants also write a one-line marker through System.Diagnostics.Trace.
 */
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
using valvivex.lib;

// ReSharper disable once CheckNamespace
namespace valvivex.interaction.logger
{

    [ComVisible(false)]
    public static class Logger
    {
        /// <summary>
        /// Serializes the multi-line blocks written by LogWrite so lines from concurrent calls do
        /// not interleave; it also guards the reading kept in lastUsingMemoryValue, since
        /// UsedMemory is only called inside it.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// When true, the Exception overloads hand a requested failure to
        /// ValvivexContainer.FailException; when false they rethrow the exception instead.
        /// </summary>
        public static bool ShowErrorRequested = true;
        /// <summary>
        /// logger je ve vývoji při překladu aplikace
        /// runtime v produkčním běhu
        /// </summary>
        public static BooleanSwitch ssLoggerEnabled = new BooleanSwitch(
              typeof(Logger).Name.ToLowerInvariant(),
              $"Protokoluje se rozhraní {typeof(Logger)}", "1");
        /// <summary>
        /// Receives a line only when the caller's writeToLog flag is true, while the console copy
        /// is written in every case.
        /// </summary>
        private static LoggerTraceListener Listener { get; set; } = new LoggerTraceListener();
        /// <summary>
        /// Sticky switch: once LoggerOff computes true it stays true and is never re-read.
        /// </summary>
        private static bool _logoff { get; set; } = false;
        /// <summary>
        /// je povolelní logovací mechanismu 
        /// </summary>
        public static bool LoggerOff
        {
            get
            {
                // While still false the check repeats on every read, so the switch or
                // configuration can turn logging off later but cannot turn it back on.
                if (!_logoff)
                {
                    // Off when the BooleanSwitch named "logger" (the lower-cased class name,
                    // enabled by its default value "1") is disabled, or when the LoggerOff setting
                    // reads "1".
                    _logoff = !ssLoggerEnabled.Enabled || ConfigHelper.GetString("LoggerOff", "0") == "1";
                }
                return _logoff;
            }
        }

        /// <summary>
        /// Private memory size seen at the previous UsedMemory call; it starts at 0, so the first
        /// reported change equals the whole current size.
        /// </summary>
        private static long lastUsingMemoryValue = 0;

        #region "**properties"
        /// <summary>
        /// Cached settings reference; null means Init has not succeeded yet or Release ran, and
        /// each writer retries Init in that case.
        /// </summary>
        private static LoggerSettings logger { get; set; } = null;

        #endregion

        #region "**sourceFunction"
        /// <summary>
        /// Core formatter for all categories: writeToLog decides whether method and variable lines
        /// reach the listener, methodType labels the header, exc adds exception lines and
        /// methodBase supplies module name and signature. Null entries in param are skipped, so
        /// callers may pass partly filled arrays.
        /// </summary>
        private static void LogWrite(bool writeToLog, string methodType, Exception exc, MethodBase methodBase
            , params LoggerParams[] param)
        {
            if (LoggerSettings.Disposed)
            {
                // pokoušíme se zapisovat do logu přestože již proces disposnut
                return;
            }
            // Lazy first-time setup; if Init refuses because logging is off, nothing is written.
            if (logger == null && !Init())
            {
                return;
            }
            string title = "[{0} {1}]|{2}|{3}";
            // Header repeated on every line of this block: executing assembly name and version, a
            // timestamp to ten-thousandths of a second, and the category label.
            string head = string.Format(title, Assembly.GetExecutingAssembly().GetName().Name,
                                        Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                                        DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff"), methodType);
            string modul = "MethodLogger";
            // Without a method the module shows as MethodLogger, as for Params; dots are removed
            // from the method name, so a constructor .ctor appears as ctor.
            if (methodBase != null)
            {
                modul = methodBase.DeclaringType.Name + "." + methodBase.Name.Replace(".", "");
            }
            string properties = "";
            if (methodBase != null)
            {
                // Rebuilds the signature as text, e.g. Foo(int a, out string b) gives
                // "System.Int32 a, out System.String& b": out and ref prefixes come from IsOut and
                // IsByRef, and no comma follows the last position.
                foreach (ParameterInfo item in methodBase.GetParameters())
                {
                    if (item.IsOut) properties += "out ";
                    if (item.ParameterType.IsByRef && !item.IsOut) properties += "ref ";
                    properties += item.ParameterType?.ToString() + " " + item.Name;
                    if (item.Position != methodBase.GetParameters().Count() - 1) properties += ", ";
                }
            }
            lock (_lock)
            {
                // The separator goes to the listener only when LoggedSeparator is set; writing it
                // inside the lock keeps it in front of its own block.
                Write(LoggerSettings.Settings?.LoggedSeparator ?? false, $"{head}|-----------: --------------------------------------------------------------------------------------------------------");

                // Source line of the first frame outside this file, or empty or null when it
                // cannot be found; it chooses between the two line formats below.
                string numberLine = GetNumberLine();

                string memory = "";
                // Memory figures are gathered only when LoggedMemory is on, because UsedMemory
                // also moves the baseline for the next change value.
                if (LoggerSettings.Settings?.LoggedMemory ?? false)
                {
                    memory = ", memory: " + UsedMemory();
                }

                if (string.IsNullOrEmpty(numberLine))
                {
                    Write(writeToLog, "{0}|Method name:\t{1}({2}) {3}", head, modul, properties, memory);
                }
                else
                {
                    Write(writeToLog, "{0}|Method name:\t{1}({2}) {3}, line: {4}", head, modul, properties, memory, numberLine);
                };

                if (param != null)
                {
                    string tmp;
                    foreach (LoggerParams item in param)
                    {
                        // Unused slots of the pre-sized arrays from the HTTP methods are null and
                        // are skipped here.
                        if (item != null)
                        {
                            if (item.value != null)
                            {
                                // Newlines are stripped so each value stays on one line; the >> <<
                                // markers make leading or trailing spaces visible.
                                tmp = item.value.ToString().Replace(Environment.NewLine, "");

                                Write(writeToLog, $"{head}|Variable:\t\t{item.name}: >>{tmp}<<");
                            }
                            else
                            {
                                Write(writeToLog, $"{head}|Variable:\t\t{item.name}: >>null<<");
                            }
                        }
                    };
                };

                // Exception lines are gated by LoggedException, defaulting to on when settings are
                // missing, independently of writeToLog.
                if (exc != null)
                {
                    Write(LoggerSettings.Settings?.LoggedException ?? true,
                        "{0}|Source\t\t: {1}", head, exc.Source?.ToString().Trim());
                    Write(LoggerSettings.Settings?.LoggedException ?? true,
                        "{0}|Method\t\t: {1}", head, exc.TargetSite?.Name);
                    Write(LoggerSettings.Settings?.LoggedException ?? true,
                        "{0}|Errors\t\t: {1}", head, exc.Message);
                    // Every stack trace line gets the same header and Trace prefix, so a
                    // multi-line trace stays attributable to this block.
                    Write(LoggerSettings.Settings?.LoggedException ?? true,
                        "{0}|Trace\t\t: {1}", head, exc.StackTrace?.ToString().Replace(Environment.NewLine, Environment.NewLine + ($"{head}|Trace\t\t: ")));

                    // The exception message also goes to System.Diagnostics.Trace with the *
                    // marker, whatever the category flags are.
                    WriteToTrace(modul, "*", exc.Message);
                };

            }
        }

        /// <summary>
        /// Writes one line to System.Diagnostics.Trace; type is a marker such as + for entry, - for
        /// result or * for failures, placed directly before the method name with no separator.
        /// </summary>
        private static void WriteToTrace(string methodName, string type, string message = "")
        {
            StringBuilder head = new StringBuilder();

            try
            {
                // Example: assembly A, type "+", method "Svc.Run" and message "x" give
                // "[A]|+Svc.Run|<sortable time>|x".
                head.Append("[").Append(Assembly.GetExecutingAssembly().GetName().Name).Append("]").
                    Append("|").Append(type).Append(methodName).Append("|").Append(DateTime.Now.ToString("s")).
                    Append("|").Append(message);
                Trace.WriteLine(head.ToString());
            }
            catch (Exception e)
            {
                // If building the line fails, a fallback line carrying the failure message is
                // written instead, so tracing does not throw to the caller.
                Trace.WriteLine("[" + Assembly.GetExecutingAssembly().GetName().Name + "]|*|" + e.Message + "|" + DateTime.Now.ToString("s") + "|");
            }
            finally
            {
                head.Clear();
            }
        }

        /// <summary>
        /// Walks frames from the innermost and takes the first whose text does not mention
        /// Logger.cs, returning the fifth colon-separated piece of that text; an exception while
        /// splitting gives null, and if every frame mentions Logger.cs the last frame's full text
        /// is returned.
        /// </summary>
        private static string GetNumberLine()
        {
            StackTrace st = new StackTrace(true);

            bool find = false;
            string result = String.Empty;

            try
            {
                for (int i = 0; i < st.FrameCount; i++)
                {
                    if (find) break;
                    result = st.GetFrame(i).ToString();
                    if (!result.Contains("Logger.cs"))
                    {
                        find = true;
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

        /// <summary>
        /// Writes a preformatted line; for the console, text longer than 5120 characters is cut to
        /// its first and last 1024 characters around a marker. A 6000-character line keeps
        /// characters 0–1023 and 4976–5999, while the listener receives messageToLog as given.
        /// </summary>
        private static void Write(bool writeToLog, string messageToLog)
        {
            string content = messageToLog;

            // Shortening is active for any LoggerResponseContentSize of 0 or more; -1 or lower
            // turns it off.
            if (LoggerSettings.Settings.LoggerResponseContentSize > -1 && content.Length > 5120)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(content.Substring(0, 1024));
                sb.AppendLine("");
                sb.AppendLine("");
                sb.AppendLine(" ... (zkráceno) ... ");
                sb.AppendLine("");
                sb.Append(content.Substring(content.Length - 1024, 1024));

                content = sb.ToString();
            };

            Console.WriteLine(content);
            if (writeToLog) Listener.WriteLine(messageToLog);
        }
        /// <summary>
        /// Composite-format variant: string arguments longer than 5120 characters are cut to their
        /// first and last 1024 characters before formatting.
        /// </summary>
        private static void Write(bool writeToLog, string messageToLog, params object[] args)
        {
            string content = messageToLog;
            // tmpArgs refers to the same array as args, so the shortened strings replace the
            // caller's arguments and also reach the listener line formatted at the end.
            object[] tmpArgs = args;

            if (LoggerSettings.Settings.LoggerResponseContentSize > -1)
            {
                int i = 0;
                foreach (object item in tmpArgs)
                {
                    if (item is string str && str.Length > 5120)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(str.Substring(0, 1024));
                        sb.AppendLine("");
                        sb.AppendLine("");
                        sb.AppendLine(" ... (zkráceno) ...");
                        sb.AppendLine("");
                        sb.Append(str.Substring(str.Length - 1024, 1024));
                        tmpArgs[i] = sb.ToString();
                    };
                    i++;
                }
            };

            Console.WriteLine(content, tmpArgs);
            if (writeToLog) Listener.WriteLine(string.Format(messageToLog, args));
        }

        /// <summary>
        /// Routes Info calls into LogWrite under LoggedInfo, turning a non-empty message into a
        /// leading Message variable.
        /// </summary>
        private static void WriteInfo(MethodBase methodBase, string message, LoggerParams[] inParams = null)
        {
            if (logger == null && !Init())
            {
                return;
            }
            string val = string.Format("[{0} {1}]|{2}|{3}|", Assembly.GetExecutingAssembly().GetName().Name,
                                       Assembly.GetExecutingAssembly().GetName().Version,
                                       DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff"), "Info");
            if (methodBase != null)
            {
                val += methodBase.DeclaringType.Name + "." + methodBase.Name.Replace(".", "");
            }

            // With extra values, Message comes first: message "start" with (id: 5) logs Message:
            // >>start<< and then id: >>5<<.
            if (inParams != null && inParams.Count() > 0)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    inParams = new[] { new LoggerParams("Message", message) }.Concat(inParams).ToArray();
                }
                if (methodBase != null)
                {
                    LogWrite(LoggerSettings.Settings?.LoggedInfo ?? false, "Info", null, methodBase, inParams);
                }
                else
                {
                    LogWrite(LoggerSettings.Settings?.LoggedInfo ?? false, "Info", null, null, inParams);
                }
            }
            else
            {
                // With no values, the message alone becomes the only variable, and an empty
                // message leaves just the method line.
                if (!string.IsNullOrEmpty(message))
                {
                    LogWrite(LoggerSettings.Settings?.LoggedInfo ?? false, "Info", null, methodBase, new LoggerParams("Message", message));
                }
                else
                {
                    LogWrite(LoggerSettings.Settings?.LoggedInfo ?? false, "Info", null, methodBase);
                }
            }
        }

        /// <summary>
        /// Returns false while LoggerOff holds; otherwise loads settings, caches them in logger and
        /// compresses old logs when CompressLog is set, then returns true.
        /// </summary>
        private static bool Init()
        {
            if (LoggerOff)
                return false;

            // Settings are loaded except when the core's AisType equals this value; a null
            // ComStarter.Core also leads to Load.
            if (ComStarter.Core?.AisType != "GALNOBEX")
                LoggerSettings.Settings.Load();

            logger = LoggerSettings.Settings;
            if (LoggerSettings.Settings.CompressLog)
            {
                using (LoggerCleaner cleaner = new LoggerCleaner())
                {
                    cleaner.FindAndCompressOldLog();
                };
            };
            return true;
        }

        #endregion

        #region "**public function"
        /// <summary>
        /// Release logger
        /// </summary>
        public static void Release()
        {
            // The entry line is attributed to Release itself, because Method looks two frames
            // above its own helper call; clearing logger afterwards makes a later write run Init
            // again.
            Method();
            LoggerSettings.Release();
            logger = null;
        }
        /// <summary>
        /// Opens the log folder in Windows Explorer; does nothing when PathLog is empty or the
        /// directory does not exist.
        /// </summary>
        public static void OpenFolderLogs()
        {
            if (string.IsNullOrEmpty(LoggerSettings.Settings.PathLog))
            {
                return;
            }
            if (Directory.Exists(LoggerSettings.Settings.PathLog))
            {
                Process.Start("explorer.exe", LoggerSettings.Settings.PathLog);
            }
        }

        /// <summary>
        /// Makes sure settings are initialized before switching them to full logging; nothing
        /// happens while logging is off.
        /// </summary>
        public static void Fulllog()
        {
            if (logger == null && !Init())
            {
                return;
            }
            LoggerSettings.Settings.FullLog();
        }

        /// <summary>
        /// Writes one Hint line under LoggedHint that names the caller and, when it is available,
        /// its source line as Hint(line).
        /// </summary>
        public static void Hint(string message)
        {
            if (LoggerSettings.Disposed)
            {
                // pokoušíme se zapisovat do logu přestože již proces disposnut
                return;
            }
            if (logger == null && !Init())
            {
                return;
            }
            string tmp = String.Format("[{0} {1}]|{2}|{3}|", Assembly.GetExecutingAssembly().GetName().Name.ToString(), Assembly.GetExecutingAssembly().GetName().Version.ToString(), DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff"), "Hint");
            // Level 2 skips GetSourceMethod and Hint itself, giving Hint's caller.
            MethodBase sourceMethod = GetSourceMethod();
            tmp += sourceMethod.DeclaringType.Name + "." + sourceMethod.Name.Replace(".", "");
            string numberLine = GetNumberLine();
            if (string.IsNullOrEmpty(numberLine))
            {
                Write(LoggerSettings.Settings?.LoggedHint ?? false,
                    string.Format("{0}|Hint\t: {1}", tmp, message));
            }
            else
            {
                Write(LoggerSettings.Settings?.LoggedHint ?? false,
                    string.Format("{0}|Hint({2})\t: {1}", tmp, message, numberLine));
            }
        }



        /// <summary>
        /// Logs only the caller's name and signature as an Info block.
        /// </summary>
        public static void Info()
        {
            WriteInfo(GetSourceMethod(), null);
        }

        public static void Info(params LoggerParams[] inParams)
        {
            WriteInfo(GetSourceMethod(), null, inParams);
        }

        public static void Info(string message, params LoggerParams[] inParams)
        {
            if (LoggerSettings.Disposed)
            {
                // pokoušíme se zapisovat do logu přestože již proces disposnut
                return;
            }
            // Both branches pass the values through; a null array reaches WriteInfo and takes its
            // message-only path.
            if (inParams != null)
            {
                WriteInfo(GetSourceMethod(), message, inParams);
            }
            else
            {
                WriteInfo(GetSourceMethod(), message, null);
            }
        }


        /// <summary>
        /// Logs a Warning block with the caller's signature and the given values under
        /// LoggedWarning.
        /// </summary>
        public static void Warning(params LoggerParams[] inParams)
        {
            // pokoušíme se zapisovat do logu přestože již proces disposnut
            if (LoggerSettings.Disposed)
            {
                return;
            }
            LogWrite(LoggerSettings.Settings?.LoggedWarning ?? false, "Warning", null, GetSourceMethod(),
                inParams != null ? inParams : null);
        }

        public static void Warning(string message, params LoggerParams[] inParams)
        {
            // The message becomes the first variable, ahead of the caller's values.
            inParams = new[] { new LoggerParams("Message", message) }.Concat(inParams).ToArray();
            // pokoušíme se zapisovat do logu přestože již proces disposnut
            if (LoggerSettings.Disposed)
            {
                return;
            }
            LogWrite(LoggerSettings.Settings?.LoggedWarning ?? false, "Warning", null, GetSourceMethod(), inParams);
        }

        /// <summary>
        /// Frame 0 is GetSourceMethod, frame 1 the public logger method and frame 2, the default,
        /// its caller; helpers that sit one call deeper pass 3.
        /// </summary>
        private static MethodBase GetSourceMethod(int level = 2)
        {
            StackTrace stackTrace = new StackTrace();
            StackFrame stackFrame = stackTrace.GetFrame(level);
            MethodBase method = stackFrame.GetMethod();
            return MethodBase.GetMethodFromHandle(method.MethodHandle);
        }

        /// <summary>
        /// Logs the caller's entry and returns the current time, to be passed later to a Result or
        /// ResultAndTrace overload that takes startTime, for the duration.
        /// </summary>
        public static DateTime Method()
        {
            DateTime startTime = DateTime.Now;
            try
            {
                if (LoggerSettings.Disposed)
                {
                    // pokoušíme se zapisovat do logu přestože již proces disposnut
                    return startTime;
                }
                LogWrite(LoggerSettings.Settings?.LoggedInputMethod ?? false, "Method", null, GetSourceMethod());
            }
            catch
            {
                // Any failure while logging becomes an isNull trace marker with the caller's name,
                // so entry logging does not throw.
                WriteToTrace(GetSourceMethod().Name, "*", "isNull");
            }
            return startTime;
        }
        public static DateTime MethodAndTrace()
        {
            // Only the method name is traced here, while the overloads with values trace
            // Type.Method; the + marker is written before the disposal check, so it appears even
            // after disposal.
            WriteToTrace(GetSourceMethod().Name, "+", "");

            DateTime startTime = DateTime.Now;
            if (LoggerSettings.Disposed)
            {
                // pokoušíme se zapisovat do logu přestože již proces disposnut
                return startTime;
            }
            LogWrite(LoggerSettings.Settings?.LoggedInputMethod ?? false, "Method", null, GetSourceMethod());
            return startTime;
        }

        public static DateTime Method(params LoggerParams[] inParams)
        {
            // pokoušíme se zapisovat do logu přestože již proces disposnut
            DateTime startTime = DateTime.Now;

            if (LoggerSettings.Disposed)
            {
                return startTime;
            }
            LogWrite(LoggerSettings.Settings?.LoggedInputMethod ?? false, "Method", null, GetSourceMethod(), inParams);
            return startTime;
        }

        /// <summary>
        /// Besides the Method block, the values are joined by | into the + trace line; nulls add
        /// nothing, so 5, null, "x" gives "5||x", while leading nulls vanish entirely.
        /// </summary>
        public static DateTime MethodAndTrace(params LoggerParams[] inParams)
        {
            string message = "";
            foreach (LoggerParams item in inParams)
            {
                if (!string.IsNullOrEmpty(message)) message += "|";
                message += item.value?.ToString();
            }

            WriteToTrace(GetSourceMethod().DeclaringType.Name + "." + GetSourceMethod().Name, "+", message);

            DateTime startTime = DateTime.Now;
            if (LoggerSettings.Disposed)
            {
                // pokoušíme se zapisovat do logu přestože již proces disposnut
                return startTime;
            }
            LogWrite(LoggerSettings.Settings?.LoggedInputMethod ?? false, "Method", null, GetSourceMethod(), inParams);
            return startTime;
        }

        /// <summary>
        /// Logs a Result block for the caller under LoggedResultMethod, without a duration.
        /// </summary>
        public static void Result()
        {
            // pokoušíme se zapisovat do logu přestože již proces disposnut
            if (LoggerSettings.Disposed)
            {
                return;
            }
            LogWrite(LoggerSettings.Settings?.LoggedResultMethod ?? false, "Result", null, GetSourceMethod());
        }

        public static void ResultAndTrace()
        {

            // The - trace marker is written before the disposal check.
            WriteToTrace(GetSourceMethod().DeclaringType.Name + "." + GetSourceMethod().Name, "-", "");

            try
            {
                // pokoušíme se zapisovat do logu přestože již proces disposnut
                if (LoggerSettings.Disposed)
                {
                    return;
                }
                LogWrite(LoggerSettings.Settings?.LoggedResultMethod ?? false, "Result", null, GetSourceMethod());
            }
            catch
            {
                // modulName looks one frame deeper because it is called from inside this method;
                // failures collapse into an isNull marker.
                WriteToTrace(modulName(), "*", "isNull");
            }
        }

        private static string modulName()
        {
            // Level 3 skips GetSourceMethod, modulName and the calling logger method to reach that
            // method's caller.
            MethodBase sourceMethod = GetSourceMethod(3);
            return sourceMethod.DeclaringType.Name + "." + sourceMethod.Name.Replace(".", "");
        }


        public static void Result(DateTime startTime)
        {
            // Starting from an empty array, Duration yields a single Duration (ms) variable.
            LoggerParams[] param = new LoggerParams[0];
            param = Duration(startTime, param);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(), param);
        }

        /// <summary>
        /// Traces - for the caller, then logs the Result block with the elapsed time.
        /// </summary>
        public static void ResultAndTrace(DateTime startTime)
        {
            WriteToTrace(GetSourceMethod().DeclaringType.Name + "." + GetSourceMethod().Name, "-", "");

            LoggerParams[] param = new LoggerParams[0];
            param = Duration(startTime, param);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(), param);
        }

        /// <summary>
        /// Logs the given values as the caller's result.
        /// </summary>
        public static void Result(params LoggerParams[] inParams)
        {
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(), inParams);
        }
        /// <summary>
        /// Same joining as MethodAndTrace: the values go into the - trace line, then into the
        /// Result block.
        /// </summary>
        public static void ResultAndTrace(params LoggerParams[] inParams)
        {
            string message = "";
            foreach (LoggerParams item in inParams)
            {
                if (!string.IsNullOrEmpty(message)) message += "|";
                message += item.value?.ToString();
            }

            WriteToTrace(GetSourceMethod().DeclaringType.Name + "." + GetSourceMethod().Name, "-", message);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(), inParams);
        }
        /// <summary>
        /// Duration is placed first, before the caller's values.
        /// </summary>
        public static void Result(DateTime startTime, params LoggerParams[] inParams)
        {
            inParams = Duration(startTime, inParams);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(), inParams);
        }
        public static void ResultAndTrace(DateTime startTime, params LoggerParams[] inParams)
        {
            string message = "";
            foreach (LoggerParams item in inParams)
            {
                if (!string.IsNullOrEmpty(message)) message += "|";
                message += item.value?.ToString();
            }

            WriteToTrace(GetSourceMethod().DeclaringType.Name + "." + GetSourceMethod().Name, "-", message);

            inParams = Duration(startTime, inParams);
            LogWrite(LoggerSettings.Settings.LoggedResultMethod, "Result", null, GetSourceMethod(), inParams);
        }

        /// <summary>
        /// Prepends the time elapsed since startTime in milliseconds, e.g. a start 1.5 s earlier
        /// gives Duration (ms) of about 1500, with fractional digits; Concat builds a new array, so
        /// the caller's array is left unchanged.
        /// </summary>
        private static LoggerParams[] Duration(DateTime startTime,
            params LoggerParams[] inParams)
        {
            TimeSpan duration = DateTime.Now - startTime;
            LoggerParams duration2 =
                new LoggerParams("Duration (ms)", duration.TotalMilliseconds.ToString());
            inParams = new LoggerParams[] { duration2 }.Concat(inParams).ToArray();
            return inParams;
        }

        /// <summary>
        /// Logs free-standing values without a method: the label falls back to Params when empty,
        /// and the module shows as MethodLogger because no method is passed.
        /// </summary>
        public static void Params(string methodName, params LoggerParams[] inParams)
        {
            if (string.IsNullOrEmpty(methodName))
            {
                methodName = "Params";
            }
            LogWrite(LoggerSettings.Settings.LoggedParams, methodName, null, null, inParams);
        }

        public static void Params(params LoggerParams[] inParams)
        {
            Params("Params", inParams);
        }

        /// <summary>
        /// Logs exc for the caller. With showErrorOrThrow set it then either hands exc to
        /// ValvivexContainer.FailException, when ShowErrorRequested is true, or rethrows it; with
        /// the flag false it only logs.
        /// </summary>
        public static void Exception(Exception exc, bool showErrorOrThrow = false)
        {
            MethodBase sourceMethod = GetSourceMethod();
            LogWrite(LoggerSettings.Settings.LoggedException, "Exception", exc, sourceMethod);
            if (ShowErrorRequested & showErrorOrThrow)
            {
                try
                {
                    ValvivexContainer.FailException(exc,
                        string.Format("{0}.{1}", sourceMethod.DeclaringType.Name, sourceMethod.Name.Replace(".", "")),
                        new StackTrace(true));
                }
                catch
                {
                    throw;
                }
            }
            if (ShowErrorRequested == false & showErrorOrThrow)
            {
                // ExceptionDispatchInfo keeps the original stack trace instead of starting a new
                // one at this line.
                ExceptionDispatchInfo.Capture(exc).Throw();
            }
        }

        /// <summary>
        /// Unlike the bool overload, this one always acts after logging: FailException when
        /// ShowErrorRequested is set, otherwise a rethrow.
        /// </summary>
        public static void Exception(Exception exc, params LoggerParams[] inParams)
        {
            MethodBase sourceMethod = GetSourceMethod();
            LogWrite(LoggerSettings.Settings.LoggedException, "Exception", exc, sourceMethod, inParams);
            if (ShowErrorRequested)
            {
                try
                {
                    ValvivexContainer.FailException(exc,
                        string.Format("{0}.{1}", sourceMethod.DeclaringType.Name, sourceMethod.Name.Replace(".", "")),
                        new StackTrace(true));
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                ExceptionDispatchInfo.Capture(exc).Throw();
            }

        }

        /// <summary>
        /// Values are logged together with exc, and showErrorOrThrow gates the FailException or
        /// rethrow step as in the bool overload.
        /// </summary>
        public static void Exception(Exception exc, bool showErrorOrThrow,
            params LoggerParams[] inParams)
        {
            MethodBase sourceMethod = GetSourceMethod();
            LogWrite(LoggerSettings.Settings.LoggedException, "Exception", exc, sourceMethod, inParams);
            if (ShowErrorRequested & showErrorOrThrow)
            {
                ValvivexContainer.FailException(exc,
                    string.Format("{0}.{1}", sourceMethod.DeclaringType.Name, sourceMethod.Name.Replace(".", "")),
                    new StackTrace(true));
            }
            else if (ShowErrorRequested == false & showErrorOrThrow)
            {
                ExceptionDispatchInfo.Capture(exc).Throw();
            }
        }

        /// <summary>
        /// Logs a WebRequest block with timeout, method, authentication level, content type and
        /// length, URI, headers and body, always writing to the listener whatever the category
        /// flags are.
        /// </summary>
        public static void HttpRequest(WebRequest request, byte[] data)
        {
            int cnt = 0;
            // Fixed capacity of 100 entries; unused slots stay null and LogWrite skips them.
            LoggerParams[] par = new LoggerParams[100];
            void AddParams(string key, string value) => par[cnt++] = new LoggerParams(key, value);

            AddParams("-->Request.Timeout", request.Timeout.ToString());
            AddParams("-->Request.Method", request.Method.ToString());
            AddParams("-->Request.AuthenticationLevel", request.AuthenticationLevel.ToString());
            if (request.ContentType != null)
                AddParams("-->Request.ContentType", request.ContentType.ToString());

            // ContentLength is added under the same ContentType check, so it is logged only when a
            // content type is set.
            if (request.ContentType != null)
                AddParams("-->Reqeust.ContentLength", request.ContentLength.ToString());

            AddParams("-->Request.Uri", request.RequestUri.ToString());

            foreach (string k in request.Headers.AllKeys)
            {
                // Any header whose name contains Authorization is logged with a masked value.
                if (k.Contains("Authorization"))
                    AddParams("-->Request.Headers." + k, "***********");
                else
                    AddParams("-->Request.Headers." + k, request.Headers[k].ToString());
            }
            // The request body is decoded as UTF-8 for display.
            AddParams("-->Request.Data", Encoding.UTF8.GetString(data));
            LogWrite(true, "WebRequest", null, GetSourceMethod(), par);
        }

        /// <summary>
        /// Reads the whole body as UTF-8, logs a WebResponse block with status, metadata, headers
        /// and body, and returns the body; a null response returns null without logging.
        /// </summary>
        public static string HttpResponse(WebResponse response)
        {
            string responseBuffer = null;
            int cnt = 0;

            if (response != null)
            {
                // Room for every header plus the five fixed entries and the body line.
                LoggerParams[] par = new LoggerParams[response.Headers.Count + 10];
                void AddParams(string key, string value) => par[cnt++] = new LoggerParams(key, value);

                // The cast requires an HttpWebResponse; other WebResponse types throw
                // InvalidCastException here.
                HttpWebResponse webResponse = (HttpWebResponse)response;
                AddParams("<--Response.StatusCode", ((int)webResponse.StatusCode).ToString());
                AddParams("<--Response.ContentLength", response.ContentLength.ToString());
                AddParams("<--Response.ContentType", response.ContentType.ToString());
                AddParams("<--Response.ResponseUri", response.ResponseUri.ToString());
                AddParams("<--Response.IsFromCache", response.IsFromCache.ToString());

                foreach (string k in response.Headers.AllKeys)
                {
                    // Headers whose names contain Authorization are left out entirely, where
                    // HttpRequest masks them.
                    if (!k.Contains("Authorization"))
                    {
                        AddParams("<--Response.Headers." + k, response.Headers[k].ToString());
                        // Header collection stops once 100 entries exist, counting the five fixed
                        // ones.
                        if (cnt == 100)
                        {
                            break;
                        }
                    }
                }
                // The block is logged in finally, so it is written even when reading the body
                // throws; that exception still propagates afterwards.
                try
                {
                    using (StreamReader rw = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        responseBuffer = rw.ReadToEnd();
                    }
                }
                finally
                {
                    if (responseBuffer != null)
                    {
                        string data = null;
                        // The body is logged whole when LoggerResponseContentSize is negative or
                        // larger than the body length; otherwise half of that size is kept from
                        // each end.
                        if (LoggerSettings.Settings.LoggerResponseContentSize < 0 || responseBuffer.Length < LoggerSettings.Settings.LoggerResponseContentSize)
                        {
                            data = responseBuffer;
                        }
                        else
                        {
                            // Example: size 1000 and a 5000-character body keep characters 0–499
                            // and 4500–4999, with a marker reporting 4000 removed.
                            int half = LoggerSettings.Settings.LoggerResponseContentSize / 2;
                            StringBuilder collapsed = new StringBuilder();
                            collapsed.Append(responseBuffer.Substring(0, half));
                            collapsed.AppendLine("");
                            collapsed.AppendLine(Environment.NewLine);
                            collapsed.AppendLine(string.Format(" <!-- ... (zkráceno o {0} B) ... -->",
                                (responseBuffer.Length - (half * 2))));
                            collapsed.AppendLine(Environment.NewLine);
                            collapsed.AppendLine("");
                            collapsed.Append(responseBuffer.Substring(responseBuffer.Length - half, half));
                            data = collapsed.ToString();
                        }
                        AddParams("<--Response.Data", data);
                    }
                    LogWrite(true, "WebResponse", null, GetSourceMethod(), par);
                };
            }
            return responseBuffer;
        }

        /// <summary>
        /// 2022-05-09 - Zjistit odpoved serveru a zalogovat
        /// </summary>
        /// <param name="response"></param>
        /// <returns>
        /// obsah odpovědi ve formátu stringu
        /// HTTP-Status-Code
        /// </returns>
        public static ResponseData HttpResponseData(WebResponse response)
        {
            int cnt = 0;
            // Returns status code and body together, logs under LoggedHttpResponse and skips the
            // LoggerResponseContentSize collapse; a null response yields an empty ResponseData.
            ResponseData responseData = new ResponseData();
            if (response != null)
            {
                LoggerParams[] par = new LoggerParams[response.Headers.Count + 10];
                void AddParams(string key, string value) => par[cnt++] = new LoggerParams(key, value);

                HttpWebResponse webResponse = (HttpWebResponse)response;

                responseData.ResponseCode = (int)webResponse.StatusCode;

                AddParams("-->Response.StatusCode", responseData.ResponseCode?.ToString());
                AddParams("<--Response.ContentLength", response.ContentLength.ToString());
                AddParams("<--Response.ContentType", response.ContentType.ToString());
                AddParams("<--Response.ResponseUri", response.ResponseUri.ToString());
                AddParams("<--Response.IsFromCache", response.IsFromCache.ToString());

                foreach (string k in response.Headers.AllKeys)
                {
                    // Authorization headers are masked under a fixed name rather than dropped.
                    if (k.Contains("Authorization"))
                    {
                        AddParams("<--Response.Headers.Authorization", "***********");
                    }
                    else
                    {
                        AddParams("<--Response.Headers." + k, response.Headers[k].ToString());
                        if (cnt == 100)
                        {
                            break;
                        }
                    }
                }
                // As in HttpResponse, logging happens in finally even when reading the body fails.
                try
                {
                    using (StreamReader rw = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        responseData.ResponseBody = rw.ReadToEnd();
                    }
                }
                finally
                {
                    if (responseData != null)
                    {
                        AddParams("<--Response.Data", responseData.ResponseBody);
                    }
                    LogWrite(LoggerSettings.Settings.LoggedHttpResponse, "WebResponse", null, GetSourceMethod(), par);
                };
            }

            return responseData;
        }

        /// <summary>
        /// Copies the body into a MemoryStream and logs its size; the body text is logged only when
        /// loggerResponseContent is true. A null response returns null.
        /// </summary>
        public static MemoryStream HttpResponseBinary(WebResponse response, bool loggerResponseContent)
        {
            MemoryStream resultStream = new MemoryStream();

            if (response == null)
            {
                return null;
            }
            int cnt = 0;
            LoggerParams[] par = new LoggerParams[response.Headers.Count + 10];
            void AddParams(string key, string value) => par[cnt++] = new LoggerParams(key, value);

            AddParams("<--Response.ContentLength", response.ContentLength.ToString());
            AddParams("<--Response.ContentType", response.ContentType.ToString());
            AddParams("<--Response.ResponseUri", response.ResponseUri.ToString());
            AddParams("<--Response.IsFromCache", response.IsFromCache.ToString());

            // Headers are logged with no name filter and no 100-entry limit here.
            foreach (string k in response.Headers.AllKeys)
            {
                AddParams("<--Response.Headers." + k, response.Headers[k].ToString());
            }
            try
            {
                response.GetResponseStream().CopyTo(resultStream);
            }
            finally
            {
                AddParams("<--Response.Stream.Size", resultStream.Length.ToString());
                if (loggerResponseContent)
                {
                    string data = null;
                    if (LoggerSettings.Settings.LoggerResponseContentSize < 0 || resultStream.Length < LoggerSettings.Settings.LoggerResponseContentSize)
                    {
                        // GetBuffer exposes the underlying array, which can be longer than the
                        // data, so only the first Length bytes are decoded.
                        data = Encoding.UTF8.GetString(resultStream.GetBuffer(), 0, (int)resultStream.Length);
                    }
                    else
                    {
                        // Collapsing works on bytes: half of LoggerResponseContentSize from each
                        // end is decoded as UTF-8, e.g. size 1000 on 5000 bytes keeps bytes 0–499
                        // and 4500–4999.
                        int half = LoggerSettings.Settings.LoggerResponseContentSize / 2;
                        StringBuilder collapsed = new StringBuilder();
                        collapsed.Append(Encoding.UTF8.GetString(resultStream.GetBuffer(), 0, half));
                        collapsed.AppendLine("");
                        collapsed.AppendLine(Environment.NewLine);
                        collapsed.AppendLine(string.Format(" <!-- ... (zkráceno o {0} B) ... -->",
                            resultStream.Length - (half * 2)));
                        collapsed.AppendLine(Environment.NewLine);
                        collapsed.AppendLine("");
                        collapsed.Append(Encoding.UTF8.GetString(resultStream.GetBuffer(),
                            (int)resultStream.Length - half, half));
                        data = collapsed.ToString();
                    }
                    AddParams("<--Response.Data", data);
                }
                LogWrite(LoggerSettings.Settings.LoggedHttpResponse, "WebResponse", null, GetSourceMethod(), par);
            }

            // Rewound so the caller reads from the start after the copy.
            resultStream.Position = 0;
            return resultStream;
        }

        /// <summary>
        /// Reports current private memory and its change since the previous call in thousands with
        /// group separators, so 2,500,000 bytes shows as "2,500 K"; it then moves the baseline.
        /// </summary>
        private static string UsedMemory()
        {
            Process proc = Process.GetCurrentProcess();
            string mem = string.Format("Current: {0}, Change: {1}", string.Format("{0:#,0, K}", proc.PrivateMemorySize64), string.Format("{0:#,0, K}", proc.PrivateMemorySize64 - lastUsingMemoryValue));
            lastUsingMemoryValue = proc.PrivateMemorySize64;
            proc = null;
            return mem;
        }

        /// <summary>
        /// Replaces the text of every node matched by each XPath with asterisks and returns the
        /// same document, so the caller's instance changes too; paths that match nothing are
        /// skipped.
        /// </summary>
        public static XmlDocument SafeXml(XmlDocument sourceXml, params string[] pathForHiden)
        {
            foreach (string hiden in pathForHiden)
            {
                if (sourceXml.SelectSingleNode(hiden) != null)
                {
                    foreach (XmlNode node in sourceXml.SelectNodes(hiden))
                        node.InnerText = "**************";
                }
            }
            return sourceXml;
        }

        /// <summary>
        /// Parses the string, then masks as above; a null or empty string gives an empty document.
        /// </summary>
        public static XmlDocument SafeXml(string sourceXml, params string[] pathForHiden)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                if (!string.IsNullOrEmpty(sourceXml))
                {
                    doc.LoadXml(sourceXml);
                }
                return SafeXml(doc, pathForHiden);
            }
            catch (Exception e)
            {
                // Failures from parsing or from an invalid XPath are logged through Exception; if
                // that returns, doc is returned in place of a masked result.
                Exception(e);
                return doc;
            }
        }
        #endregion
    }
}
