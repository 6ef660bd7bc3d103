/*
 * Wraps System.Net.Http.HttpClient for single, blocking request sends. The constructor builds an
 * HttpClientHandler. The SSL protocol, header and certificate members then change that handler:
 * enabled protocols, headers staged in handler.Properties, client certificates, and the server
 * certificate callback. SendAsync creates an HttpClient over the handler, copies headers,
 * authorization and body into it, and blocks while Send performs the call and raises OnBeforeSend
 * and OnAfterSend. The outcome is left in StatusCode, Success, Canceled, LastException and
 * ResponseContent, or is thrown as a WebException. Configuration therefore belongs between
 * construction and SendAsync.
 */
using valvivex.HttpServiceEvents;
using valvivex.HttpServiceHelpers;
using valvivex.HttpServiceInterface;
using valvivex.HttpServiceTools;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Galnobex.Tools.Commons.HttpService.Interfaces;
using HttpMethod = valvivex.HttpServiceInterface.HttpMethod;
using SslProtocols = System.Security.Authentication.SslProtocols;

namespace valvivex.HttpService
{
    [ComVisible(false)]
    [Description("Zapouzdření třídy System.NET.HTTP.HttpClient")]
    public class HttpClientSender : IHttpNetClient, IDisposable, IHttpClientSenderEvents
    {
        private const SslProtocols Tls13 = (SslProtocols)12288;

        [ThreadStatic]
        private Uri uri;

        [ThreadStatic]
        private CancellationTokenSource cancelationTokenSource;

        [ThreadStatic]
        private HttpClientHandler handler;
        private Stream _responseStream;
        /// <summary>
        /// Trace switch that gates the WriteLineIf calls. Its default value "1" turns tracing on
        /// unless configuration overrides it.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(HttpClientSender).Name, "Protokoluje cinnost tridy HttpClientSender", "1");
        public event EventHandler<HttpClientCancelEvent> OnCancel;
        public event EventHandler<EventArgs> OnError;
        public event EventHandler<EventArgs> OnSuccess;
        public event EventHandler<EventArgs> OnFailed;
        public event EventHandler<HttpClientRequestEvent> OnBeforeSend;
        public event EventHandler<HttpClientResponseEvent> OnAfterSend;
        public event EventHandler<ValidateRemoteCertificate> OnValidateRemoteCertificate;
        public bool AutoShowExceptions { get; set; }
        /// <summary>
        /// Poslední deklarovaná chyba
        /// </summary>
        public Exception LastException { get; private set; }
        /// <summary>
        /// Doba time-outu v celych sekundách
        /// </summary>
        public int TimeoutInSeconds
        {
            // Integer division drops the remainder. For example, 1500 ms reads as 1 second, and
            // setting 2 stores 2000 ms.
            get => TimeoutInMiliseconds / 1000;
            set => TimeoutInMiliseconds = value * 1000;
        }
        /// <summary>
        /// Doba time-outu v milisekundách.
        /// </summary>
        public int TimeoutInMiliseconds { get; set; } = 30000;
        /// <summary>
        /// True pokud hovor TimeOutVyprsel.
        /// </summary>
        public bool IsTimeoutExpired { get => Duration.TotalMilliseconds >= TimeoutInMiliseconds; }

        private DateTime _durationTimeStamp { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Začiatok doby trvania.
        /// </summary>
        private DateTime durationTimeStamp
        {
            get => _durationTimeStamp;
            set
            {
                _durationTimeStamp = value;
                duration = TimeSpan.Zero;
            }
        }
        /// <summary>
        /// Doba od vyslani dotazu k prijeti odpovedi.
        /// </summary>
        private TimeSpan duration { get; set; } = TimeSpan.Zero;
        /// <summary>
        /// Doba od vyslani dotazu k prijeti odpovedi.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                if (duration == TimeSpan.Zero && durationTimeStamp > DateTime.MinValue)
                {
                    duration = DateTime.Now - durationTimeStamp;
                    _durationTimeStamp = DateTime.MinValue;
                }
                return duration;
            }

