/*
 * Performs one HTTP call described by SenderSettings and turns the outcome into a SenderResult, or
 * into null when a failed call has no response body. SendingCall first prepares the body. It then
 * configures an HttpClientSender with protocols, headers, basic authorization and method, sends
 * the request and parses a JSON reply. WebExceptions are turned into a status and JSON by
 * WebExceptionWriter, and other exceptions become a JSON error object. The two static handlers log
 * each request and response through Logger while the blocking send runs.
 */
using valvivex.HttpServiceEvents;
using valvivex.HttpServiceException;
using valvivex.HttpServiceHelpers;
using valvivex.HttpServiceInterface;
using Galnobex.Tools.logger;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using SslProtocols = System.Security.Authentication.SslProtocols;

namespace Galnobex.Tools
{
    /////////////////////////////////////////////////////////////////
    /// <summary>
    /// Třída zabalující požadavky na www services.
    /// </summary>
    /////////////////////////////////////////////////////////////////
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    internal class HttpNetServices
    {
        private const SslProtocols Tls13 = (SslProtocols)12288;

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// Skutečne zaslani požadavku přes http protokol.
        /// </summary>
        ////////////////////////////////////////////////////////////
        public static valvivex.HttpService.SenderResult SendingCall(CancellationTokenSource tokenSource, SenderSettings settings)
        {
            valvivex.HttpService.SenderResult senderResult = new valvivex.HttpService.SenderResult();
            byte[] contentData;
            valvivex.HttpService.HttpClientSender httpClientSender = null;
            string uri = String.Format(settings.Uri.ToString());
            try
            {
                // Only a content type containing "json" is inspected, and the match is
                // case-sensitive. A null ContentType counts as non-JSON, and the bytes are sent
                // unchanged.
                if (settings.ContentType?.Contains("json") ?? false)
                {
                    string stringContent = Encoding.UTF8.GetString(settings.Content);
                    // Text starting with "[" and ending with "]", or starting with "{[" and ending
                    // with "]}", is parsed as a JArray and re-encoded by
                    // JsonTool.ConvertJsonToData. Any other JSON body is sent as given. Text that
                    // does not parse as an array throws and ends in the general catch below.
                    if ((stringContent.StartsWith("{[") && stringContent.EndsWith("]}")) || (stringContent.StartsWith("[") && stringContent.EndsWith("]")))
                    {
                        var jarrayContent = Newtonsoft.Json.Linq.JArray.Parse(stringContent);
                        contentData = JsonTool.ConvertJsonToData(jarrayContent);
                        jarrayContent.Clear();
                    }
                    else
                    {
                        contentData = settings.Content;
                    }
                }
                else
                {
                    contentData = settings.Content;
                }

                // Passing true for autoShowException means the constructor does not throw on an
                // invalid URI. The resulting failure surfaces later and is caught by the general
                // catch below.
                httpClientSender = new valvivex.HttpService.HttpClientSender(uri, tokenSource, true);
                // These static handlers only log. They are raised from inside the sender's Send.
                httpClientSender.OnBeforeSend += OnBeforeSendInvoke;
                httpClientSender.OnAfterSend += OnAfterSendInvoke;
                httpClientSender.TimeoutInMiliseconds = settings.TimeOut;
                // With this set, a client certificate missing from the store is tolerated instead
                // of throwing.
                httpClientSender.RemoteSslClientCertificate = true;
                // Clearing first leaves exactly Tls12 and the Tls13 constant enabled on the
                // handler.
                httpClientSender.RemoveAllSslProtocol();
                httpClientSender.AddSslProtocol(SslProtocols.Tls12);
                httpClientSender.AddSslProtocol(Tls13);

                // The same value feeds both Accept and Content-Type, so its charset ends up in
                // both headers.
                httpClientSender.Accept = settings.ContentType;
                httpClientSender.ContentType = settings.ContentType;
                // Basic authorization is fixed here. settings.Authorization is Base64-encoded
                // as-is, so it must already be user:password text.
                httpClientSender.AuthorizationType = AuthorizationType.BASIC;
                httpClientSender.Authorization = settings.Authorization;

                if (settings.UseValvivexServer)
                {
                    // The header is staged in the handler properties and copied into the request
                    // headers when the send runs.
                    httpClientSender.AddToHeader("X-VALVIVEX-INVOKE", settings.InvokeID.ToString());
                }

                // An unrecognized or lower-case method name leaves HttpMethod at whatever value it
                // already had.
                if (httpClientSender.TryGetHttpMethod(settings.Method.ToString(), out HttpMethod? method))
                {
                    httpClientSender.HttpMethod = method.Value;
                }

                httpClientSender.Content = contentData;

                // This call blocks until the send is done. A failure with no response at all
                // throws a WebException from inside, which is handled by the WebException catch.
                httpClientSender.SendAsync();

                // An error status with a body becomes a WebException, so the writer below produces
                // the status and JSON. A failure without a body returns null rather than a
                // SenderResult.
                if (httpClientSender.Canceled || !httpClientSender.Success)
                {
                    if (httpClientSender.Canceled)
                    {
                        Logger.Info(new LoggerParams("MessageSend", "UserCanceled"));
                    }

                    if (httpClientSender.ResponseContent != null)
                    {
                        WebException exception = null;
                        if (httpClientSender.LastException != null)
                        {
                            exception = new WebException(httpClientSender.LastException.Message);
                        }
                        else
                        {
                            exception = new WebException($"Vzdálený server vrátil chybu ({httpClientSender.StatusCode}).");
                        }
                        Logger.Info(new LoggerParams("MessageSend", "Success=False"));
                        throw exception;
                    }
                    Logger.Info(new LoggerParams("MessageSend", "Success=False,Response=Empty"));
                    return null;
                }

                // Only a non-empty body is parsed, and it must be a JSON object. An array or
                // invalid text throws and lands in the general catch. An empty body leaves json
                // null while the status is still set.
                if (httpClientSender.ResponseContent != null && httpClientSender.ResponseContent.Length > 0)
                {
                    string data = httpClientSender.ResponseContent.StreamToString();
                    senderResult.json = JObject.Parse(data);
                }
                senderResult.HttpStatus = httpClientSender.StatusCode;
            }
            catch (WebException ex)
            {
                // The writer derives the error code and error JSON from the exception and the URI.
                using (WebExceptionWriter exceptionWriter = new WebExceptionWriter(ex, uri))
                {
                    senderResult.HttpStatus = exceptionWriter.ErrorCode;
                    senderResult.json = exceptionWriter.ToJson();
                }
                Logger.Exception(ex);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                using (var serverError = new Xml("<result />"))
                {
                    serverError.InsertChild("error", ex.Message);
                    senderResult.json = new JObject(new JProperty("result", new JObject(new JProperty("error", ex.Message))));
                }
            }
            return senderResult;
        }
        /// <summary>
        /// Event OnAfterSend
        /// </summary>
        private static void OnAfterSendInvoke(object sender, HttpClientResponseEvent e)
        {
            try
            {
                Logger.HttpResponse(e);
            }
            catch(Exception ex)
            {
                Logger.Exception(ex, true);
            }
        }
        /// <summary>
        /// Event OnBeforeSend.
        /// </summary>
        private static void OnBeforeSendInvoke(object sender, HttpClientRequestEvent e)
        {
            try
            {
                Logger.HttpRequest(e.Request);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, true);
            }
        }
    }
}
