/*
 * Turns an exception into a structured error result and serializes it as a JSON object, an
 * XmlDocument, an Xml wrapper, a string or a COM IStream. The constructor classifies the exception
 * once through ExceptionTypeConvert and stores its type name and error code. ToJson is the base of
 * every output form: the XML forms convert that JSON under a root element named result, and the
 * stream forms write that XmlDocument. Each conversion catches its own failure, logs it and then
 * describes the failure exception instead of the original one.
 */
using valvivex.HttpServiceInterface;
using valvivex.HttpServiceExceptions;
using Galnobex.Tools;
using Galnobex.Tools.logger;
using Newtonsoft.Json.Linq;
using System;
using System.Xml;

namespace valvivex.HttpServiceException
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ExceptionWriter : IExceptionWriter, IDisposable
    {
        /// <summary>
        /// Held until Dispose; it stays null when the constructor received null, and then ToJson
        /// returns an empty object.
        /// </summary>
        public Exception inner { get; private set; }

        /// <summary>
        /// Stays -1 when the constructor received null, because classification is skipped in that
        /// case.
        /// </summary>
        public int ErrorCode { get; } = -1;

        public string ExceptionType { get; }

        public ExceptionWriter(Exception e)
        {
            // A null input is logged as an ArgumentException and the writer is left empty, with
            // inner and ExceptionType unset.
            if (e == null)
            {
                e = new ArgumentException("Exception is null");
                Logger.Exception(e, true);
                return;
            }
            else
                inner = e;
            // The type name and code are read while the converter is alive, before the using block
            // disposes it.
            using ( var types = new ExceptionTypeConvert(inner))
            {
                ExceptionType = types.ExceptionType();
                ErrorCode = types.ErrorCode;
            }
        }

        // Constructors overload
        public ExceptionWriter(string exception, string innerException) : this(new Exception(exception, new Exception(innerException))){}
        public ExceptionWriter(string exception) : this(new Exception(exception)) { }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Only drops the exception reference, so after this call ToJson yields an empty
            // object.
            inner = null;
        }

        /// <summary>
        /// Json result; support NULL exception
        /// </summary>
        /// <returns></returns>
        public JObject ToJson()
        {
            // Starts empty so that a null inner yields {} rather than null.
            JObject json = new JObject();
            try
            {
                if (inner != null)
                {
                    // mandatory values
                    json = new JObject(
                            new JProperty("exception", ExceptionType),
                            new JProperty("errorCode", ErrorCode.ToString()),
                            new JProperty("errorMessage", inner?.Message)
                        );
                    // optional values; include inner exception details
                    if (inner?.InnerException != null)
                    {
                        // Stores the whole ToString text of the inner exception, not just its
                        // message.
                        json.Add(new JProperty("errorInnerException", inner.InnerException.ToString()));
                    }
                    json.Add(new JProperty("trace", inner?.StackTrace));
                    // original errors if exists
                    using (InnerExceptionBuilder innerExc = new InnerExceptionBuilder(inner, ErrorCode, inner?.Message))
                    {
                        // originalErrors is built by InnerExceptionBuilder from the same
                        // exception, error code and message as the mandatory values.
                        json.Add(new JProperty("originalErrors", innerExc.ToJson()));
                    }
                }
            }
            catch(Exception e)
            {
                // Whatever was already added is still returned; for example, if originalErrors
                // fails, exception, errorCode, errorMessage and trace remain.
                Logger.Exception(e, false);
            }
            return json;
        }

        /// <summary>
        /// Native - XmlDocument - Parse Json result
        /// </summary>
        /// <returns></returns>
        public XmlDocument ToXmlDoc()
        {
            try
            {
                // The JSON is converted to XML under a root element named result.
                return JsonTool.JsonToXml(ToJson(), "result");
            }
            catch(Exception e)
            {
                Logger.Exception(e, false);
                var xml = new XmlDocument();
                // The conversion error e, not inner, is rendered through the static ToXml path,
                // and its string form is loaded as the document.
                xml.LoadXml(ToString(e));
                return xml;
            }
        }

        /// <summary>
        /// Xml - Parse Json result
        /// </summary>
        /// <returns></returns>
        public Xml ToXml()
        {
            try
            {
                return new Xml(JsonTool.JsonToXml(ToJson(), "result"));
            }
            catch (Exception e)
            {
                Logger.Exception(e, false);
                // Falls back to the static path, which describes the conversion error e instead of
                // inner.
                return ToXml(e);
            }
        }

        /// <summary>
        /// Parse to IStream
        /// </summary>
        /// <param name="xmlOutput"></param>
        public void ToIStream(System.Runtime.InteropServices.ComTypes.IStream xmlOutput)
        {
            try
            {
                StreamConventor.xmlDocumentToIStream(ToXmlDoc(), xmlOutput);
            }
            catch(Exception e)
            {
                Logger.Exception(e, false);
                // Writes a description of the stream failure e to the same output instead.
                ToIstream(e, xmlOutput);
            }
        }

        /// <summary>
        /// Parse XML as string
        /// </summary>
        /// <returns></returns>
        public String ToXmlAsString()
        {
            // Has no try block of its own; ToXmlDoc already handles its failures internally.
            return ToXmlDoc().OuterXml;
        }

        /// <summary>
        /// Static parse to XML string for exception
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        static public string ToString(Exception e)
        {
            // Builds a short-lived writer through the static ToXml and returns that result as a
            // string.
            return ExceptionWriter.ToXml(e).ToString();
        }

        /// <summary>
        /// Static parse exception to xml
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        static public Xml ToXml(Exception e)
        {
            try
            {
                // The writer is disposed only after its JSON has been converted.
                using (var writer = new ExceptionWriter(e))
                {
                    return new Xml(JsonTool.JsonToXml(writer.ToJson(), "result"));
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex,true);
                // The second attempt describes the failure ex and has no guard, so an error raised
                // here propagates to the caller.
                using (var writer = new ExceptionWriter(ex))
                {
                    return new Xml(JsonTool.JsonToXml(writer.ToJson(), "result"));
                }
            }            
        }

        /// <summary>
        /// Writes an XML description of e to output; if that fails, it writes a description of the
        /// failure itself to the same output.
        /// </summary>
        static public void ToIstream(Exception e, System.Runtime.InteropServices.ComTypes.IStream output)
        {
            try
            {
                using ( var writer = new ExceptionWriter(e))
                {
                    StreamConventor.xmlDocumentToIStream(writer.ToXmlDoc(), output);
                }
            } 
            catch (Exception ex)
            {
                Logger.Exception(ex, true);
                // else retry on plain output
                using (var writer = new ExceptionWriter(ex))
                {
                    StreamConventor.xmlDocumentToIStream(writer.ToXmlDoc(), output);
                }
            }
        }
    }
}
