/*
 * Turns a caught exception, usually a System.Net.WebException, into a result with a numeric error
 * code and message, serialized as JSON or XML. The constructor builds a WebExceptionInfo and then
 * refines its code and message from the exception text and, for some codes, from the HTTP response
 * body. WebResponseBody reads the response stream, caches the parsed body and, through the
 * WebResponseText setter, fills WebResponseJson according to the content type. ToJson emits either
 * an error description or, for code 200, the parsed body as "item". ToXml converts that JSON to
 * XML.
 */
using valvivex.eNeschopenka.Tools;
using valvivex.eNeschopenka.logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Hidden from COM, and no class interface is generated for it.
    /// </summary>
    [ComVisible(false), ClassInterface(ClassInterfaceType.None)]
    public class WebExceptionWriter : Exception, IExceptionWriter, IDisposable
    {
        /// <summary>
        /// Cached parsed body: deserialized JSON, or a JObject wrapping plain text. It stays null
        /// while the body is unread, empty or failed to parse, so later calls to WebResponseBody
        /// try the read again.
        /// </summary>
        dynamic _webResponseBody;
        /// <summary>
        /// Set once ToJson has emitted the response item; from then on ToJson keeps taking the item
        /// branch.
        /// </summary>
        bool _itemWritten;
        private string uri { get; set; } = "";
        public Exception Exception { get; private set; }
        WebExceptionInfo result { get; set; }
        string contentType { get; set; }
        string _webResponseText { get; set; }
        /// <summary>
        /// contentType must already be set. JSON text is parsed into WebResponseJson, which is null
        /// if parsing fails. XML text is converted to a JObject through SerializeXmlNode. Other
        /// text is wrapped as a Result element with an innerMessage child and converted the same
        /// way.
        /// </summary>
        public string WebResponseText { get { return _webResponseText; } private set { _webResponseText = value; if (contentType.StartsWith("application/json")) { try { if (value != null) { WebResponseJson = JObject.Parse(value); } else { WebResponseText = null; } } catch { WebResponseJson = null; } } if (contentType.StartsWith("text/xml")) { if (value.StartsWith("<")) { using (var xmlValcek = new valvivex.eNeschopenka.Tools.Xml.Xml(value)) { WebResponseJson = Newtonsoft.Json.Linq.JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeXmlNode(xmlValcek.DocumentElement)); } } else { using (var xmlValcek = new XmlSimpleBuilder("Result", "")) { xmlValcek.Add("innerMessage", value); WebResponseJson = Newtonsoft.Json.Linq.JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeXmlNode(xmlValcek.ToXmlDoc(true).DocumentElement)); } } } } }
        public string serviceUri { get { string uri = null; if (webException() != null) { if (webException().Response != null) { uri = webException().Response.ResponseUri.OriginalString; if (uri.LastIndexOf('/') > -1) { uri = uri.Substring(0, uri.LastIndexOf('/')); } } else { uri = string.Format(this.uri, ""); } } return uri; } }
        /// <summary>
        /// Filled only by the WebResponseText setter, so it stays null until WebResponseBody has
        /// read the stream.
        /// </summary>
        JObject WebResponseJson { get; set; }
        /// <summary>
        /// Falls back to 600 when result is null. The setter writes through to result.
        /// </summary>
        public int ErrorCode { get { if (result == null) { return 600; } return result.ErrorCode; } set { result.ErrorCode = value; } }
        public WebExceptionWriter(System.Exception exc, string uri)
        {
            this.Exception = exc;
            this.uri = uri;
            // The starting code and messages come from WebExceptionInfo; the branches below only
            // refine them.
            result = new WebExceptionInfo(exc);

            // A connection failure is recognised by its Czech message text and becomes 404 with a
            // "server not available" message.
            if (exc.Message.Contains("Ke vzdálenému serveru se nelze připojit."))
            {
                result.ErrorCode = 404;
                result.LastErrorMessage = string.Format("Server '{0}' není dostupný.", result.ResponseUri());
            }
            else if (result.ErrorCode == 404)
            {
                // WebResponseBody has side effects: it reads the stream and sets LastErrorMessage
                // and WebResponseJson. A 404 with a body becomes 4040; a 404 without a body
                // becomes 4041.
                if (WebResponseBody() != null)
                {
                    result.ErrorCode = 4040;
                    if (WebResponseJson != null)
                    {
                        // A JSON body replaces the message that WebResponseBody set with a generic
                        // "record not found" text.
                        result.LastErrorMessage = "Požadovaný záznam nebyl nalezen.";
                    }
                    else
                    {
                        result.LastErrorMessage = Exception.Message;
                    }
                }
                else
                {
                    result.ErrorCode = 4041;
                    result.LastErrorMessage = string.Format("{0}\n Služba '{1}' neodpovídá.", Exception.Message, result.ResponseUri());
                }
            }
            else if (result.ErrorCode == 304 && WebResponseBody() == null)
            {
                result.LastErrorMessage = "NOT MODIFIED";
            }
            else if (result.ErrorCode == 400 && WebResponseBody() == null)
            {
                result.LastErrorMessage = "BAD REQUEST";
            }
            else if (result.ErrorCode == 400 && WebResponseJson != null && !string.IsNullOrEmpty(((JToken)WebResponseJson).SelectToken("centralniRegistraceResult")?.ToString()))
            {
                this.ErrorCode = 200;
                this.result.LastErrorMessage = "";
            }
            else if (result.ErrorCode == 401 && WebResponseBody() == null)
            {
                result.LastErrorMessage = "UNAUTHORIZED";
            }

            // By now the body is cached, so this call does not read the stream again.
            if (WebResponseBody() == null && result.ErrorCode >= 600 && result.ErrorCode < 1000)
            {
                result.LastErrorMessage = "GetResponseStreamException";
            }
            // A 404 can remain here only from the connection-failure branch, so this tests the
            // formatted server message.
            if (result.ErrorCode == 404 && result.LastErrorMessage.Contains("VALVIVEX"))
            {
                result.ErrorCode = 406;
            }
        }

        public void Dispose()
        {
            if (result != null) { result.Dispose(); }
            if (this.Exception != null) { this.Exception = null; }
        }

        public JObject ToJson()
        {
            // Message preference is LastErrorMessage, then InnerMessage, then ErrorMessage.
            string message = null;
            if (!string.IsNullOrEmpty(result.LastErrorMessage))
            {
                message = result.LastErrorMessage;
            }
            else if (!string.IsNullOrEmpty(result.InnerMessage))
            {
                message = result.InnerMessage;
            }

            JObject item = new JObject();
            if (this.ErrorCode != 200 && !_itemWritten)
            {
                item.Add(new JProperty("exception", ExceptionType()));
                item.Add(new JProperty("errorCode", result.ErrorCode.ToString()));
                if (!string.IsNullOrEmpty(result.ResponseUri()))
                {
                    item.Add(new JProperty("responseUri", result.ResponseUri()));
                }
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    item.Add(new JProperty("errorMessage", result.ErrorMessage));
                }
                if (string.IsNullOrEmpty(message))
                {
                    message = result.ErrorMessage;
                }
                using (var innerEx = new InnerExceptionBuilder(result.inner, result.ErrorCode, message))
                {
                    item.Add(new JProperty("errorInnerText", innerEx.ToString()));
                    // Code 4041 means there was no response body, so originalErrors is left out.
                    if (this.ErrorCode != 4041)
                    {
                        item.Add(new JProperty("originalErrors", innerEx.ToJson()));
                    }
                }
            }
            else
            {
                // Resets the code and marks the item as written. The parse of the string gives a
                // separate copy of WebResponseJson.
                this.ErrorCode = 0;
                _itemWritten = true;
                item.Add(new JProperty("item", JObject.Parse(WebResponseJson.ToString())));
            }

            // StackTrace is this object's own inherited property, not the wrapped exception's.
            if (!String.IsNullOrEmpty(StackTrace) && result.ErrorCode >= 600 && result.ErrorCode < 1000)
            {
                item.Add(new JProperty("trace", StackTrace));
            }

            return item;
        }


        dynamic WebResponseBody()
        {
            if (_webResponseBody != null) { return _webResponseBody; }

            if (this.webException() != null)
            {
                if ((this.webException()).Response != null)
                {
                    try
                    {
                        // Must precede the WebResponseText assignment, because its setter branches
                        // on contentType.
                        contentType = (this.webException()).Response.ContentType;
                        using (var reader = new StreamReader((this.webException()).Response.GetResponseStream()))
                        {
                            WebResponseText = reader.ReadToEnd();
                        }
                        if (string.IsNullOrEmpty(WebResponseText))
                        {
                            return null;
                        }
                        Logger.Info("ResponseBody", new LoggerParams("GetResponseStream", WebResponseText));

                        bool isJson = false;
                        dynamic json;
                        // JSON is detected by the first and last characters only. "{\"a\":1}" is
                        // deserialized; "Not found" becomes {"errorMessage":"Not
                        // found","error":4040}.
                        if (WebResponseText.StartsWith("{") || WebResponseText.StartsWith("["))
                        {
                            if (WebResponseText.EndsWith("}") || WebResponseText.EndsWith("]"))
                            {
                                isJson = true;
                            }
                        }

                        if (isJson)
                        {
                            json = JsonConvert.DeserializeObject(WebResponseText);
                            _webResponseBody = json;
                        }
                        else
                        {
                            json = new JObject(new JProperty("errorMessage", WebResponseText));
                            json.error = 4040;
                            _webResponseBody = json;
                        }

                        // Takes errorMessage, then error, then the raw text.
                        result.LastErrorMessage = json.errorMessage ?? json.error ?? WebResponseText;
                        return json;
                    }
                    catch
                    {
                        // Any read or parse failure is reported as no body.
                        return null;
                    }
                }
            }

            return null;
        }

        public void WriteHeaderToLog()
        {
            this.result.WriteHeaderToLog();
        }

        private string ExceptionType()
        {
            using (var convert = new ExceptionTypeConvert(this.Exception))
            {
                return convert.ExceptionType();
            }
        }

        System.Net.WebException webException()
        {
            // Returns the wrapped exception only when it is a WebException; otherwise it returns
            // null.
            if ((this.Exception as System.Net.WebException) != null)
            {
                return (System.Net.WebException)Exception;
            }
            return null;
        }

        public valvivex.eNeschopenka.Tools.Xml.Xml ToXml()
        {
            try
            {
                // ToJson has side effects on ErrorCode and _itemWritten. If conversion fails, the
                // error is logged and the XML for that conversion exception is returned instead.
                return new valvivex.eNeschopenka.Tools.Xml.Xml(Tools.JsonTool.JsonToXml(this.ToJson(), "result"));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                return valvivex.eNeschopenka.ExceptionWriter.ToXml(ex);
            }
        }
    }
}
