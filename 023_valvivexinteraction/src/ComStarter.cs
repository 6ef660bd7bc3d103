/*
 * Exposes drug-interaction services to COM clients, with each public method wrapping one service
 * call and turning failures into return codes or exception XML. Every instance bumps a shared
 * instance counter and replaces the shared static ModulCore, and the last Dispose clears it. The
 * authentication token is fetched once through the static TokenService and cached for the whole
 * process. The asynchronous calls require MonitorSemaphoreStarted first: they run
 * HighestInteraction on a background task and store the result under an id, which PickUpSemaforXml
 * or PickUpSemaforStr later hands back.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using valvivex.lib.General;
using valvivex.lib.Common;
using valvivex.interaction.Tools;
using valvivex.HttpServiceHelpers;
using Newtonsoft.Json;
using System.Security;
using Newtonsoft.Json.Linq;
using valvivex.interaction.logger;
using valvivex.lib.Token;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace valvivex.interaction
{
    /// <summary>
    /// Static members (Core, the token cache, the counter, TokenService, AutoShowExceptions) are
    /// shared by every instance in the process, while ObservableMonitor and _disposed belong to one
    /// instance.
    /// </summary>
    [ComVisible(true)]
    [Guid("D2A747EC-4AB9-4E9E-B75E-9B3B046996CA")]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
    [System.ComponentModel.Description("Startovací třída pro COM rozhraní")]
    public class ComStarter: IDisposable, ITokenClient
    {
        [ComVisible(false)]
        public static bool ShowErrorRequested { get; set; } = true;
        /// <summary>
        /// Replaced by every constructor call and set to null once the instance count falls back to
        /// zero.
        /// </summary>
        [ComVisible(false)]
        public static ModulCore Core { get; private set; }
        
        /// <summary>
        /// Token cache. Once it holds a value, no shown code refreshes or clears it.
        /// </summary>
        private static string _token = null;
        /// <summary>
        /// Only changed through Interlocked, so construction and disposal on different threads do
        /// not lose counts.
        /// </summary>
        private static int _instanceCount = 0;
        /// <summary>
        /// Keeps a second Dispose on the same instance from decrementing the shared counter again.
        /// </summary>
        private bool _disposed = false;
        
        [ComVisible(false)]
        public static string Token
        {
            get
            {
                // On the first read, DejToken(true) returns an XML response and only its "token"
                // value is kept. If TokenService is not set, the getter logs a warning and returns
                // null without caching, so a later read tries again.
                if (_token == null)
                {
                    if (TokenService == null)
                    {
                        Logger.Warning("TokenService nebyl nastaven. Token nelze získat.");
                        return null;
                    }
                    _token = TokenService.DejToken(true);
                    var xmlToken = new Xml(_token);
                    // Overwrites the raw response held in _token with the extracted value, so the
                    // cache never holds the whole XML.
                    _token = xmlToken.SelectSingleValue("token");
                }
                return _token;
            }
        }

        [ComVisible(false)]
        public static ITokenService TokenService { get; set; }

        [ComVisible(true)]
        public ObservableMonitorSemaphoreFaktory ObservableMonitor { get; private set; }

        /// <summary>
        /// Read by the async methods. When true, a missing monitor shows a message box and the
        /// method returns null. When false, the method throws InvalidOperationException instead.
        /// </summary>
        [ComVisible(true)]
        public static bool AutoShowExceptions { get; set; } = true;
        public ICoreService ClientCore { get; private set; }

        [ComVisible(false)]
        public void Login(string userId) {}

        [ComVisible(false)]
        public void SetAlcatrazService(object alcatrazService) { }

        /// <summary>
        /// Arguments that do not implement ITokenService are ignored, and the previously set
        /// service stays in place.
        /// </summary>
        [ComVisible(false)]
        public void SetTokenService(object tokenService)
        {
            Logger.Method(new LoggerParams("tokenService", tokenService));
            if (tokenService is ITokenService imp)
                TokenService = imp;
        }

        [ComVisible(false)]
        public void SetCoreService(object coreService) { }

        /// <summary>
        /// Forwards to the shared Core. Exceptions are logged and rethrown, so the closing trace
        /// line is written only on success.
        /// </summary>
        [ComVisible(false)]
        public void Initialize(XmlElement initializeDoc)
        {
            TraceHelper.WriteLine(this, "+", nameof(Initialize));
            try
            {
                Core.Initialize(initializeDoc);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                throw;
            }
            TraceHelper.WriteLine(this, "-", nameof(Initialize));
        }

        /// <summary>
        /// Each new instance swaps the static Core for a fresh ModulCore built with the assembly
        /// version, so existing instances then use the new one too.
        /// </summary>
        public ComStarter() {
            Logger.Method();
            System.Threading.Interlocked.Increment(ref _instanceCount);
            Core = new ModulCore(GetVersion());
            Logger.Result();
        }

        #region IDisposable Members

        /// <summary>
        /// ObservableMonitor is cleared on every call, but the counter drops only once per
        /// instance. Example: with two instances, the first Dispose brings the count to 1 and Core
        /// stays; the second brings it to 0 and Core becomes null.
        /// </summary>
        [ComVisible(true)]
        public void Dispose()
        {
            ObservableMonitor = null;
            if (!_disposed)
            {
                _disposed = true;
                if (System.Threading.Interlocked.Decrement(ref _instanceCount) == 0)
                    Core = null;
            }
            Logger.ResultAndTrace();
        }
        #endregion

        /// <summary>
        /// Used by HighestInteractionAsyncXml. It returns the code from Send, or -1 when the
        /// service throws, in which case xmlOutput holds the exception XML from ExceptionBuilder
        /// rather than a service result.
        /// </summary>
        [ComVisible(false)]
        public int HighestInteractionXml(Xml xmlInput, out Xml xmlOutput)
        {
            Logger.MethodAndTrace();

            int result = 0;
            try
            {
                using (HighestInteractionService service = new HighestInteractionService(xmlInput, true))
                {
                    result = service.Send();
                    xmlOutput = new Xml(service.Output.ToString());
                }
            }
            catch (Exception ex)
            {
                result = -1;
                using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                {
                    exceptionBuilder.Build();
                    xmlOutput = exceptionBuilder.ToXml();
                }
            }
            Logger.ResultAndTrace();
            return result;
        }

        /// <summary>
        /// Same contract as the Xml overload, but the result or the exception XML is written into
        /// the stream the caller supplies.
        /// </summary>
        [ComVisible(true)]
        public int HighestInteractionXml(IStream xmlInput, IStream xmlOutput)
        {
            Logger.MethodAndTrace();

            int result = 0;
            try
            {
                using (HighestInteractionService service = new HighestInteractionService(xmlInput, false))
                {
                    result = service.Send();
                    service.ToIStream(xmlOutput);
                }
            }
            catch (Exception ex)
            {
                result = -1;
                using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                {
                    exceptionBuilder.Build();
                    exceptionBuilder.ToIStream(xmlOutput);
                }
            }
            Logger.ResultAndTrace();
            return result;
        }

        /// <summary>
        /// Returns the code from Send together with the service text, or -1 with the exception
        /// text. The full output is written to the log.
        /// </summary>
        [ComVisible(true)]
        public int HighestInteractionStr(string xmlInput, out string xmlOutput)
        {
            Logger.MethodAndTrace();

            int result = 0;
            xmlOutput = null;
            try
            {
                using (HighestInteractionService service = new HighestInteractionService(xmlInput, false))
                {
                    result = service.Send();
                    xmlOutput = service.ToString();
                }
            }
            catch (Exception ex)
            {
                result = -1;
                using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                {
                    exceptionBuilder.Build();
                    xmlOutput = exceptionBuilder.ToString();
                }
            }
            Logger.ResultAndTrace(new LoggerParams("xmlOutput", xmlOutput),new LoggerParams("return", result.ToString()));
            return result;
        }

        /// <summary>
        /// Failures are logged and swallowed: the method then returns an empty link and writes
        /// nothing to xmlLocalStorage. Local storage is written before Link is read, both inside
        /// the using block.
        /// </summary>
        [ComVisible(true)]
        public string LinkInteractionXml(IStream xmlInput, IStream xmlLocalStorage)
        {
            Logger.MethodAndTrace(new LoggerParams("xmlInput", xmlInput));
            string link = string.Empty;
            try
            {
                using (var service = new LinkInteractionService(new Xml(xmlInput)))
                {
                    service.LocalStorageToIStream(xmlLocalStorage);
                    link = service.Link;
                }
            }
            catch(Exception ex)
            {
                Logger.Exception(ex, true);
            }
            Logger.ResultAndTrace(new LoggerParams("return", link));
            // Escapes XML special characters in the link, e.g. "a&b" comes back as "a&amp;b".
            return SecurityElement.Escape(link);
        }

        [ComVisible(true)]
        public string LinkInteractionStr(string xmlInput, out string xmlLocalStorage)
        {
            Logger.MethodAndTrace(new LoggerParams("xmlInput", xmlInput));
            string link = string.Empty;
            try
            {
                using (var service = new LinkInteractionService(new Xml(xmlInput)))
                {
                    xmlLocalStorage = service.LocalStorageToString();
                    link = service.Link;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, true);
                // On failure the out value is an empty string, whereas LinkInteractionBase64Str
                // returns an empty localStorage element.
                xmlLocalStorage = string.Empty;
            }
            Logger.ResultAndTrace(new LoggerParams("xmlLocalStorage", xmlLocalStorage), new LoggerParams("return", link));
            return SecurityElement.Escape(link);
        }

        /// <summary>
        /// Same as LinkInteractionXml except that local storage goes to the stream in its base64
        /// form.
        /// </summary>
        [ComVisible(true)]
        public string LinkInteractionBase64Xml(IStream xmlInput, IStream xmlLocalStorage)
        {
            Logger.MethodAndTrace(new LoggerParams("xmlInput", xmlInput));
            string link = string.Empty;
            try
            {
                using (var service = new LinkInteractionService(new Xml(xmlInput)))
                {
                    service.LocalStorageBase64ToIStream(xmlLocalStorage);
                    link = service.Link;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, true);
            }
            Logger.ResultAndTrace(new LoggerParams("return", link));
            return SecurityElement.Escape(link);
        }

        [ComVisible(true)]
        public string LinkInteractionBase64Str(string xmlInput, out string xmlLocalStorage)
        {
            Logger.MethodAndTrace(new LoggerParams("xmlInput", xmlInput));
            string link = string.Empty;
            try
            {
                using (var service = new LinkInteractionService(new Xml(xmlInput)))
                {
                    xmlLocalStorage = service.LocalStorageBase64ToString();
                    link = service.Link;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, true);
                // Gives callers a parseable empty element, not an empty string, when the service
                // fails.
                xmlLocalStorage = "<localStorage />";
            }
            Logger.ResultAndTrace(new LoggerParams("xmlLocalStorage", xmlLocalStorage), new LoggerParams("return", link));
            return SecurityElement.Escape(link);
        }

        /// <summary>
        /// Returns the string from Build. On failure the return stays empty and xmlOutput receives
        /// exception XML instead of local storage. No logging is done here.
        /// </summary>
        [ComVisible(true)]
        public string OneToManyXml(IStream xmlInput, IStream xmlOutput)
        {
            string result = string.Empty;
            try
            {
                using (var service = new OneToManyServices(new Xml(xmlInput)))
                {
                    result = service.Build();
                    service.LocalStorage.ToIStream(xmlOutput);
                }
            }
            catch (Exception ex)
            {
                using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                {
                    exceptionBuilder.Build();
                    exceptionBuilder.ToIStream(xmlOutput);
                }
            }
            return result;
        }

        [ComVisible(true)]
        public string OneToManyStr(string xmlInput, out string xmlOutput)
        {
            string result = string.Empty;
            try
            {
                using (var service = new OneToManyServices(new Xml(xmlInput)))
                {
                    result = service.Build();
                    // A null LocalStorage yields a null output, whereas the IStream variants call
                    // ToIStream on it directly.
                    xmlOutput = service.LocalStorage?.ToString();
                }
            }
            catch (Exception ex)
            {
                using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                {
                    exceptionBuilder.Build();
                    xmlOutput = exceptionBuilder.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as OneToManyXml, but the result comes from BuildBase64.
        /// </summary>
        [ComVisible(true)]
        public string OneToManyBase64Xml(IStream xmlInput, IStream xmlOutput)
        {

            string result = string.Empty;
            try
            {
                using (var service = new OneToManyServices(new Xml(xmlInput)))
                {
                    result = service.BuildBase64();
                    service.LocalStorage.ToIStream(xmlOutput);
                }
            }
            catch (Exception ex)
            {
                using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                {
                    exceptionBuilder.Build();
                    exceptionBuilder.ToIStream(xmlOutput);
                }
            }
            return result;
        }

        [ComVisible(true)]
        public string OneToManyBase64Str(string xmlInput, out string xmlOutput)
        {
            string result = string.Empty;
            try
            {
                using (var service = new OneToManyServices(new Xml(xmlInput)))
                {
                    result = service.BuildBase64();
                    xmlOutput = service.LocalStorage?.ToString();
                }
            }
            catch (Exception ex)
            {
                using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                {
                    exceptionBuilder.Build();
                    xmlOutput = exceptionBuilder.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Has no try/catch, so service exceptions reach the COM caller unchanged.
        /// </summary>
        [ComVisible(true)]
        public int TestServiceXml(IStream xmlInput, IStream xmlOutput)
        {
            Logger.MethodAndTrace();
            int result;
            using (TestService service = new TestService(xmlInput))
            {
                result = service.Send();
                service.ToIStream(xmlOutput);
            }
            Logger.ResultAndTrace(new LoggerParams("res", result));
            return result;
        }

        [ComVisible(true)]
        public int TestServiceStr(string xmlInput, out string xmlOutput)
        {
            Logger.MethodAndTrace();
            int result;
            using (TestService service = new TestService(xmlInput))
            {
                result = service.Send();
                xmlOutput = service.ToXml();
            }
            Logger.ResultAndTrace(new LoggerParams("res", result));
            return result;
        }

        /// <summary>
        /// Returns only the status from Ping; nothing is written back to the caller.
        /// </summary>
        [ComVisible(true)]
        public int PingServiceXml(IStream xmlInput)
        {
            Logger.MethodAndTrace();
            int result;
            using (TestService service = new TestService(xmlInput))
            {
                result = service.Ping();
            }
            Logger.ResultAndTrace(new LoggerParams("res", result));
            return result;
        }

        [ComVisible(true)]
        public int PingServiceStr(string xmlInput)
        {
            Logger.MethodAndTrace();
            int result;
            using (TestService service = new TestService(xmlInput))
            {
                result = service.Ping();
            }
            Logger.ResultAndTrace(new LoggerParams("res", result));
            return result;
        }

        /// <summary>
        /// Creates the factory once per instance and returns Start() on every call. It must run
        /// before the async and pickup methods, and again after Dispose, because Dispose clears the
        /// factory.
        /// </summary>
        [ComVisible(true)]
        public object MonitorSemaphoreStarted()
        {
            if (ObservableMonitor != null)
                return ObservableMonitor.Start();
            ObservableMonitor = new ObservableMonitorSemaphoreFaktory();
            return ObservableMonitor.Start();
        }

        /// <summary>
        /// Requires MonitorSemaphoreStarted on this instance. The id is the one returned by an
        /// async call.
        /// </summary>
        [ComVisible(true)]
        public IStream PickUpSemaforXml(string highestInteractionId)
        {
            return ObservableMonitor.ConfirmXml(highestInteractionId);
        }

        [ComVisible(true)]
        public string PickUpSemaforStr(string highestInteractionId)
        {
            return ObservableMonitor.Confirm(highestInteractionId);
        }

        /// <summary>
        /// Returns the id immediately and does the work on a background task. The result becomes
        /// available for pickup under that id once the task adds it to SemaphoreResults.
        /// </summary>
        [ComVisible(true)]
        public string HighestInteractionAsyncXml(IStream xmlInput)
        {
            if (ObservableMonitor == null)
            {
                if (AutoShowExceptions)
                {
                    MessageBox.Show("Pro využití asynchronní služby nejprve proveďte její inicializaci.", "Lékové interakce online", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
                throw new InvalidOperationException("Pro využití asynchronní služby nejprve proveďte její inicializaci.");
            }
            
            var xmlVstup = new Xml(xmlInput);
            // An input holding <HighestInteractionId>abc</HighestInteractionId> yields the id
            // "abc"; without that element a new GUID string is used.
            var taskId = xmlVstup.DocumentElement.SelectSingleNode("HighestInteractionId") != null ? xmlVstup.SelectSingleValue("HighestInteractionId") : Guid.NewGuid().ToString();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // This placeholder is always replaced through the out parameter.
                    Xml result = new Xml("<Result />");
                    HighestInteractionXml(xmlVstup, out result);
                    // HighestInteractionXml catches service errors itself, so Data holds either
                    // the result or exception XML. The catch below covers failures outside that
                    // call.
                    ObservableMonitor.SemaphoreResults.TryAdd(taskId, new PickupMessage { UUID = taskId, Data = result });
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, false);
                    using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                    {
                        exceptionBuilder.Build();
                        var exceptionXml = exceptionBuilder.ToXml();
                        ObservableMonitor.SemaphoreResults.TryAdd(taskId, new PickupMessage { UUID = taskId, Data = exceptionXml });
                    }
                }
            }
            );

            return taskId;
        }

        [ComVisible(true)]
        public string HighestInteractionAsyncStr(string xmlInput)
        {
            if (ObservableMonitor == null)
            {
                if (AutoShowExceptions)
                {
                    MessageBox.Show("Pro využití asynchronní služby nejprve proveďte její inicializaci.", "Lékové interakce online", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
                throw new InvalidOperationException("Pro využití asynchronní služby nejprve proveďte její inicializaci.");
            }

            var xmlVstup = new Xml(xmlInput);
            var taskId = xmlVstup.DocumentElement.SelectSingleNode("HighestInteractionId") != null ? xmlVstup.SelectSingleValue("HighestInteractionId") : Guid.NewGuid().ToString();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The parsed input goes back through the string overload. A null output is
                    // replaced by an empty Result element.
                    HighestInteractionStr(xmlVstup.ToString(), out string result);
                    var xmlRes = new Xml(result ?? "<Result />");
                    ObservableMonitor.SemaphoreResults.TryAdd(taskId, new PickupMessage { UUID = taskId, Data = xmlRes });
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, false);
                    using (ExceptionBuilder exceptionBuilder = new ExceptionBuilder(ex))
                    {
                        exceptionBuilder.Build();
                        var exceptionXml = exceptionBuilder.ToXml();
                        ObservableMonitor.SemaphoreResults.TryAdd(taskId, new PickupMessage { UUID = taskId, Data = exceptionXml });
                    }
                }
            }
            );

            return taskId;
        }

        public static string GetVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