            // Stores an explicit duration and clears the stamp so the getter does not recompute
            // it.
            private set
            {
                duration = value;
                _durationTimeStamp = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Reports only the initializer's flags. AddSslProtocol and RemoveSslProtocol change
        /// handler.SslProtocols and leave this value as it is.
        /// </summary>
        public SslProtocols SslProtocols { get; private set; } = SslProtocols.Tls11 | SslProtocols.Tls12 | Tls13;

        #region SSL
        private ICertificateInfo _certificateInfo { get; set; }
        /// <summary>
        /// Info o SSL certifikate
        /// </summary>
        public ICertificateInfo SslClientCertificate
        {
            get => _certificateInfo;
            set
            {
                try
                {
                    if (_certificateInfo != null)
                    {
                        handler.ClientCertificates.Remove(new CertStore().GetCertificateFromStore(_certificateInfo));
                    }
                }
                finally
                {
                    _certificateInfo = value;
                    if (value != null)
                    {
                        AssignedCertificate();
                    }
                }
            }
        }

        /// <summary>
        /// When true, AssignedCertificate tolerates a client certificate missing from the store
        /// instead of throwing. Set it before SslClientCertificate, because that setter checks it
        /// immediately.
        /// </summary>
        public bool RemoteSslClientCertificate { get; set; }

        #endregion

        #region Autorizace
        public AuthorizationType AuthorizationType { get; set; }

        /// <summary>
        /// The credential text is kept as a SecureString and only turned back into a string when
        /// Authorization is read.
        /// </summary>
        private SecureString authorization { get; set; }

        /// <summary>
        /// SendAsync uses this value verbatim. For BASIC the whole string is Base64-encoded, so it
        /// must already be user:password text; "user:pw" becomes "Basic dXNlcjpwdw==". For TOKEN it
        /// is sent as a bearer token and also in the X-VALVIVEX-TOKEN header.
        /// </summary>
        public string Authorization
        {
            get => new NetworkCredential("", authorization).Password;
            set
            {
                this.authorization = new NetworkCredential("", value).SecurePassword;
            }
        }
        #endregion
        #region Content

        private byte[] content { get; set; }

        public byte[] Content
        {
            get => content;
            set
            {
                content = value;
            }
        }

        /// <summary>
        /// UTF-8 text view of content, and SendAsync reads the body back through it. Decode errors
        /// are traced and yield null. Setting null or an empty string clears content.
        /// </summary>
        public string Body
        {
            get
            {
                try
                {
                    if (content == null) { return null; }
                    return Encoding.UTF8.GetString(content);
                }
                catch (Exception ex)
                {
                    TraceHelper.WriteLine(this, "*", "ContentData=>Body", ex.Message);
                    return null;
                }
            }
            set
            {
                try
                {
                    if(string.IsNullOrEmpty(value))
                    {
                        content = null;
                        return;
                    }
                    content = Encoding.UTF8.GetBytes(value);
                }
                catch (Exception ex)
                {
                    TraceHelper.WriteLine(this, "*", "Body=>ContentData", ex.Message);
                }
            }
        }

        private ContentType contentType { get; set; } = new ContentType();

        /// <summary>
        /// Setting parses the string into a media type and charset. Reading returns the text
        /// exactly as it was set, so a null set reads back as null.
        /// </summary>
        public string ContentType
        {
            get => contentType.ToString();
            set => contentType = new ContentType(value);
        }

        /// <summary>
        /// Accept is split the same way. SendAsync sends its media type and charset as separate
        /// Accept and Accept-charset headers.
        /// </summary>
        private ContentType accept { get; set; } = new ContentType();
        public string Accept
        {
            get => accept.ToString();
            set => accept = new ContentType(value);
        }
        #endregion


        public HttpMethod HttpMethod { get; set; }

        /// <summary>
        /// Set only when Send catches a TaskCanceledException. That covers both token cancellation
        /// and the HttpClient timeout.
        /// </summary>
        public bool Canceled { get; private set; }

        /// <summary>
        /// Set to true only after a response with a success status was read. Nothing here sets it
        /// back to false between sends.
        /// </summary>
        public bool Success { get; private set; }
        /// <summary>
        /// Vrací stavový HTTP kód.
        /// </summary>
        public int StatusCode { get; private set; }

        /// <summary>
        /// Setting a stream copies it into ResponseContent and rewinds the copy before the source.
        /// A source that cannot seek therefore still leaves a readable copy, and such errors are
        /// swallowed. Setting null clears ResponseContent.
        /// </summary>
        private Stream responseStream
        {
            get => _responseStream;
            set
            {
                _responseStream = value;
                if (value != null)
                {
                    try
                    {
                        ResponseContent = new MemoryStream();
                        value.CopyTo(ResponseContent);
                        ResponseContent.Seek(0, SeekOrigin.Begin);
                        value.Seek(0, SeekOrigin.Begin);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    ResponseContent = null;
                }
            }
        }
        private MemoryStream responseContent { get; set; }
        /// <summary>
        /// Referencia na streem z odpovedi. Hondnota je ulozena do MemoryStream, aby byla zachovana i po uzavreni responseStreamu.
        /// </summary>
        public MemoryStream ResponseContent { get => responseContent; private set => responseContent = value; }

        /// <summary>
        /// Any exception from handler setup propagates from this constructor, unlike the string
        /// overload.
        /// </summary>
        public HttpClientSender(Uri uri, CancellationTokenSource tokenSource)
        {
            TraceHelper.WriteLineIf(ssIntf, this, "+", "HttpClientSender.ctor");
            AutoShowExceptions = true;
            this.HttpClient(uri, tokenSource);
            TraceHelper.WriteLineIf(ssIntf, this, "-", $"HttpClientSender.ctor");
        }

        /// <summary>
        /// With autoShowException true, an unparsable URI is only traced, and the instance is left
        /// without a handler or URI. With false, the exception is rethrown.
        /// </summary>
        public HttpClientSender(string uri, CancellationTokenSource tokenSource, bool autoShowException)
        {
            TraceHelper.WriteLineIf(ssIntf, this, "+", $"HttpClientSender.ctor");
            AutoShowExceptions = autoShowException;
            try
            {
                Uri uri1 = new Uri(uri);
                this.HttpClient(uri1, tokenSource);
            }
            catch (Exception ex)
            {
                TraceHelper.WriteLine(this, "*", "HttpClientSender.ctor", ex);
                if (!AutoShowExceptions)
                {
                    throw;
                }
            }
            TraceHelper.WriteLineIf(ssIntf, this, "-", $"HttpClientSender.ctor");
        }

        #region Metody
        /// <summary>
        /// Disposes the handler that every HttpClient built by SendAsync shares, and clears the URI
        /// and token source.
        /// </summary>
        public void Dispose()
        {
            this.ClearException();
            handler?.Dispose();
            cancelationTokenSource = null;
            uri = null;
        }
        /// <summary>
        /// Pripravi handler pro instanci HttpClient
        /// </summary>
        private void HttpClient(Uri uri, CancellationTokenSource tokenSource)
        {
            TraceHelper.WriteLineIf(ssIntf, this, "+", "HttpClientSender.HttpClient");
            this.uri = uri;
            this.cancelationTokenSource = tokenSource;
            this.handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback += ValidateRemoteCertificate;
            handler.Proxy = Proxy.IsProxy(handler);
            TraceHelper.WriteLineIf(ssIntf, this, "-", $"HttpClientSender.HttpClient");
        }

        /// <summary>
        /// Despite its name, this call blocks until Send finishes and the response stream has been
        /// read. Each call builds a new HttpClient over the shared handler, so everything
        /// configured on the handler applies to every send.
        /// </summary>
        public void SendAsync()
        {
            HttpClient httpClient = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(TimeoutInMiliseconds) };
            httpClient.DefaultRequestHeaders.Add("Accept", accept.ContentMediaType);
            httpClient.DefaultRequestHeaders.Add("Accept-charset", accept.ContentCharset);
            // "identity" asks the server for an uncompressed body.
            httpClient.DefaultRequestHeaders.Add("Accept-encoding", "identity");
            // Disables the Expect: 100-continue exchange, so POST and PUT bodies go out together
            // with the headers.
            httpClient.DefaultRequestHeaders.ExpectContinue = false;
            // Headers staged by AddToHeader are copied without validation, so custom names such as
            // X-VALVIVEX-INVOKE pass through unchanged.
            foreach (var header in handler.Properties)
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value?.ToString());
            // Any other AuthorizationType adds no Authorization header.
            switch (AuthorizationType)
            {
                case AuthorizationType.BASIC:
                    byte[] bytes = new UTF8Encoding().GetBytes(Authorization);
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Basic " + Convert.ToBase64String(bytes));
                    break;
                case AuthorizationType.TOKEN:
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Authorization);
                    httpClient.DefaultRequestHeaders.Add("X-VALVIVEX-TOKEN", Authorization);
                    break;
            }
            StringContent stringContent = null;
            #region Content
            // A null or empty body sends no content object. For GET and DELETE, Send does not pass
            // content at all.
            if (content != null && content.Length > 0)
            {
                // The bytes are decoded back to text as UTF-8 and re-encoded by StringContent. The
                // header is then replaced with the media type plus the charset parsed from
                // ContentType.
                stringContent = new StringContent(Body, Encoding.UTF8, contentType.ContentMediaType);
                if (!string.IsNullOrEmpty(this.ContentType) && stringContent != null)
                {
                    stringContent.Headers.ContentType = contentType.GetContentHeader();
                }
            }
            #endregion

