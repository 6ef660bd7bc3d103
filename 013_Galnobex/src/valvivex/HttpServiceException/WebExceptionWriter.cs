// Copied from 023 (valvivex.interaction.WebExceptionWriter), which is built on the same WebExceptionInfo,
// InnerExceptionBuilder and ExceptionTypeConvert as this part; its localized messages are given in Czech here.
using valvivex.HttpServiceExceptions;
using valvivex.HttpServiceInterface;
using Galnobex.Tools;
using Galnobex.Tools.logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;


namespace valvivex.HttpServiceException
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(false)]

    public class WebExceptionWriter : Exception, IExceptionWriter, IDisposable
    {
        private Exception inner { get; set; }
        private WebExceptionInfo result { get; set; }
        private dynamic _webResponseBody;
        private string contentType { get; set; }
        private string _webResponseText { get; set; }
        private string WebResponseText
        {
            get
            {
                return _webResponseText;
            }
            set
            {
                _webResponseText = value;
                if (contentType.StartsWith("application/json"))
                {
                    try
                    {
                        if (value != null)
                            WebResponseJson = JObject.Parse(_webResponseText);
                        else
                            WebResponseText = null;
                    }
                    catch
                    {
                        WebResponseJson = null;
                    }
                }
                if (contentType.StartsWith("text/xml"))
                {
                    if (value.StartsWith("<"))
                    {
                        using (Xml xml = new Xml(value))
                        {
                            WebResponseJson = JObject.Parse(JsonConvert.SerializeXmlNode(xml.DocumentElement));
                        }
                    }
                    else
                    {
                        using (Xml xml = new Xml("<Result />"))
                        {
                            xml.InsertChild("innerMessage", value);
                            WebResponseJson = JObject.Parse(JsonConvert.SerializeXmlNode(xml.DocumentElement));
                        }
                    }
                }
            }
        }
        public string serviceUri
        {
            get
            {
                string url = null;
                if (webException() != null)
                {
                    if (webException().Response != null)
                    {
                        url = webException().Response.ResponseUri.OriginalString;
                        if (url.LastIndexOf('/') > -1) url = url.Substring(0, url.LastIndexOf('/'));
                    }
                    else
                    {
                        url = string.Format(uri, "");
                    }
                }
                return url;
            }
        }
        private JObject WebResponseJson { get; set; } = null;
        public int ErrorCode
        {
            get
            {
                return result == null ? 600 : result.ErrorCode;
            }
            set
            {
                result.ErrorCode = value;
            }
        }

        private string uri { get; set; } = "";

        public WebExceptionWriter(Exception exc, string uri)
        {
            this.inner = exc;
            this.uri = uri;
            this.result = new WebExceptionInfo(exc);
            if (exc.Message.Contains("Ke vzdálenému serveru se nelze připojit."))
            {
                result.ErrorCode = 404;
                if (result.ResponseUri() != null)
                {
                    result.LastErrorMessage = string.Format("Ke vzdálenému serveru {0} se nelze připojit.", result.ResponseUri());
                }
            }
            else if (result.ErrorCode == 404)
            {
                if (WebResponseBody() != null)
                {
                    result.ErrorCode = 4040;
                    if (this.WebResponseJson != null)
                    {
                        result.LastErrorMessage = "Požadovaný zdroj nebyl na serveru nalezen.";
                    }
                    else
                    {
                        result.LastErrorMessage = inner.Message;
                    }
                }
                else
                {
                    result.ErrorCode = 4041;
                    result.LastErrorMessage = string.Format("{0} Adresa: {1}", inner.Message, result.ResponseUri());
                }
            }
            else
            {
                if (result.ErrorCode == 304 && WebResponseBody() == null)
                {
                    result.LastErrorMessage = "NOT MODIFIED";
                }
                else if (result.ErrorCode == 400 && WebResponseBody() == null)
                {
                    result.LastErrorMessage = "BAD REQUEST";
                }
                else
                {
                    if (result.ErrorCode == 400 && this.WebResponseJson != null)
                    {
                        if (!string.IsNullOrEmpty(WebResponseJson.SelectToken("centralniRegistraceResult")?.ToString()))
                        {
                            this.ErrorCode = 200;
                            result.LastErrorMessage = "";
                        }
                    }

                    if (result.ErrorCode == 401 && WebResponseBody() == null)
                    {
                        result.LastErrorMessage = "UNAUTHORIZED";
                    }
                }
            }
            if (WebResponseBody() == null && result.ErrorCode >= 600 && result.ErrorCode < 1000)
            {
                result.LastErrorMessage = "GetResponseStreamException";
            }
            if (result.ErrorCode == 404 && result.LastErrorMessage.Contains("VALVIVEX"))
            {
                result.ErrorCode = 406;
            }
        }
        public void Dispose()
        {
            if (result != null)
                result.Dispose();
            if (inner != null)
                inner = null;
        }

        public JObject ToJson()
        {
            string error = null;
            if (!string.IsNullOrEmpty(result.LastErrorMessage))
                error = result.LastErrorMessage;
            else if (!string.IsNullOrEmpty(result.InnerMessage))
                error = result.InnerMessage;
            JObject json = new JObject();
            if (this.ErrorCode != 200)
            {

                json.Add(new JProperty("exception", ExceptionType()));
                json.Add(new JProperty("errorCode", result.ErrorCode.ToString()));
                if (!string.IsNullOrEmpty(result.ResponseUri()))
                    json.Add(new JProperty("responseUri", result.ResponseUri()));
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                    json.Add(new JProperty("errorMessage", result.ErrorMessage));

                if (string.IsNullOrEmpty(error))
                {
                    error = result.ErrorMessage;
                }

                using (InnerExceptionBuilder inb = new InnerExceptionBuilder(result.inner, result.ErrorCode, error))
                {
                    json.Add(new JProperty("errorInnerText", inb.ToString()));
                    if (this.ErrorCode != 4041)
                    {
                        json.Add(new JProperty("originalErrors", inb.ToJson()));
                    }
                }
               
            }
            else { this.ErrorCode = 0; json.Add(new JProperty("item", JObject.Parse( WebResponseJson.ToString()))); }
            if (!string.IsNullOrEmpty(StackTrace) && result.ErrorCode >= 600 && result.ErrorCode < 1000)
                json.Add(new JProperty("trace", StackTrace));
            // one root, as the callers convert it (JsonToXml(json, "")) and as ExceptionWriter's XML is shaped
            return new JObject(new JProperty("result", json));
        }
        private dynamic WebResponseBody()
        {
            if (_webResponseBody != null)
                return _webResponseBody;
            else if (webException() != null)
            {
                if (webException().Response != null)
                {
                    try
                    {
                        dynamic body;
                        this.contentType = webException().Response.ContentType;
                        WebResponseText = new System.IO.StreamReader(webException().Response.GetResponseStream()).ReadToEnd();
                        if (string.IsNullOrEmpty(WebResponseText))
                        {
                            return null;
                        }
                        Logger.Info("ResponseBody", new LoggerParams("GetResponseStream", WebResponseText));
                        if ((WebResponseText.StartsWith("{") || WebResponseText.StartsWith("["))
                            && (WebResponseText.EndsWith("}") || WebResponseText.EndsWith("]")))
                        {
                            _webResponseBody = JsonConvert.DeserializeObject(WebResponseText);
                            body = _webResponseBody;
                        }
                        else
                        {
                            body = new JObject(
                                new JProperty("errorMessage", WebResponseText));
                            body.error = 4040;
                        }
                        this.result.LastErrorMessage = body.errorMessage ?? body.error ?? WebResponseText;
                        return body;
                    }
                    catch
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public void WriteHeaderToLog()
        {
            result.WriteHeaderToLog();
        }
        private string  ExceptionType()
        {
            using (ExceptionTypeConvert ect = new ExceptionTypeConvert(inner))
            {
                return ect.ExceptionType();
            }
        }
        private WebException webException()
        {
            if (inner is WebException) return ((WebException)inner);
            else return null;
        }

        public Xml ToXml()
        {
            try
            {
                return new Xml(JsonTool.JsonToXml(ToJson(), ""));
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, false);
                return ExceptionWriter.ToXml(exc);
            }
        }
    }
}
