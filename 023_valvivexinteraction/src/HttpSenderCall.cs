/*
 * Sends one HTTP request described by ServerSettings and RequestSettings and returns a
 * SenderResult with an HTTP status and a JSON body. The body is serialised from the request JSON,
 * protocols and certificate checks are set, and headers go in through AddSafeToHeader. The
 * response is awaited asynchronously so that either the CancellationTokenSource or the request
 * timeout can end the wait. A parsed response body becomes the result JSON. A WebException becomes
 * a status code plus a JSON description with a localised message chosen by HTTP status, and any
 * other exception, cancellation included, yields status -1.
 */
using valvivex.interaction.logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace valvivex.interaction
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class HttpSenderCall
    {
        /// <summary>
        /// Cast from its numeric value and OR-ed into the process-wide protocol flags only for
        /// contracts that do not use the Valvivex server.
        /// </summary>
        private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

        /// <summary>
        /// tokenSource serves both the ThrowIfCancellationRequested checks and, through its
        /// WaitHandle, the wait for the response; cancelling it before an answer arrives aborts the
        /// request.
        /// </summary>
        public static SenderResult SendingCall(CancellationTokenSource tokenSource, ServerSettings serverSettings, RequestSettings requestSettings)
        {
            logger.Logger.Method();

            SenderResult senderResult = new SenderResult();

            byte[] data;
            System.Net.WebException webExceptionOriginal = null;
            System.Net.HttpWebRequest sender = null;

            // ServerUrl is a format template whose {0} is replaced by the API method name; the
            // same template with {0} removed appears later in the server-unavailable message.
            var url = string.Format(serverSettings.Contract.ServerUrl, requestSettings.ApiMethod);
            try
            {



                #region zápis dat do streamu - pro metodu POST

                if (requestSettings.Json != null)
                {
                    // Here the body is not the whole Json but the array under its "Code" property,
                    // re-parsed from text; a missing "Code" token makes SelectToken return null,
                    // the ToString call throws, and the generic catch sets status -1.
                    if (requestSettings.DataIsJArray)
                    {
                        JArray dataJson = JArray.Parse(requestSettings.Json.SelectToken("Code").ToString());
                        data = valvivex.Tools.JsonTool.ConvertJsonToData(dataJson);
                        dataJson.Clear();
                    }
                    else
                    {
                        data = valvivex.Tools.JsonTool.ConvertJsonToData(requestSettings.Json);
                    }
                }
                else
                {
                    // Without Json there is no body: ContentLength is not set and the request
                    // stream is never opened.
                    data = null;
                }
                //Pokud jsme ve Windows Vista a novějších
                if (Environment.OSVersion.Version.Major > 5)
                {
                    //Povolení protokolu TLSv1.2
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                    // SecurityProtocol is process-wide, so every flag added here stays set for
                    // later requests from any code in the process; nothing in this method removes
                    // them.
                    if (!serverSettings.Contract.UseValvivexServer)
                    {
                        ServicePointManager.SecurityProtocol |= Tls13;
                    }
                }

                logger.Logger.Info(new logger.LoggerParams[] { new logger.LoggerParams("Url", url) });
                sender = (HttpWebRequest)WebRequest.Create(url);

                if (serverSettings.ServerCertPolicy != null)
                {
                    // A supplied policy decides about every certificate itself; without one, the
                    // lambda below accepts a certificate only when no SSL policy errors were
                    // reported.
                    sender.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(serverSettings.ServerCertPolicy.Validate);
                }
                else
                {
                    //Bez vlastní politiky se certifikát ověřuje standardně
                    sender.ServerCertificateValidationCallback = (requestSender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
                }

                sender.ContentType = requestSettings.ContentType;
                // This millisecond value is also the WaitAny limit below, and that limit is what
                // ends an unanswered asynchronous request.
                sender.Timeout = requestSettings.TimeOut;
                sender.Method = requestSettings.RequestMethod.ToString();
                // Authorization is set first, so a custom header with the same key in the loop
                // below replaces it.
                AddSafeToHeader(sender.Headers, "Authorization", serverSettings.Contract.Autorizace);
                //Specifik custom headers
                foreach (var item in requestSettings.Headers)
                {
                    AddSafeToHeader(sender.Headers, item.Key, item.Value);
                }

                // These six headers are sent only when the contract has a non-empty Invoke value;
                // the computer name goes through RemoveDiacritics first.
                if (Tool.IsNotNullOrEmpty(serverSettings.Contract.Invoke))
                {
                    AddSafeToHeader(sender.Headers, "X-VALVIVEX-AISURL", serverSettings.Contract.AisUrl);
                    AddSafeToHeader(sender.Headers, "X-VALVIVEX-AISTYPE", serverSettings.Contract.AisType);
                    AddSafeToHeader(sender.Headers, "X-VALVIVEX-COMPNAME", Tool.RemoveDiacritics(ComStarter.Core.CompName));
                    AddSafeToHeader(sender.Headers, "X-VALVIVEX-INVOKE", serverSettings.Contract.Invoke);

                    AddSafeToHeader(sender.Headers, "ApiMethod", requestSettings.ApiMethod);
                    AddSafeToHeader(sender.Headers, "Invoke", serverSettings.Contract.Invoke);
                }

                if (data != null)
                {
                    // ContentLength must be set before GetRequestStream is called; the request is
                    // logged with its body before anything is written.
                    sender.ContentLength = data.Length;
                    //Zápis do logu
                    Logger.HttpRequest(sender, data);

                    using (var stream = sender.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                tokenSource.Token.ThrowIfCancellationRequested(); // zjisťuje stav tokenu, jestli nebyl požádán o zastavení a vypne aktivity, čeká na příchozí data.

                #endregion zápis dat do streamu - pro metodu POST
                #region načítání dat
                // The response is requested asynchronously so that the thread can wait on the
                // cancellation handle and the response handle at the same time.
                var asyncResult = sender.BeginGetResponse(null, null);

                // WaitAny returns 0 when the token is cancelled, 1 when the response is ready, and
                // WaitHandle.WaitTimeout when neither happens in time; with Timeout 30000 and no
                // answer after 30 s, the result is WaitTimeout.
                var waitIndex = WaitHandle.WaitAny(new WaitHandle[] { tokenSource.Token.WaitHandle, asyncResult.AsyncWaitHandle }, sender.Timeout);
                if (waitIndex != 1)
                {
                    // Any outcome other than a ready response aborts the pending request before
                    // the exception paths below run.
                    sender.Abort();
                }
                //vrací result
                if (waitIndex == System.Threading.WaitHandle.WaitTimeout)
                {
                    // Thrown as a WebException with Timeout status so that the WebException
                    // handler below builds the result.
                    throw new System.Net.WebException($"Vypšel časový limit pro komunikaci",
                       new TimeoutException($"Server nevrátil žádnou odpověď během '{sender.Timeout}' ms."),
                       System.Net.WebExceptionStatus.Timeout,
                       null);
                }
                // After a cancellation wake-up (index 0) this throws, and the generic catch sets
                // status -1.
                tokenSource.Token.ThrowIfCancellationRequested();

                // EndGetResponse throws a WebException for error statuses and aborted requests,
                // and the outer WebException catch handles it, not the inner try.
                using (var webResponse = sender.EndGetResponse(asyncResult))
                {
                    try
                    {
                        tokenSource.Token.ThrowIfCancellationRequested();
                        //naplnění logeru informacemi o odpovědi serveru
                        ResponseData responseData = Logger.HttpResponseData(webResponse);

                        tokenSource.Token.ThrowIfCancellationRequested();
                        //cast log do future output
                        senderResult.HttpStatus = responseData.ResponseCode;
                        try
                        {
                            // An empty body leaves json null; a body that is not a JSON object
                            // becomes {"result":{"error":message}} with the parse error text.
                            if (Tool.IsNotNullOrEmpty(responseData.ResponseBody))
                            {
                                senderResult.json = JObject.Parse(responseData.ResponseBody);
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Logger.Exception(e, false);
                            using (var xml = new Tools.Xml("<result />"))
                            {
                                xml.InsertChild("error", e.Message);
                                senderResult.json = new JObject(new JProperty("result", new JObject(new JProperty("error", e.Message))));
                            }
                        }
                    }
                    catch (Exception E)
                    {
                        // Failures while logging or reading the response produce the same
                        // {"result":{"error":...}} shape and keep any status already set.
                        logger.Logger.Exception(E, false);
                        using (var xml = new Tools.Xml("<result />"))
                        {
                            xml.InsertChild("error", E.Message);
                            senderResult.json = new JObject(new JProperty("result", new JObject(new JProperty("error", E.Message))));
                        }
                    }
                    finally
                    {
                        if (webResponse != null)
                        {
                            webResponse.Close();
                            webResponse.Dispose();
                        }
                    }
                }

                #endregion načítání dat
            }
            catch (WebException ex)
            {
                // The writer only supplies the numeric status; the exception is kept in
                // webExceptionOriginal so its JSON can be built after the catch blocks.
                using (var writter = new WebExceptionWriter(ex, url))
                {
                    senderResult.HttpStatus = writter.ErrorCode;
                }
                webExceptionOriginal = ex;
                logger.Logger.Exception(ex, false);
            }
            catch (Exception e)
            {
                // This is also the path for OperationCanceledException from the token checks, so a
                // cancelled call returns status -1 with the exception message under the
                // "WebException" label.
                senderResult.HttpStatus = -1;
                logger.Logger.Exception(e, false);
                senderResult.json = new JObject(new JProperty("exception", "WebException"),
                new JProperty("message", e.Message));
            }
            string exceptionMessage;
            if (webExceptionOriginal != null)
            {
                exceptionMessage = "";
                // A response attached to the WebException means the server answered, and its body
                // is read to find a readable message.
                if (webExceptionOriginal.Response != null)
                {
                    string body = null;
                    try
                    {
                        using (var sr = new StreamReader(webExceptionOriginal.Response.GetResponseStream()))
                        {
                            body = sr.ReadToEnd();
                        }
                        // The message is the first non-null of errorMessage, message or error in
                        // the parsed body, else the raw body; for {"message":"x"} it is "x". If
                        // parsing or member access throws, the catch keeps the raw body text.
                        dynamic result = JsonConvert.DeserializeObject(body);
                        exceptionMessage = result.errorMessage ?? result.message ?? result.error ?? body ?? "";
                    }
                    catch
                    {
                        exceptionMessage = body ?? "GetResponseStreamException";
                    }
                    try
                    {
                        // Known statuses override the body-derived message with localised text:
                        // 401 gives tokenIsInvalid, 404/408/503/504 give serverIsNotAvailable with
                        // the template minus {0}, and 405/501 give serviceNotAvailable with the
                        // API method. Other codes keep the body message.
                        int httpStatus = (int)((HttpWebResponse)webExceptionOriginal.Response).StatusCode;
                        //VALIDINI TOKEN
                        if (httpStatus == 401)
                        {
                            exceptionMessage = Localization.GetResource("tokenIsInvalid");
                        }
                        if (httpStatus == 404 || httpStatus == 504 || httpStatus == 503 || httpStatus == 408)
                        {
                            exceptionMessage = Localization.GetResource("serverIsNotAvailable", serverSettings.Contract.ServerUrl.Replace("{0}", ""));
                        }
                        if (httpStatus == 405 || httpStatus == 501)
                        {
                            exceptionMessage = Localization.GetResource("serviceNotAvailable", requestSettings.ApiMethod);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Logger.Exception(e, false);
                    }
                }
                try
                {
                    // message holds the inner exception's full text when there is one, otherwise
                    // the WebException's own message; responseUri is null when no response came
                    // back.
                    senderResult.json = new JObject(new JProperty("exception", "WebException"),
                        new JProperty("message", (webExceptionOriginal.InnerException != null) ? (webExceptionOriginal.InnerException.ToString()) : (webExceptionOriginal.Message)),
                        new JProperty("status", webExceptionOriginal.Status.ToString()),
                        new JProperty("responseUri", webExceptionOriginal.Response?.ResponseUri.OriginalString));
                    if (!String.IsNullOrEmpty(exceptionMessage))
                    {
                        senderResult.json.Add("errorInnerText", exceptionMessage);
                    }
                }
                catch (Exception e)
                {
                    // If building that description fails, it is replaced by the "Exception" label
                    // with the failure's message and stack trace.
                    senderResult.json = new JObject(new JProperty("exception", "Exception"),
                        new JProperty("message", e.Message),
                        new JProperty("trace", e.StackTrace.ToString()));
                }
            }
            if (sender != null)
            {
                sender = null;
            }
            data = null;

            logger.Logger.Result();
            return senderResult;
        }
        /// <summary>
        /// Add runs only when GetValues yields an empty array; a null result or any existing values
        /// lead to the indexer, which sets the header to exactly this value instead of appending a
        /// second one.
        /// </summary>
        public static void AddSafeToHeader(WebHeaderCollection headers, string key, string value)
        {
            if (headers.GetValues(key)?.Length == 0)
            {
                headers.Add(key, value);
                return;
            }
            headers[key] = value;
        }
    }
}
