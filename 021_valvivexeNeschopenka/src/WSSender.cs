/*
 * Sends one request to the VALVIVEX server over HttpWebRequest and returns the parsed JSON reply.
 * Send adds Basic authentication and client identification headers from ComStarter.Core, writes an
 * optional JSON body, then waits on either the response or the caller's cancellation token,
 * bounded by the request timeout. Failures become CsszException with a code per cause, except an
 * HTTP protocol error, which is returned as a result carrying the server's status code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using valvivex.eNeschopenka.Helpers;
using valvivex.eNeschopenka.logger;
using System.Collections.Concurrent;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka
{
    [Guid("ED52DC14-6565-4443-A079-458B3708E01D")]
    [ComVisible(false)]
    internal static class WsSender
    {
        /// <summary>
        /// Trace switch named after the class in lower case, enabled by default through the "1"
        /// default value; Logger.Method receives it.
        /// </summary>
        internal static BooleanSwitch ssIntf = new BooleanSwitch(typeof(WsSender).Name.ToLowerInvariant(), $"Protokoluje rozhraní {typeof(WsSender)}", "1");

        public static ValvivexServerResult Send(ValvivexServerRequest requestSetup)
        {
            Logger.Method(ssIntf);

            ValvivexServerResult result = new ValvivexServerResult();

            // This check sits outside the try, so the exception with code 10303 reaches the caller
            // without passing through the catch blocks below.
            if (Tool.IsNullOrEmpty(ComStarter.Core.ServerName))
            {
                result.Message = "Není nastavena konfigurace VALVIVEX Serveru.";
                throw new CsszException(10303, result.Message);
            }

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(requestSetup.ServerUrl + "/" + requestSetup.ServiceName);
                request.Method = requestSetup.Method;

                if (ComStarter.Core.AllowInitServicePointManager)
                {
                    TLS.NastavTLS();
                }

                request.ServerCertificateValidationCallback = ComStarter.ServerCertificatePolicy.Validate;
                request.ServicePoint.Expect100Continue = false;
                request.ServicePoint.ConnectionLimit = int.MaxValue;
                request.ServicePoint.UseNagleAlgorithm = false;
                request.KeepAlive = false;

                //in this scenario in header - not in url
                string encoded = Convert.ToBase64String(Encoding.Default.GetBytes("SERVICE_USER:SERVICE_PASSWORD"));
                // The header value is Base64 of a fixed credential string encoded with the system
                // default code page, not UTF-8 like the body.
                request.Headers.Add("Authorization", "Basic " + encoded);

                request.Headers.Add("X-VALVIVEX-AISTYPE", ComStarter.Core.AisType);
                request.Headers.Add("X-VALVIVEX-AISURL", ComStarter.Core.AisUrl);
                request.Headers.Add("X-VALVIVEX-CLIENTID", ComStarter.Core.ClientId);
                request.Headers.Add("X-VALVIVEX-COMPNAME", Tool.ToAscii(ComStarter.Core.CompName));
                request.Headers.Add("X-VALVIVEX-G2EXTENDEDINFO", ComStarter.Core.G2ExtendedInfo);
                request.Headers.Add("X-VALVIVEX-CLIENTVER", ComStarter.Core.ClientVer);
                request.Headers.Add("X-VALVIVEX-AISUSERID", ComStarter.Core.AisUserId.ToString());
                // Sent only when one of the two values exists; the request's own value wins, and
                // ComStarter.LastInvoke is used otherwise.
                if (requestSetup.Invoke != null || ComStarter.LastInvoke != null)
                    request.Headers.Add("X-VALVIVEX-INVOKE", requestSetup.Invoke ?? ComStarter.LastInvoke.ToString());

                request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
                request.Timeout = requestSetup.Timeout;
                request.ContentType = "application/json";

                byte[] body;
                if (requestSetup.RequestJsonData != null)
                {
                    var jsonString = JsonConvert.SerializeObject(requestSetup.RequestJsonData);
                    body = new UTF8Encoding().GetBytes(jsonString);
                    // ContentLength must be set before GetRequestStream opens the stream.
                    request.ContentLength = body.Length;
                    using (Stream sw = request.GetRequestStream())
                    {
                        sw.Write(body, 0, body.Length);
                    }
                }
                else
                {
                    body = new byte[0];
                }
                Logger.HttpRequest(request, body);

                var asyncResult = request.BeginGetResponse(null, null);

                // WaitAny returns 0 when the token is cancelled, 1 when the response has arrived,
                // and WaitHandle.WaitTimeout when requestSetup.Timeout elapses first.
                int signaled = WaitHandle.WaitAny(new[] { requestSetup.TokenSource.Token.WaitHandle, asyncResult.AsyncWaitHandle }, requestSetup.Timeout);
                // Any outcome other than a completed response aborts the request; cancellation
                // then surfaces as OperationCanceledException and a timeout as a WebException with
                // status Timeout, both handled below.
                if (signaled != 1 || requestSetup.TokenSource.Token.IsCancellationRequested)
                    request.Abort();
                requestSetup.TokenSource.Token.ThrowIfCancellationRequested();
                if (signaled == WaitHandle.WaitTimeout)
                    throw new WebException("Vypršel časový limit požadavku.", WebExceptionStatus.Timeout);

                using (WebResponse response = request.EndGetResponse(asyncResult))
                {
                    // EndGetResponse did not throw, so the status is taken as OK.
                    result.StatusCode = HttpStatusCode.OK;
                    try
                    {
                        string content = Logger.HttpResponse(response);
                        try
                        {
                            // A bare JSON array cannot be parsed as a JObject, so it is wrapped: a
                            // DejSeznam reply "[...]" becomes "{ protokol : [...]}", whose
                            // unquoted property name Json.NET's parser accepts.
                            if (Tool.IsJsonArray(content))
                            {
                                switch (requestSetup.ServiceName)
                                {
                                    case "DejSeznam":
                                        content = "{ protokol : " + content + "}";
                                        break;
                                    case "DejNotifikaceBIS":
                                        content = "{ notifikace : " + content + "}";
                                        break;
                                    default:
                                        content = "{ data : " + content + "}";
                                        break;
                                }
                            }


                            result.responseJson = JObject.Parse(content);
                        }
                        catch (Exception ex)//nejde objekt zparsovat
                        {
                            throw new CsszException(ex, CsszErrors.AppErrorReadJson);
                        }
                    }
                    catch (CsszException)
                    {
                        // Parse failures already carry AppErrorReadJson and pass through
                        // unchanged; any other error while reading becomes ServerBadResponse.
                        throw;
                    }
                    catch (Exception ex2)//nejde precist odpoved
                    {
                        throw new CsszException(ex2, CsszErrors.ServerBadResponse);
                    }
                }
            }
            catch (OperationCanceledException ce2)
            {
                result.Message = ce2.Message;
                result.responseJson.Add(new JProperty("internalError", "CanceledException"));
                result.responseJson.Add(new JProperty("Message", "Uživatel komunikaci ukončil."));
                throw new CsszException(ce2, CsszErrors.AppCanceledUser);
            }
            catch (WebException e)
            {
                result.Message = e.Message;

                if (e.Status == WebExceptionStatus.NameResolutionFailure)
                    throw new CsszException(e, CsszErrors.NameResolutionFailure);
                // NotFound is the fallback when no response came back; an attached response
                // supplies the real status.
                result.StatusCode = HttpStatusCode.NotFound;
                if (e.Response != null)
                {
                    result.StatusCode = ((HttpWebResponse)e.Response).StatusCode;
                }

                // A protocol error is not rethrown: the result, with the server's status code and
                // both added properties, is returned to the caller.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    Logger.Exception(e, false); ;
                    using (var errorResponse = (HttpWebResponse)e.Response)
                    {
                        result.StatusCode = errorResponse.StatusCode;
                        result.responseJson.Add(new JProperty("internalError", errorResponse.StatusCode));
                        result.responseJson.Add(new JProperty("Message", errorResponse.StatusCode));
                    }
                }
                else
                {
                    result.responseJson.Add(new JProperty("internalError", "WebException"));
                    result.responseJson.Add(new JProperty("Message", e.Message));
                    // Other transport failures map to 13000 plus the WebExceptionStatus value, so
                    // a timeout (status 14) gives 13014. Thrown inside a catch, this exception
                    // skips the CsszException handler below.
                    throw new CsszException(e, 13000 + (int)e.Status);
                }
            }
            catch (CsszException ce3)
            {
                // Looks for a WebException inside the CsszException to recover the HTTP status;
                // otherwise BadRequest is recorded before rethrowing.
                var webRespEx = ExceptionHelper.GetException<WebException>(ce3);
                if (webRespEx != null && webRespEx.Response != null)
                    result.StatusCode = ((HttpWebResponse)webRespEx.Response).StatusCode;
                else
                    result.StatusCode = HttpStatusCode.BadRequest;

                throw;
            }
            catch (Exception e)
            {
                result.StatusCode = HttpStatusCode.BadRequest; 
                // FailException gets code 14400 and a stack trace captured here; throw below
                // rethrows the original exception if FailException returns.
                CsszException.FailException(e, 14400, "BadRequest", new StackTrace(true));

                throw;
            }

            // Reached after a successful parse or an HTTP protocol error.
            return result;
        }
    }
}