            try
            {
                Task<HttpResponseMessage> response = null;
                // Send returns null instead of throwing, so a null result is the failure signal.
                // Reading Result blocks this thread until Send completes.
                response = Task.Run(() => Send(httpClient, stringContent));
                if (response.Result == null)
                {
                    TraceHelper.WriteLineIf(ssIntf, this, "", "response.Result==null");
                    // The message falls back to a fixed text when LastException has no inner
                    // exception. This path throws regardless of AutoShowExceptions, including
                    // after a cancellation caught in Send.
                    WebException webException = new WebException(this.LastException?.InnerException?.ToString() ?? "VZDÁLENÝ NÁZEV NELZE ROZPOZNAT", new Exception(this.LastException?.InnerException?.ToString()), WebExceptionStatus.ConnectFailure, new CustomWebResponse()
                    {
                        ContentType = this.Accept
                    });
                    this.LastException = webException;
                    if (this.OnFailed != null)
                        this.OnFailed(this, EventArgs.Empty);
                    throw webException;
                }
                this.StatusCode = (int)response.Result.StatusCode;
                if (!response.Result.IsSuccessStatusCode)
                {
                    TraceHelper.WriteLineIf(ssIntf, this, "", "response.Result.IsSuccessStatusCode", "false");
                    // For an error status the body is still kept in ResponseContent, and Success
                    // stays false. HttpNetServices turns this state into a WebException that
                    // reports StatusCode.
                    this.responseStream = response.Result.Content.ReadAsStreamAsync().Result;
                    if (this.OnFailed != null)
                        this.OnFailed(this, EventArgs.Empty);
                }
                else
                {
                    response.Result.EnsureSuccessStatusCode();
                    this.responseStream = response.Result.Content.ReadAsStreamAsync().Result;
                    this.Success = true;
                    if (this.OnSuccess != null)
                        this.OnSuccess(this, EventArgs.Empty);
                }
            }
            catch (TaskCanceledException ex)
            {
                TraceHelper.WriteLine(this, "*", "TaskCanceledException", ex.Message);
                this.LastException = ex;
                this.OnCancel(this, new HttpClientCancelEvent(this.IsTimeoutExpired));
                if (!this.AutoShowExceptions)
                    throw;
            }
            catch (HttpRequestException ex)
            {
                TraceHelper.WriteLine(this, "*", "HttpRequestException", ex.Message);
                this.LastException = ex;
                this.OnError(this, EventArgs.Empty);
                try
                {
                    throw new WebException(ex.Message, new Exception(this.responseStream.StreamToString()), WebExceptionStatus.ConnectFailure, new CustomWebResponse()
                    {
                        Content = this.responseStream,
                        ContentType = this.Accept
                    });
                }
                catch
                {
                    throw new WebException(ex.Message, new Exception(this.responseStream.StreamToString()));
                }
            }
        }
        /// <summary>
        /// Prida polozku do HTTP zahlavi
        /// </summary>
        public bool AddToHeader(string key, string value)
        {
            try
            {
                this.handler.Properties.Add(key, value);
                return true;
            }
            catch (Exception e)
            {
                TraceHelper.WriteLine(this, "*", "AddToHeader", e.Message);
                if (!AutoShowExceptions)
                    throw;
                else
                    return false;
            }
        }
        #endregion
        #region SSL

