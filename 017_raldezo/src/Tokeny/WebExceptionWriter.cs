/*
 * Turns a caught exception, usually a WebException from an HTTP call, into a numeric error code
 * and a readable message, then renders them as a JSON object or an XML document. The constructor
 * sets the code first, from the HTTP status of the attached response or else from the first
 * three-digit number in the exception message. It then picks a message by code, reading the
 * response body where needed. The body is read once and cached, which also records its content
 * type, raw text, an optional JObject and a message taken from its fields. toJson and toXml reuse
 * this state and pass the chosen message, code and inner exception to InnerExceptionBuilder for
 * the nested details.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace raldezo.Tokeny
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8FDDB88F-2784-4D63-86FE-98D91D5258B3")]
    [ComVisible(false)]
    public class WebExceptionWriter : Exception, IDisposable
    {
        #region private

        /// <summary>
        /// Cache of the dynamically deserialized response body. It is filled only by
        /// WebResponseBody and stays null when the body is empty or cannot be read or parsed.
        /// </summary>
        private dynamic _webResponseBody;
        private Exception inner { get; set; }
        private string uri { get; set; } = "";
        private string contentType { get; set; }

        private string _webResponseText { get; set; }

        /// <summary>
        /// The setter also fills WebResponseJson, so contentType must already be set before this is
        /// assigned; WebResponseBody keeps that order.
        /// </summary>
        private string WebResponseText
        {
            get
            {
                return _webResponseText;
            }
            set
            {
                _webResponseText = value;

                // The JObject view is built only for content types beginning with
                // application/json. Otherwise WebResponseJson keeps its previous value, which is
                // null here.
                if (!contentType.StartsWith("application/json"))
                    return;
                
                try
                {
                    WebResponseJson = JObject.Parse(value);
                }
                catch
                {
                    // A JSON array or malformed text fails JObject.Parse, so the constructor's 404
                    // branch then sees no JSON and falls back to the exception message.
                    WebResponseJson = null;
                }
            }
        }

        public string serviceUri
        {
            get
            {
                string serviceUri = null;
                if (webException() != null)
                {
                    if (webException().Response != null)
                    {
                        serviceUri = webException().Response.ResponseUri.OriginalString;
                        if (serviceUri.LastIndexOf('/') > -1)
                            serviceUri = serviceUri.Substring(0, serviceUri.LastIndexOf('/'));
                    }
                    else
                    {
                        serviceUri = String.Format(this.uri, "");
                    }
                }

                return serviceUri;
            }
        }
        private JObject WebResponseJson { get; set; }
        /// <summary>
        /// 600 is the starting value meaning no status code has been found yet. TryGetErrorCode
        /// relies on it still being 600 to apply the timeout rule.
        /// </summary>
        private int errorCode { get; set; } = 600;

        #endregion private

        #region public
        public WebExceptionWriter(Exception exc, string uri)
        {
            this.inner = exc;
            this.uri = uri;
            // The code must be known before the branches below, because they choose the message by
            // ErrorCode.
            TryGetErrorCodeByHttp();

            // A match on the Czech text about being unable to connect to the remote server forces
            // 404 and a message naming the server from ResponseUri.
            if (exc.Message.Contains("Ke vzdálenému serveru se nelze připojit."))
            {
                this.ErrorCode = 404;
                this.LastErrorMessage = String.Format("Server '{0}' není dostupný.", this.ResponseUri());
            }
            else if (this.ErrorCode == 404)
            {
                // WebResponseBody may already have set LastErrorMessage from the body; both
                // outcomes of this branch overwrite it.
                if (WebResponseBody() != null)
                {
                    if (WebResponseJson != null)
                        this.LastErrorMessage = "Požadovaný záznam nebyl nalezen.";
                    else
                        this.LastErrorMessage = inner.Message;
                }
                else
                {
                    this.ErrorCode = 404;
                    this.LastErrorMessage = String.Format("{0}\n Služba '{1}' neodpovídá.", inner.Message, this.ResponseUri());
                }
            }
            else if (this.ErrorCode == 304 && WebResponseBody() == null)
            {
                this.LastErrorMessage = "NOT MODIFIED";
            }
            else if (this.ErrorCode == 400 && WebResponseBody() == null)
            {
                this.LastErrorMessage = "BAD REQUEST";
            }
            else if (this.ErrorCode == 401 && WebResponseBody() == null)
            {
                this.LastErrorMessage = "UNAUTHORIZED";
            }
        }
        /// <summary>
        /// Only drops the reference to the wrapped exception. After this, ErrorCode reports 600
        /// regardless of the stored code.
        /// </summary>
        public void Dispose()
        {
            if (inner != null)
                inner = null;
        }
        public JObject toJson(string responseBody)
        {
            // The message priority is LastErrorMessage, then the full text of
            // inner.InnerException, then inner.Message further below.
            string errorMessage = null;

            if (!string.IsNullOrEmpty(LastErrorMessage))
                errorMessage = LastErrorMessage;
            else
            {
                if (!string.IsNullOrEmpty(InnerMessage))
                    errorMessage = InnerMessage;
            }

            JObject err = new JObject();

            // A 200 code produces an empty JSON object.
            if (ErrorCode != 200)
            {
                err.Add(new JProperty("exception", ExceptionType()));
                err.Add(new JProperty("errorCode", ErrorCode.ToString()));

                if (!string.IsNullOrEmpty(ResponseUri()))
                    err.Add(new JProperty("responseUri", ResponseUri()));

                if (!string.IsNullOrEmpty(ErrorMessage))
                    err.Add(new JProperty("errorMessage", ErrorMessage));

                if (string.IsNullOrEmpty(errorMessage))
                    errorMessage = ErrorMessage;

                using (InnerExceptionBuilder inBuild = new InnerExceptionBuilder(inner, ErrorCode, errorMessage))
                {
                    err.Add(new JProperty("errorInnerText", inBuild.ToString()));

                    // For 404 the nested originalErrors block is left out and only the flattened
                    // text is written.
                    if (ErrorCode != 404)
                        err.Add(new JProperty("originalErrors", inBuild.toJson("")));
                }
            }

            return err;
        }
        public XmlDocument toXml(string responseBody)
        {
            // This uses the same priority as toJson, with two overrides: inner.Message wins once a
            // response body exists, and a non-empty responseBody argument wins over everything.
            string errorMessage = null;

            if (!string.IsNullOrEmpty(LastErrorMessage))
                errorMessage = LastErrorMessage;
            else
            {
                if (!string.IsNullOrEmpty(InnerMessage))
                    errorMessage = InnerMessage;
            }

            // The first call here may read and cache the response body as a side effect.
            if (WebResponseBody() != null)
                errorMessage = inner.Message;

            if (!string.IsNullOrEmpty(responseBody))
                errorMessage = responseBody;

            // The root element is always result; for a 200 code it stays empty.
            XDocument err = new XDocument(new XElement("result"));

            if (ErrorCode != 200)
            {
                err.Root.Add(new XElement("exception", ExceptionType()));
                err.Root.Add(new XElement("errorCode", ErrorCode.ToString()));

                if (!string.IsNullOrEmpty(ResponseUri()))
                    err.Root.Add(new XElement("responseUri", ResponseUri()));

                if (!string.IsNullOrEmpty(ErrorMessage))
                    err.Root.Add(new XElement("errorMessage", ErrorMessage));

                if (string.IsNullOrEmpty(errorMessage))
                    errorMessage = ErrorMessage;

                using (InnerExceptionBuilder inBuild = new InnerExceptionBuilder(inner, ErrorCode, errorMessage))
                {
                    err.Root.Add(new XElement("errorInnerText", inBuild.ToString()));

                    XElement errin = inBuild.toXElement("originalErrors");
                    if (errin != null)
                        err.Root.Add(new XElement(errin));
                }
            }

            return ToXmlDocument(err);
        }

        #region private methods
        private XmlDocument ToXmlDocument(XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            // A null resolver stops the load from fetching any external DTDs or entities.
            xmlDocument.XmlResolver = null;
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
                XmlElement xe = xmlDocument.DocumentElement;
                xmlDocument.AppendChild(xe);
            }
            return xmlDocument;
        }
        private int TryGetErrorCodeByHttp()
        {
            if (webException() != null)
            {
                try
                {
                    // The cast throws when Response is a WebResponse that is not an
                    // HttpWebResponse. The catch below then falls back to parsing the message.
                    var httpResponse = (HttpWebResponse)webException().Response;
                    if (httpResponse != null)
                        ErrorCode = (int)httpResponse.StatusCode;
                    else
                        ErrorCode = TryGetErrorCode();

                    httpResponse = null;
                }
                catch
                {
                    ErrorCode = TryGetErrorCode();
                }
            }
            else
            {
                try
                {
                    ErrorCode = TryGetErrorCode();
                }
                catch
                {
                    ErrorCode = 600;
                }
            }
            return ErrorCode;
        }
        private int TryGetErrorCode()
        {
            try
            {
                // This matches exactly three digits that are not part of a longer number. The
                // match includes the neighbouring character, so "error: (404) Not Found" yields
                // "(404)". Once the parentheses are stripped, that parses to 404.
                var matchExp = @"([^\d]|^)\d{3}([^\d]|$)";
                var options = RegexOptions.Multiline;
                var matches = Regex.Matches(inner.Message, matchExp, options);

                foreach (var m1 in matches)
                {
                    int mId = 200;
                    // A match such as " 500." keeps the trailing dot and fails to parse, so the
                    // loop moves on. The first match that parses wins.
                    if (Int32.TryParse(((Match)m1).Value.Replace("(", "").Replace(")", ""), out mId))
                    {
                        ErrorCode = mId;
                        break;
                    }
                }

                // The Czech timeout text maps to 408 only when no number was found in the message.
                if (ErrorCode == 600 && inner.Message.Contains("Platnost operace vypršela."))
                    ErrorCode = 408;
            }
            catch
            {
                // Any failure here, for example a null inner, gives 601, which is distinct from
                // the 600 for no code found.
                ErrorCode = 601;
            }

            return ErrorCode;
        }
        /// <summary>
        /// Empty by default; it is set by the constructor's branches or by the message extracted
        /// from the response body.
        /// </summary>
        private string LastErrorMessage { get; set; } = string.Empty;
        private string InnerMessage
        {
            get
            {
                return inner.InnerException != null ? inner.InnerException.ToString() : null;
            }
        }
        private string ErrorMessage
        {
            get
            {
                return inner.Message;
            }
        }
        public int ErrorCode
        {
            get
            {
                // With inner cleared by Dispose, the stored code is ignored and 600 is reported.
                return inner == null ? 600 : this.errorCode;
            }

            set
            {
                this.errorCode = value;
            }
        }
        private dynamic WebResponseBody()
        {
            return  (_webResponseBody != null ? _webResponseBody : // pokud browser vrací vlastní response body v JSON formátu
                   (webException() != null ? (webException().Response != null ? ((Func<object>)(() => {
                        try
                        {
                            contentType = webException().Response.ContentType;
                            // contentType is assigned before WebResponseText because the
                            // WebResponseText setter reads it.
                            using (var reader = new StreamReader(webException().Response.GetResponseStream()))
                                WebResponseText = reader.ReadToEnd();
                            if (!string.IsNullOrEmpty(WebResponseText))
                            {
                                _webResponseBody = JsonConvert.DeserializeObject(WebResponseText);
                                // The message is taken from the first non-null field of
                                // errorMessage, error or message. If none is present, the whole
                                // raw body text is used.
                                this.LastErrorMessage = _webResponseBody.errorMessage ??
                                                       (_webResponseBody.error ??
                                                        (_webResponseBody.message ?? WebResponseText));
                                return _webResponseBody;
                            }
                            else
                                return null;
                        }
                        catch
                        {
                            return null; // pokud není response body v JSON ale selhal parser JSONu, neřeší to
                        }
                   }))() : null) : null));
        }
        private string ExceptionType()
        {
            using (ExceptionTypeConvert exType = new ExceptionTypeConvert(this.inner))
            {
                return exType.ExceptionType();
            }
        }
        private WebException webException()
        {
            return this.inner is WebException ? (WebException)this.inner : null;
        }

        #endregion private methods

        public string ResponseToString()
        {
            string ret = null;

            // This reads the response stream again as UTF-8, independently of the cached body. It
            // returns null when there is no WebException or no response.
            WebResponse response = (HttpWebResponse)webException()?.Response;
            if (response != null)
                using (var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    ret = reader.ReadToEnd();
                }

            return ret;
        }
        public string ResponseUri()
        {
            string uri = null;
            if (webException() != null && webException().Response != null)
            {
                string ruri = webException().Response?.ResponseUri.OriginalString;
                int idx = ruri.LastIndexOf("/");

                uri = ruri.Substring(0, idx);
            }

            if (uri == null)
            {
                // Without a response, the text of the inner exception is used, with the Czech
                // connection-refused phrase removed. When there is no inner exception, the outer
                // message is used, and the result is trimmed.
                uri = inner.InnerException != null ?
                      inner.InnerException.Message.ToString().Replace("Nemohlo být vytvořeno žádné připojení, protože cílový počítač je aktivně odmítl", "") :
                      inner.Message;
            }
            return uri.Trim();
        }
        #endregion public
    }
}
