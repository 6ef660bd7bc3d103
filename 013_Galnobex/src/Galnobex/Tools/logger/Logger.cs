// The module logger of Galnobex.Tools, shaped on the module loggers of 023 (valvivex.interaction.logger.Logger)
// and 021: it writes through LoggerTraceListener into the rotating log that LoggerSettings describes
// (config section Galnobex_logger), and adds the HttpClient entries and the config-change handler that 013 calls.
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using valvivex.HttpService;
using valvivex.HttpServiceEvents;
using valvivex.lib;

namespace Galnobex.Tools.logger
{
    [ComVisible(false)]
    public static class Logger
    {
        private static readonly object _lock = new object();

        public static bool ShowErrorRequested = true;

        /// <summary>
        /// logger je ve vývoji při překladu aplikace, runtime v produkčním běhu
        /// </summary>
        public static BooleanSwitch ssLoggerEnabled = new BooleanSwitch(
              typeof(Logger).Name.ToLowerInvariant(),
              $"Protokoluje se rozhraní {typeof(Logger)}", "1");

        private static LoggerTraceListener Listener { get; set; }

        /// <summary>
        /// je vypnut logovací mechanismus
        /// </summary>
        public static bool LoggerOff
        {
            get
            {
                return !ssLoggerEnabled.Enabled || ConfigurationManager.AppSettings["LoggerOff"] == "1" || ConfigurationManager.AppSettings["LogOff"] == "1";
            }
        }

        private static bool Init()
        {
            if (LoggerOff || LoggerSettings.Settings == null)
                return false;
            if (Listener == null)
            {
                Listener = new LoggerTraceListener();
            }
            return true;
        }