        /// <summary>
        /// OR-ing adds a flag without removing others. After RemoveAllSslProtocol, adding Tls12 and
        /// then Tls13 leaves exactly those two enabled.
        /// </summary>
        public void AddSslProtocol(SslProtocols sslProtocols) => handler.SslProtocols |= sslProtocols;

        /// <summary>
        /// Add SSL protocol to supported protocols.
        /// </summary>
        public bool AddSslProtocol(string protocols)
        {
            bool exist = false;
            try
            {
                switch (protocols.ToLower())
                {
                    case "tls13":
                        handler.SslProtocols |= Tls13;
                        exist = true;
                        break;
                    default:
                        if (Enum.TryParse(protocols, true, out SslProtocols result))
                        {
                            handler.SslProtocols |= result;
                            exist = true;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
                throw;
            }
            return exist;
        }
        /// <summary>
        /// Clears only the given flags and leaves the others enabled.
        /// </summary>
        public void RemoveSslProtocol(SslProtocols sslProtocols) => handler.SslProtocols &= ~sslProtocols;

        /// <summary>
        /// None leaves the protocol choice to the system. Callers therefore add explicit protocols
        /// afterwards, as HttpNetServices does.
        /// </summary>
        public void RemoveAllSslProtocol() => handler.SslProtocols = SslProtocols.None;

        #endregion
        #region SubroutinesEvents
        /// <summary>
        /// Zaslání požadavku na server, vrací odpověď serveru nebo null při chybě.
        /// </summary>
        private async Task<HttpResponseMessage> Send(HttpClient client, HttpContent content)
        {
            TraceHelper.WriteLineIf(ssIntf, this, "+", "HttpClientSender.Send");
            try
            {
                OnBeforeSend?.Invoke(this, new HttpClientRequestEvent(this.uri, this.HttpMethod, client, content));
                this.durationTimeStamp = DateTime.Now;
                HttpResponseMessage response = null;
                // Any method other than the four listed falls back to a GET sent as an
                // HttpRequestMessage.
                switch (this.HttpMethod)
                {
                    case HttpMethod.GET:
                        response = await client.GetAsync(this.uri.ToString(), this.cancelationTokenSource.Token);
                        break;
                    case HttpMethod.POST:
                        response = await client.PostAsync(this.uri.ToString(), content, this.cancelationTokenSource.Token);
                        break;
                    case HttpMethod.PUT:
                        response = await client.PutAsync(this.uri.ToString(), content, this.cancelationTokenSource.Token);
                        break;
                    case HttpMethod.DELETE:
                        response = await client.DeleteAsync(this.uri.ToString(), this.cancelationTokenSource.Token);
                        break;
                    default:
                        var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, this.uri.ToString());
                        response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, this.cancelationTokenSource.Token);
                        break;
                }
                // Storing Duration freezes it, so OnAfterSend and later IsTimeoutExpired reads all
                // see the same value.
                this.Duration = DateTime.Now - this.durationTimeStamp;
                if (response != null)
                    OnAfterSend?.Invoke(this, new HttpClientResponseEvent(this.Duration, response));
                TraceHelper.WriteLineIf(ssIntf, this, "-", "HttpClientSender.Send");
                return response;
            }
            catch (TaskCanceledException ex)
            {
                LastException = ex;
                TraceHelper.WriteLine(this, "HttpClientSender.Send", $"Task Canceled.");
                this.Canceled = true;
                OnCancel?.Invoke(this, new HttpClientCancelEvent(IsTimeoutExpired));
                return null;
            }
            catch (Exception ex)
            {
                LastException = ex;
                TraceHelper.WriteLine(this, "HttpClientSender.Send.Exception", "", ex.Message);
                OnError?.Invoke(this, EventArgs.Empty);
                return null;
            }
        }
        /// <summary>
        /// Validace remote sslcertifikatu.
        /// </summary>
        private bool ValidateRemoteCertificate(
          object sender,
          X509Certificate cert,
          X509Chain chain,
          SslPolicyErrors error)
        {
            TraceHelper.WriteLineIf(ssIntf, this, "+", "ValidateRemoceCertificate", cert.Issuer.Contains("VALVIVEX").ToString());
            bool isValid = false;
            if (this.OnValidateRemoteCertificate == null)
            {
                isValid = error == SslPolicyErrors.None;
                if (error == SslPolicyErrors.RemoteCertificateChainErrors)
                    isValid = cert.Issuer.Contains("VALVIVEX");
            }
            else
            {
                TraceHelper.WriteLineIf(ssIntf, this, "", "CustomerValidateRemoteCertificate");
                using (ValidateRemoteCertificate e = new ValidateRemoteCertificate(cert, chain, error, ref isValid))
                {
                    this.OnValidateRemoteCertificate(this, e);
                    isValid = e.IsValid;
                }
            }
            TraceHelper.WriteLineIf(ssIntf, this, "-", "ValidateRemoceCertificate", isValid.ToString());
            return isValid;
        }

