/*
 * Performs one SOAP POST over HttpWebRequest and turns the outcome into an IResult plus an out
 * CsszException. Send serializes the message and builds the address and headers, using different
 * sets for VALVIVEX servers and direct ČSSZ servers. For HTTPS it attaches a client certificate.
 * It then writes the body, waits for the response while honouring the cancellation token and
 * timeout, and wraps the response XML in a ResultSender. The local state records the stage reached
 * and goes into whichever failure result is returned, so a failure tells where it stopped.
 * AppendSslCertificate looks the client certificate up in the certificate store.
 */
namespace valvivex.eNeschopenka.xmlSender
{
    using logger;
    using System;
    using System.IO;
    using System.Management.Instrumentation;
    using System.Net;
    using System.Net.Security;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using Tools.Helpers;

    [Guid("C1AF5BB4-B189-4D80-A402-9319AB4B5195")]
    [ComVisible(false)]
    public class WebRequestSender
    {
        #region Methods

        /// <summary>
        /// Sends request to ČSSZ.
        /// </summary>
        /// <param name="token">Cancelation token</param>
        /// <param name="input">Input data</param>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static IResult Send(CancellationToken token, ref SenderParams input, out CsszException exception)
        {
            // The start time returned here is handed back to Logger.Result on the success path.
            var startTime = Logger.Method();

            // The out parameter must be assigned on every path. Starting from null, it stays null
            // on success.
            exception = null;

            State state = State.Init;

            try
            {
                byte[] data;

                token.ThrowIfCancellationRequested();

                try
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // A serialization failure is caught here while state is still Init,
                        // reporting that nothing was sent.
                        input.CsszMessage.ToStream(ms);
                        data = ms.ToArray();
                    }

                    state = State.ResolvingHost;
                }
                catch (Exception e)
                {
                    exception = new CsszException(e, CsszErrors.AppErrorWhenSendingXmlDataToStream);
                    return new GeneralFailureSender(state, input, e);
                }

                // ComStarter.Core must be non-null from here on. TLS settings are applied only
                // when the core allows initializing the ServicePointManager.
                if (ComStarter.Core.AllowInitServicePointManager)
                {
                    TLS.NastavTLS();
                }

                var requestAddress = input.Url + (EnumHelper.ValvivexServers(input.ServerType) ? input.ValvivexSoapAction.ToString() : input.SoapAction.ToString());

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestAddress);

                request.Headers["Cache-Control"] = "no-cache";

                // VALVIVEX servers get plain and X-VALVIVEX- prefixed headers carrying the
                // certificate hash, the SOAP action and AIS data from ComStarter.Core.
                // OSTRE_VIA_CGMSERVER sends "ws" and "3", and other VALVIVEX types send "t-ws" and
                // "-3". SslClientCertificate must be non-null on this path.
                if (EnumHelper.ValvivexServers(input.ServerType))
                {
                    byte[] credentialBuffer = new UTF8Encoding().GetBytes("valvivex.eNeschopenka:PASSWORD_PLACEHOLDER");
                    request.Headers["Invoke"] = input.ServerType == CsszServerType.OSTRE_VIA_CGMSERVER ? "ws" : "t-ws";
                    request.Headers["SSLCertificate"] = input.SslClientCertificate.HashString;

                    // This Authorization value is plain Base64 with no scheme prefix.
                    request.Headers["Authorization"] = Convert.ToBase64String(credentialBuffer) ?? "";
                    request.Headers["X-VALVIVEX-INVOKE"] = input.ServerType == CsszServerType.OSTRE_VIA_CGMSERVER ? "3" : "-3";
                    request.Headers["X-VALVIVEX-SSLCertificate"] = input.SslClientCertificate.HashString;
                    request.Headers["X-VALVIVEX-SOAPAction"] = "\"" + input.SoapAction + "\"";

                    request.Headers["X-VALVIVEX-AISURL"] = ComStarter.Core.AisUrl.ToString();
                    request.Headers["X-VALVIVEX-AISTYPE"] = ComStarter.Core.AisType.ToString();
                    request.Headers["X-VALVIVEX-AISUSERID"] = ComStarter.Core.AisUserId.ToString();

                }
                else
                {
                    byte[] credentialBuffer = new UTF8Encoding().GetBytes("");
                    request.Headers["Authorization"] = "Basic :" + Convert.ToBase64String(credentialBuffer);
                    // The quoted SOAPAction header follows the SOAP 1.1 convention for direct ČSSZ
                    // requests.
                    request.Headers["SOAPAction"] = "\"" + input.SoapAction + "\"";
                }
                // With KeepAlive off, each call opens a fresh connection. The timeout is in
                // milliseconds.
                request.KeepAlive = false;
                request.Timeout = input.Timeout;
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";

                // ContentLength must match data.Length exactly, because the whole buffer is
                // written as the body.
                request.ContentLength = data.Length;

                // Without Expect100Continue, the body is sent immediately instead of waiting for a
                // 100 Continue reply.
                request.ServicePoint.Expect100Continue = false;
                request.ServicePoint.ConnectionLimit = int.MaxValue;
                request.ServicePoint.UseNagleAlgorithm = false;