        private static void LogWrite(bool writeToLog, string methodType, Exception exc, MethodBase methodBase, params LoggerParams[] param)
        {
            if (exc != null)
            {
                WriteToTrace(methodBase, "*", exc.Message);
            }
            if (!writeToLog)
                return;
            lock (_lock)
            {
                if (!Init())
                    return;
                string head = string.Format("[{0} {1}]|{2}|{3}", Assembly.GetExecutingAssembly().GetName().Name,
                    Assembly.GetExecutingAssembly().GetName().Version, DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ffff"), methodType);
                string modul = methodBase == null ? "MethodLogger" : methodBase.DeclaringType?.Name + "." + methodBase.Name.Replace(".", "");
                string properties = methodBase == null ? "" : string.Join(", ",
                    methodBase.GetParameters().Select(p => (p.IsOut ? "out " : "") + p.ParameterType + " " + p.Name));

                if (LoggerSettings.Settings.LoggedSeparator)
                    Listener.WriteLine($"{head}|-----------: --------------------------------------------------------------------------------------------------------");
                Listener.WriteLine($"{head}|Method name:\t{modul}({properties})");
                foreach (LoggerParams item in param ?? new LoggerParams[0])
                {
                    if (item != null)
                        Listener.WriteLine($"{head}|Variable:\t\t{item.name}: >>{item.value?.ToString().Replace(Environment.NewLine, "") ?? "null"}<<");
                }
                if (exc != null)
                {
                    Listener.WriteLine($"{head}|Source\t\t: {exc.Source?.Trim()}");
                    Listener.WriteLine($"{head}|Method\t\t: {exc.TargetSite?.Name}");
                    Listener.WriteLine($"{head}|Errors\t\t: {exc.Message}");
                    Listener.WriteLine($"{head}|Trace\t\t: " + exc.StackTrace?.Replace(Environment.NewLine, Environment.NewLine + $"{head}|Trace\t\t: "));
                }
            }
        }

        private static void WriteToTrace(MethodBase methodBase, string type, string message)
        {
            Trace.WriteLine("[" + Assembly.GetExecutingAssembly().GetName().Name + "]|" + type + methodBase?.Name + "|" + DateTime.Now.ToString("s") + "|" + message);
        }

        private static MethodBase GetSourceMethod(int level = 2)
        {
            return new StackTrace().GetFrame(level)?.GetMethod();
        }

        private static LoggerSettings Settings => LoggerSettings.Settings;

        public static void Info(string message, params LoggerParams[] inParams)
        {
            LogWrite(Settings?.LoggedInfo ?? false, "Info", null, GetSourceMethod(), new[] { new LoggerParams("Message", message) }.Concat(inParams).ToArray());
        }

        public static void Info(params LoggerParams[] inParams)
        {
            LogWrite(Settings?.LoggedInfo ?? false, "Info", null, GetSourceMethod(), inParams);
        }

        public static void Method()
        {
            LogWrite(Settings?.LoggedInputMethod ?? false, "Method", null, GetSourceMethod());
        }

        public static void Method(params LoggerParams[] inParams)
        {
            LogWrite(Settings?.LoggedInputMethod ?? false, "Method", null, GetSourceMethod(), inParams);
        }

        public static void Result()
        {
            LogWrite(Settings?.LoggedResultMethod ?? false, "Result", null, GetSourceMethod());
        }

        public static void Result(params LoggerParams[] inParams)
        {
            LogWrite(Settings?.LoggedResultMethod ?? false, "Result", null, GetSourceMethod(), inParams);
        }

        public static void Exception(Exception exc)
        {
            Exception(exc, false, GetSourceMethod(), null);
        }

        public static void Exception(Exception exc, bool showErrorOrThrow)
        {
            Exception(exc, showErrorOrThrow, GetSourceMethod(), null);
        }

        public static void Exception(Exception exc, bool showErrorOrThrow, params LoggerParams[] inParams)
        {
            Exception(exc, showErrorOrThrow, GetSourceMethod(), inParams);
        }

        private static void Exception(Exception exc, bool showErrorOrThrow, MethodBase sourceMethod, LoggerParams[] inParams)
        {
            LogWrite(Settings?.LoggedException ?? true, "Exception", exc, sourceMethod, inParams);
            if (ShowErrorRequested & showErrorOrThrow)
            {
                ValvivexContainer.FailException(exc,
                    string.Format("{0}.{1}", sourceMethod?.DeclaringType?.Name, sourceMethod?.Name.Replace(".", "")),
                    new StackTrace(true));
            }
            else if (ShowErrorRequested == false & showErrorOrThrow)
            {
                ExceptionDispatchInfo.Capture(exc).Throw();
            }
        }

        public static void HttpRequest(ClientRequest request)
        {
            if (request == null)
                return;
            var par = new[]
            {
                new LoggerParams("-->Request.Method", request.HttpMethod),
                new LoggerParams("-->Request.Uri", request.Uri),
                new LoggerParams("-->Request.Timeout", request.Client?.Timeout),
            }.Concat(Headers("-->Request.Headers.", request.Client?.DefaultRequestHeaders))
             .Concat(Headers("-->Request.Content.Headers.", request.Content?.Headers)).ToList();
            if (request.Content != null)
                par.Add(new LoggerParams("-->Request.Data", request.Content.ReadAsStringAsync().Result));
            LogWrite(Settings?.LoggedHttpRequest ?? false, "WebRequest", null, GetSourceMethod(), par.ToArray());
        }

        public static void HttpResponse(HttpClientResponseEvent response)
        {
            HttpResponseMessage message = response?.HttpResponse;
            if (message == null)
                return;
            var par = new[]
            {
                new LoggerParams("<--Response.StatusCode", (int)message.StatusCode),
                new LoggerParams("<--Response.Duration (ms)", response.Duration.TotalMilliseconds),
                new LoggerParams("<--Response.RequestUri", message.RequestMessage?.RequestUri),
            }.Concat(Headers("<--Response.Headers.", message.Headers))
             .Concat(Headers("<--Response.Content.Headers.", message.Content?.Headers)).ToList();
            if (message.Content != null)
                par.Add(new LoggerParams("<--Response.Data", message.Content.ReadAsStringAsync().Result));
            LogWrite(Settings?.LoggedHttpResponse ?? false, "WebResponse", null, GetSourceMethod(), par.ToArray());
        }

        public static void HttpResponse(HttpWebResponse response)
        {
            if (response == null)
                return;
            var par = new[]
            {
                new LoggerParams("<--Response.StatusCode", (int)response.StatusCode),
                new LoggerParams("<--Response.ContentLength", response.ContentLength),
                new LoggerParams("<--Response.ContentType", response.ContentType),
                new LoggerParams("<--Response.ResponseUri", response.ResponseUri),
            }.Concat(response.Headers.AllKeys.Where(k => !k.Contains("Authorization"))
                .Select(k => new LoggerParams("<--Response.Headers." + k, response.Headers[k])));
            LogWrite(Settings?.LoggedHttpResponse ?? false, "WebResponse", null, GetSourceMethod(), par.ToArray());
        }

        private static System.Collections.Generic.IEnumerable<LoggerParams> Headers(string prefix, System.Net.Http.Headers.HttpHeaders headers)
        {
            if (headers == null)
                return Enumerable.Empty<LoggerParams>();
            return headers.Select(h => new LoggerParams(prefix + h.Key,
                h.Key.Contains("Authorization") || h.Key.Contains("TOKEN") ? "***********" : string.Join(", ", h.Value)));
        }

        /// <summary>
        /// Změna konfiguračního souboru hostitele: nastavení logu se načte znovu.
        /// </summary>
        public static void ConfigChanged(object sender, FileSystemEventArgs e)
        {
            lock (_lock)
            {
                Settings?.Load();
            }
            Info(new LoggerParams("ConfigChanged", e?.FullPath));
        }
    }
}