        /// <summary>
        /// Pokusi se nalesti certifikat v lokalnim certstore a prida jej k pozadavku
        /// </summary>
        /// <exception cref="ApplicationException">Nebyl nalezen certifikat.</exception>
        private void AssignedCertificate()
        {
            TraceHelper.WriteLine(this, "+", "AssignedCertificate");
            try
            {
                if (uri.Scheme == Uri.UriSchemeHttps && this.SslClientCertificate != null)
                {
                    X509Certificate2 certificateFromStore = new CertStore().GetCertificateFromStore(this.SslClientCertificate);
                    if (certificateFromStore != null)
                    {
                        handler.ClientCertificates.Add(certificateFromStore);
                    }
                    else if (!RemoteSslClientCertificate)
                    {
                        throw new ApplicationException("Nebyl nalezen SSL certifikát " + SslClientCertificate.AboutCertificate() + ".");
                    }
                }
            }
            catch (ApplicationException ex)
            {
                valvivex.HttpServiceHelpers.TraceHelper.WriteLine(this, "*", "AssignedCertificate.CertificateNotFind", ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                valvivex.HttpServiceHelpers.TraceHelper.WriteLine(this, "*", "AssignedCertificate.Exception", ex.Message);
                throw;
            }
            valvivex.HttpServiceHelpers.TraceHelper.WriteLine(this, "-", "AssignedCertificate");
        }
        #endregion
        #region Helpers


        /// <summary>
        /// Matching is exact and case-sensitive. "GET" succeeds, while "get" returns false and
        /// leaves httpMethod null.
        /// </summary>
        public bool TryGetHttpMethod(string method, out HttpMethod? httpMethod)
        {
            httpMethod = null;
            if (method == "GET")
            {
                httpMethod = HttpMethod.GET;
            }
            else if (method == "POST")
            {
                httpMethod = HttpMethod.POST;
            }
            else if (method == "PUT")
            {
                httpMethod = HttpMethod.PUT;
            }
            else if (method == "DELETE")
            {
                httpMethod = HttpMethod.DELETE;
            }
            return httpMethod.HasValue;
        }

        public void ClearException()
        {
            LastException = null;
        }
        #endregion
    }
}
