/*
 * Turns an exception into a JSON object and, from that, into XML, an XmlDocument, a string or a
 * COM IStream. ExceptionWriter takes the exception's type text and numeric code from
 * ExceptionTypeConvert once, in its constructor. ToJson then builds the top-level fields and nests
 * the "originalErrors" object that InnerExceptionBuilder derives from the inner exception's
 * message. Each output method catches its own failure, logs it, and describes that new exception
 * with a fresh writer instead. WebExceptionInfo separately works out a numeric code, using the
 * HTTP status when there is a response and otherwise a three-digit number in the message.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ExceptionWriter : IExceptionWriter, IDisposable
    {
        public bool Disposing { get; private set; }

        /// <summary>
        /// Stays -1 when the constructor gets null, because only the non-null branch assigns it.
        /// </summary>
        public int ErrorCode { get; } = -1;

        public Exception inner { get; private set; }

        public string ExceptionType { get; }

        public ExceptionWriter(Exception e)
        {
            // A null argument is replaced only so it can be logged; inner and ExceptionType stay
            // null, so ToJson later returns an empty object.
            if (e == null)
            {
                e = new ArgumentException("Exception is null.");
                logger.Logger.Exception(e, true);
            }
            else
            {
                inner = e;
                using (ExceptionTypeConvert ex = new ExceptionTypeConvert(inner))
                {
                    ExceptionType = ex.ExceptionType();
                    ErrorCode = ex.ErrorCode;
                }
            }            
        }

        /// <summary>
        /// Wraps the second message as InnerExceptionBuilder's source: because the outer message
        /// contains itself, the builder picks the inner exception's message, so "originalErrors"
        /// describes innerException.
        /// </summary>
        public ExceptionWriter(string exception, string innerException) : this(new Exception(exception, new Exception(innerException)))
        {
            
        }

        /// <summary>
        /// With no inner exception, InnerExceptionBuilder gets no message and its ToJson returns
        /// null for "originalErrors".
        /// </summary>
        public ExceptionWriter(string exception) : this(new Exception(exception))
        {
            
        }

        public void Dispose()
        {
            // Repeated calls do nothing; once inner is cleared, ToJson yields an empty object.
            if (Disposing) { return; }
            Disposing = true;
            inner = null;
        }

        public JObject ToJson()
        {
            // Returned as is when inner is null. If a later step throws, the fields added before
            // the failure are kept.
            JObject err = new JObject();



            try
            {
                if (inner != null)
                {
                    err = new JObject(new JProperty("exception", ExceptionType));
                    err.Add(new JProperty("errorCode", ErrorCode.ToString()));
                    err.Add(new JProperty("errorMessage", inner?.Message));

                    if (inner?.InnerException != null)
                    {
                        // Uses the inner exception's full ToString (type, message and stack), not
                        // just its message.
                        err.Add(new JProperty("errorInnerException", inner.InnerException.ToString()));
                    }
                    err.Add(new JProperty("trace", inner?.StackTrace));
                    // The builder gets the already computed code so it can swap the message for
                    // fixed texts on 404 and 408.
                    using (InnerExceptionBuilder iEx = new InnerExceptionBuilder(inner, ErrorCode, inner?.Message))
                    {
                        err.Add(new JProperty("originalErrors", iEx.ToJson()));
                    }
                }
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
            }
            return err;
        }

        public XmlDocument ToXmlDoc()
        {
            try
            {
                // The JSON fields become children of a "Result" root element.
                return JsonTool.JsonToXml(ToJson(), "Result");
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                XmlDocument xd = new XmlDocument();
                // Describes the conversion failure itself by loading the text the static ToString
                // produces for it.
                xd.LoadXml(ToString(e));                
                return xd;
            }
        }

        public valvivex.eNeschopenka.Tools.Xml.Xml ToXml()
        {
            try
            {
                return new valvivex.eNeschopenka.Tools.Xml.Xml(JsonTool.JsonToXml(ToJson(), "Result"));
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                return ToXml(e);
            }            
        }

        public void ToIStream(System.Runtime.InteropServices.ComTypes.IStream xmlOutput)
        {
            try
            {
                // If writing fails, the second attempt writes an XML description of that failure
                // into the same stream. A failure there is only logged.
                StreamConventor.ToIStream(ToXmlDoc(), xmlOutput);
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                try
                {
                    using (ExceptionWriter exw = new ExceptionWriter(e))
                    {
                        StreamConventor.ToIStream(exw.ToXmlDoc(), xmlOutput);
                    }
                }
                catch (Exception ex)
                {
                    logger.Logger.Exception(ex, false);
                }
            }
        }

        public string ToXmlAsString()
        {
            return ToXmlDoc().OuterXml;
        }

        /// <summary>
        /// Hides nothing on Exception; it goes through the static ToXml, so conversion errors are
        /// caught and described rather than thrown.
        /// </summary>
        public static string ToString(Exception e)
        {
            return ToXml(e).ToString();
        }

        #region static

        /// <summary>
        /// If creating or using the writer throws, the thrown exception is described instead of the
        /// original one.
        /// </summary>
        public static valvivex.eNeschopenka.Tools.Xml.Xml ToXml(Exception e)
        {
            try
            {
                using (ExceptionWriter exw = new ExceptionWriter(e))
                {
                    return exw.ToXml();
                }
            }
            catch (Exception ex)
            {
                logger.Logger.Exception(ex, true);
                using (ExceptionWriter exw = new ExceptionWriter(ex))
                {
                    return exw.ToXml();
                }
            }
        }

        /// <summary>
        /// The outer catch covers failures outside the instance ToIStream, which already catches
        /// its own write errors.
        /// </summary>
        public static void ToIstream(Exception e, System.Runtime.InteropServices.ComTypes.IStream output)
        {
            try
            {
                using (ExceptionWriter exw = new ExceptionWriter(e))
                {
                    exw.ToIStream(output);
                }
            }
            catch (Exception ex)
            {
                logger.Logger.Exception(ex, true);
                using (ExceptionWriter exw = new ExceptionWriter(ex))
                {
                    exw.ToIStream(output);
                }
            }
        }

        #endregion

    }


    /// <summary>
    /// Builds the "originalErrors" object, shaped as errors/fieldName/message with fieldName set to
    /// the exception type text. A message that already starts with "{" is treated as JSON and
    /// passed through unchanged.
    /// </summary>
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    internal class InnerExceptionBuilder : IDisposable
    {
        private Exception Inner { get; set; }
        private int ErrorCode { get; set; }

        public string DefaultMessage { get; }
        /// <summary>
        /// If the given message is not part of the exception's message, that message is kept.
        /// Otherwise the inner exception's message is used, or none. ExceptionWriter passes the
        /// exception's own message, so there it is always the inner one or null. A null exception
        /// is only logged, so ToJson returns null.
        /// </summary>
        public InnerExceptionBuilder(Exception exception, int errorCode, string defaultMessage)
        {
            logger.Logger.Method();
            ErrorCode = errorCode;
            if (exception == null)
            {
                logger.Logger.Exception(new ArgumentNullException("Exception is null."), true);
                return;
            }
            else
            {
                Inner = exception;
                
                if (!exception.Message.Contains(defaultMessage))
                {
                    DefaultMessage = defaultMessage;
                }
                else
                {
                    if(exception.InnerException != null)
                    {
                        DefaultMessage = exception.InnerException.Message;
                    }

                }
            }
            logger.Logger.Result();
        }

        /// <summary>
        /// Declared with new, so a call through an object reference still reaches object.ToString.
        /// </summary>
        public new string ToString()
        {
            return ToJsonString(DefaultMessage);
        }

        private string ToJsonString(string originalMessage)
        {
            if (Tool.IsNullOrEmpty(originalMessage))
            {
                return new JObject().ToString();
            }

            // Lets a JSON error body, for example one taken from a server response, through
            // without wrapping it again.
            if (originalMessage.StartsWith("{"))
            {
                return originalMessage;
            }

            JObject js = null;
            try
            {
                // The XML route needs both fields under an "errors" root; if it throws, the catch
                // below builds the same-named structure directly as JSON.
                using (valvivex.eNeschopenka.Tools.XmlSimpleBuilder xmlb = new valvivex.eNeschopenka.Tools.XmlSimpleBuilder("errors", ""))
                {
                    xmlb.Add("fieldName", ExceptionType());
                    xmlb.Add("message", originalMessage);
                    js = JsonTool.XmlToJson(xmlb.ToXmlDoc(false));
                }
            }
            catch
            {
                return new JObject(new JProperty("errors", new JObject(new JProperty("fieldName", ExceptionType()), new JProperty("message", originalMessage)))).ToString();
            } 
            return js.ToString();
        }

        public JObject ToJson()
        {
            JObject o = null;

            try
            {
                if (!Tool.IsNullOrEmpty(DefaultMessage))
                {
                    string message = DefaultMessage;

                    #region konvertory
                    // Traces: code 408 and code 404 each replace the message with a fixed Czech
                    // text. 4040 becomes 404 but keeps its message, because the 404 check has
                    // already run. 4041 becomes 400 and clears the message, so o stays null. These
                    // code changes only alter this builder's private copy.
                    if (ErrorCode == (int)System.Net.HttpStatusCode.RequestTimeout)
                    {
                        message = "Server je aktuálně přetížený. Opakujte akci později.";
                    }
                    if (ErrorCode == (int)System.Net.HttpStatusCode.NotFound)
                    {
                        message = "Server je aktuálně nedostupný. Opakujte akci později.";
                    }
                    if(ErrorCode == 4040)
                    {
                        ErrorCode = 404;
                    }
                    if(ErrorCode == 4041)
                    {
                        ErrorCode = 400;
                        message = null;
                    }
                    #endregion

                    if (!Tool.IsNullOrEmpty(message))
                    {
                        message = ToJsonString(message);                        
                        // ToJsonString returns plain JSON text in every branch, but a parse
                        // failure is swallowed and leaves o null.
                        if (message.StartsWith("{"))
                        {
                            try
                            {
                                o = JObject.Parse(message);
                            }
                            catch { }
                        }
                    }     
                }
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
            }
            return o;
        }

        private string ExceptionType()
        {
            // Runs a new conversion on each call, so ToJsonString asks for it once per built
            // message.
            using (ExceptionTypeConvert exx = new ExceptionTypeConvert(Inner))
            {
                return exx.ExceptionType();
            }
        }

        public void Dispose()
        {
            Inner = null;
        }
    }

    /// <summary>
    /// Works out ErrorCode in the constructor. 600 means no code was found and 601 means the
    /// message scan itself failed. With a null exception the scan throws on inner.Message, so the
    /// code becomes 601.
    /// </summary>
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    internal class WebExceptionInfo : IDisposable
    {
        public Exception inner { get; private set; }

        public int ErrorCode { get; set; } = 600;

        public string ErrorMessage { get { return inner.Message; } }

        public string InnerMessage
        {
            get
            {
                if (inner.InnerException == null) { return null; }
                else { return inner.InnerException.ToString(); }
            }

        }
        public string LastErrorMessage { get; set; } = string.Empty;

        public WebExceptionInfo(Exception exc)
        {
            inner = exc;
            TryGetErrorCodeByHttp();
        }

        public void Dispose()
        {
            inner = null;
        }

        public void WriteHeaderToLog()
        {
            if (webException() != null)
            {
                logger.Logger.HttpResponse((System.Net.HttpWebResponse)webException().Response);
            }
        }

        public string ResponseUri()
        {
            string result = null;
            if (webException() != null)
            {
                if (webException().Response != null) { result = webException().Response?.ResponseUri.OriginalString; }                
                
                if (result != null)
                {
                    int idx = result.LastIndexOf("?");
                    // Requires idx > 0, so a '?' in the first position is not cut off.
                    if (idx > 0)
                    {
                        result = result.Substring(0, idx);
                    }
                }

                if (result == null)
                {
                    if (webException().InnerException != null)
                    {
                        result = webException().InnerException.Message.ToString().Replace("Nemohlo být vytvořeno žádné připojení, protože cílový počítač je aktivně odmítl", "");
                    }
                    else
                    {
                        result = webException().Message;
                    }
                }
            }
            return result?.Trim();
        }

        /// <summary>
        /// A WebException whose response is an HttpWebResponse with status 500 gives 500. A
        /// response of another type makes the cast throw, so the code falls back to the message
        /// scan. The constructor ignores the return value and relies on the property instead.
        /// </summary>
        private int TryGetErrorCodeByHttp()
        {

            if (webException() != null)
            {
                try
                {
                    System.Net.HttpWebResponse hww = (System.Net.HttpWebResponse)webException().Response;
                    if (hww != null)
                    {
                        ErrorCode = (int)hww.StatusCode;
                    }
                    else
                    {
                        ErrorCode = TryGetErrorCode();
                    }

                    hww = null;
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
                // Matches exactly three digits with no digit on either side, taking the
                // neighbouring character into the match. "error: (503) Server" matches "(503)",
                // which parses as 503 once the parentheses are removed. A letter next to the
                // digits makes TryParse fail, and the loop moves on to the next match.
                string pattern = @"([^\d]|^)\d{3}([^\d]|$)"; // find any 3 numbers                
                System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.Multiline;
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(inner.Message, pattern, options))
                {
                    if (int.TryParse(m.Value.Replace("(", "").Replace(")", ""), out int cod))
                    {
                        ErrorCode = cod;
                        break;
                    }
                }
                // Only applies when the scan left the default of 600; a fixed Czech message text
                // then maps to 408.
                if (ErrorCode == 600 && inner.Message.Contains("Platnost operace vypršela."))
                {
                    ErrorCode = 408;
                }
            }
            catch
            {
                ErrorCode = 601;
            }
            return ErrorCode;
        }

        /// <summary>
        /// Returns null for any non-WebException, including null, so every caller above checks it
        /// before using Response.
        /// </summary>
        private System.Net.WebException webException()
        {
            if (inner is System.Net.WebException web_ex) { return web_ex; }
            else { return null; }
        }
    }
}