                // A client certificate is handled only for https addresses. AppendSslCertificate
                // throws if none is configured, and a null result sends the request without one.
                if (request.RequestUri.Scheme == Uri.UriSchemeHttps)
                {
                    var cert = AppendSslCertificate(input, request);
                    if (cert != null)
                        request.ClientCertificates.Add(cert);
                }

                // Server certificate checks are delegated to
                // ComStarter.ServerCertificatePolicy.Validate.
                request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ComStarter.ServerCertificatePolicy.Validate);
                request.Proxy = Proxy.IsProxy();

                state = State.SendingData;

                // The body is written through CancellationTokenChain.Continue with the token.
                CancellationTokenChain.Continue(token, () =>
                {
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                });

                // A cancellation seen after writing yields AppSrTerminated and a null result
                // rather than a failure object.
                if (token.IsCancellationRequested)
                {
                    exception = new CsszException(CsszErrors.AppSrTerminated);
                    return null;
                }

                state = State.WaitingResponse;

                string responseData = null;

                Logger.HttpRequest(request, data);

                token.ThrowIfCancellationRequested();

                // BeginGetResponse with WaitAny lets whichever comes first end the wait:
                // cancellation, the response, or request.Timeout elapsing. HttpWebRequest.Timeout
                // does not apply to asynchronous calls, so the limit is enforced here.
                IAsyncResult ar = request.BeginGetResponse(null, null);

                // On timeout the request is aborted and a WebException with status Timeout is
                // thrown, which the Timeout case below handles.
                if (WaitHandle.WaitAny(new[] { token.WaitHandle, ar.AsyncWaitHandle }, request.Timeout, true) == WaitHandle.WaitTimeout)
                {
                    request.Abort();
                    throw new WebException($"Vypršel časový limit ({request.Timeout} ms) pro komunikaci.", WebExceptionStatus.Timeout);
                }

                // If the token woke WaitAny, this throws OperationCanceledException, which is
                // treated as a user cancellation.
                token.ThrowIfCancellationRequested();

                // EndGetResponse throws WebException for HTTP error statuses such as 500. The
                // handler below receives it with the response attached.
                using (var response = request.EndGetResponse(ar))
                {
                    state = State.ReceivingResponse;

                    var contentType = response.ContentType;

                    // Storing the content type on input lets ResultSender write it into its
                    // output.
                    input.ContentType = contentType;
                    try
                    {
                        if (token.IsCancellationRequested)
                        {
                            exception = new CsszException(new OperationCanceledException("Cancelation Request"), CsszErrors.AppOperationCanceled);
                            return null;
                        }
                        // The text returned by Logger.HttpResponse is what gets parsed below.
                        // Failures while obtaining it become an HttpFailureSender.
                        responseData = Logger.HttpResponse(response);
                    }
                    catch (Exception e)
                    {
                        exception = new CsszException(e, CsszErrors.AppConnectionCode);
                        if (!string.IsNullOrEmpty(responseData))
                            return new HttpFailureSender(state, e, contentType, Encoding.UTF8.GetBytes(responseData), input);

                        return new HttpFailureSender(state, e, contentType, new byte[0], input);
                    }
                }

                // From here on, failures are reported at the ParsingXml stage.
                state = State.ParsingXml;

                IResult result = null;
                if (responseData != null)
                {
                    Logger.Info(new LoggerParams("responseData", responseData));

                    // Invalid XML makes the ResultSender constructor throw CsszException.
                    // ResultSender.Dispose only writes a log entry, so the object returned after
                    // the using block still holds its parsed document.
                    using (MemoryStream streamResponse = new MemoryStream(Encoding.UTF8.GetBytes(responseData)))
                        using (ResultSender res = new ResultSender(input, streamResponse))
                            result = res;
                }
                else
                {
                    // A null body is reported as a general failure at stage ParsingXml.
                    return new GeneralFailureSender(state, input, new Exception("Nepodařilo se získat odpověď ze serveru."));
                }

                state = State.Done;

                Logger.Result(startTime);

                return result;
            }

            catch (OperationCanceledException e)
            {
                // The cancellation is rewrapped as a WebException with status RequestCanceled, so
                // WebFailureSender.State reports that status.
                state = State.RequestCanceled;
                exception = new CsszException(e, CsszErrors.AppCanceledUser);

                return new WebFailureSender(state, input, new WebException("Uživatel zrušil požavek: " + e.Message, e, WebExceptionStatus.RequestCanceled, null));
            }

            catch (ArgumentOutOfRangeException e)
            {
                // The offending value is appended to the message through ActualValue.
                exception = new CsszException(e, CsszErrors.AppArgumentOutOfRange,
                        $"Aktuální hodnota: {e.ActualValue}");
                return new GeneralFailureSender(state, input, e);
            }

            catch (WebException e)
            {
                // Each status maps to a State and a CsszErrors code. Some cases replace e with a
                // new WebException that carries a user-facing message and keeps the original as
                // inner exception, with the same status and response. WebFailureSender therefore
                // still sees that status and body.
                switch (e.Status)
                {
                    case WebExceptionStatus.Timeout:
                        state = State.Timeout;
                        exception = new CsszException(e, CsszErrors.Timeout, e.Message);
                        break;

                    case WebExceptionStatus.SecureChannelFailure:
                        state = State.SecureChannelFailure;
                        exception = new CsszException(e, CsszErrors.SecureChannelFailure,
                            CsszException.CodeToDescription(CsszErrors.SecureChannelFailure, false, e));
                        break;

                    case WebExceptionStatus.NameResolutionFailure:
                        state = State.NameResolutionFailure;
                        e = new WebException("Zkontrolujte, prosím, své připojení na internet.", e, e.Status, e.Response);
                        exception = new CsszException(e, CsszErrors.ConnectFailure);
                        break;

                    case WebExceptionStatus.ProxyNameResolutionFailure:
                    // Both proxy statuses share the ProxyNameResolutionFailure state and the
                    // ProxyFailure code.
                    case WebExceptionStatus.RequestProhibitedByProxy:
                        state = State.ProxyNameResolutionFailure;
                        exception = new CsszException(e, CsszErrors.ProxyFailure);
                        break;

                    case WebExceptionStatus.ConnectFailure:
                        state = State.ConnectFailure;
                        exception = new CsszException(e, CsszErrors.ConnectFailure);
                        break;

                    case WebExceptionStatus.ReceiveFailure:
                        state = State.ReceiveFailure;
                        exception = new CsszException(e, CsszErrors.ReceiveFailure);
                        break;

                    case WebExceptionStatus.SendFailure:
                        state = State.SendFailure;
                        exception = new CsszException(e, CsszErrors.SendFailure);
                        break;

                    case WebExceptionStatus.TrustFailure:
                        state = State.TrustFailure;
                        e = new WebException("Nelze vytvořit zabezpečený kanál pro komunikaci s ČSSZ.", e, e.Status, e.Response);
                        exception = new CsszException(e, CsszErrors.SecureChannelFailure, "Nelze vytvořit zabezpečený kanál pro komunikaci s ČSSZ.");
                        break;

                    case WebExceptionStatus.RequestCanceled:
                        state = State.RequestCanceled;
                        exception = new CsszException(e, CsszErrors.AppCanceledUser);
                        break;

                    // ProtocolError covers HTTP error statuses. The response kept in e lets
                    // WebFailureSender copy the server's body.
                    case WebExceptionStatus.ProtocolError:
                        state = State.ProtokolError;
                        exception = new CsszException(e, CsszErrors.ProtocolError);
                        break;

                    // Any other status is reported as a failure to connect, with a generic message
                    // wrapped around the original.
                    default:
                        state = State.WebException;
                        e = new WebException("Nelze se připojit na server ČSSZ", e, e.Status, e.Response);
                        exception = new CsszException(e, CsszErrors.ConnectFailure);
                        break;
                }

                // Every WebException path returns a WebFailureSender built from the possibly
                // replaced e.
                return new WebFailureSender(state, input, e);
            }
            catch (Exception e)
            {
                // Any other exception becomes a general failure carrying the stage reached so far.
                exception = new CsszException(e);
                return new GeneralFailureSender(state, input, e);
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Appends the ssl certificate.
        /// </summary>
        /// <param name="serverSettings">The server settings.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        private static X509Certificate AppendSslCertificate(SenderParams serverSettings, WebRequest request)
        {
            // Reaching this point with no configured certificate is an error even before the store
            // lookup.
            if (serverSettings.SslClientCertificate == null)
                throw new CsszException(CsszErrors.AppSSLCertificateNotDefined);

            Logger.Info("ssl certificate from store");
            CertStoreHelper csh = new CertStoreHelper();
            // A lookup result that is not an X509Certificate2 becomes null through the cast and
            // counts as not found.
            X509Certificate2 cert = csh.GetCertificateFromStore(serverSettings.SslClientCertificate) as X509Certificate2;
            if (cert == null)
            {
                // Only OSTRE_ULOZISTE and TESTOVACI_ULOZISTE treat a missing certificate as an
                // error. For other server types, null is returned and the request goes out without
                // a client certificate.
                if (serverSettings.ServerType == CsszServerType.OSTRE_ULOZISTE || serverSettings.ServerType == CsszServerType.TESTOVACI_ULOZISTE)
                {
                    // The message identifies the certificate by hash when one is set, and
                    // otherwise by issuer and serial number.
                    string certInfo = Tool.IsNullOrEmpty(serverSettings.SslClientCertificate.HashString) ?
                        $"(Issuer: {serverSettings.SslClientCertificate.Issuer}, SN: {serverSettings.SslClientCertificate.SerialNumber}" :
                        "hash:  " + serverSettings.SslClientCertificate.HashString;

                    // Mono's System.Core has no System.Management.Instrumentation.InstanceNotFoundException.
                    throw new CsszException(new System.Collections.Generic.KeyNotFoundException(), CsszErrors.AppSSLCertificateNotFound, "SSL certifikát (" + certInfo + ") nebyl nalezen.");
                }
            }
            return cert;
        }

        #endregion
    }
}
