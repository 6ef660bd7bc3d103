/*
 * Turns an Exception into a JSON object with its type name, error code, message, inner exception
 * text, stack trace and an originalErrors block. That JSON is then rendered as an XmlDocument
 * under a "result" root, as the Xml wrapper, as a string, or into a COM IStream. The type name and
 * code come from ExceptionTypeConvert once, in the constructor, and every later conversion reads
 * them together with the stored exception. Most conversions catch their own failure, log it and
 * describe that failure instead, so callers get an error document rather than a second exception.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using valvivex.interaction.logger;
using valvivex.interaction.Tools;
using valvivex.Tools;

namespace valvivex.interaction
{
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ExceptionWriter : IExceptionWriter, IDisposable
    {
        /// <summary>
        /// Set only by the constructor and cleared by Dispose; while it is null, ToJson yields an
        /// empty object.
        /// </summary>
        public Exception inner
        {
            get;
            private set;
        }
        public string ExceptionType
        {
            get;
        }
        public int ErrorCode
        {
            // Stays -1 when the constructor receives null, because the early return skips the
            // ExceptionTypeConvert lookup.
            get;
        } = -1;

        public ExceptionWriter(Exception e)
        {
            // A null argument is logged as an ArgumentException but not stored, which leaves inner
            // and ExceptionType null and ErrorCode at -1.
            if (e == null)
            {
                e = new ArgumentException(Localization.GetResource("Exception.NullArgumeent", "Exception"));
                logger.Logger.Exception(e, true);
                return;
            }
            inner = e;
            using (var exceptionTypeConvert = new ExceptionTypeConvert(inner))
            {
                ExceptionType = exceptionTypeConvert.ExceptionType();
                ErrorCode = exceptionTypeConvert.ErrorCode;
            }
        }

        /// <summary>
        /// These exceptions are built but never thrown, so their StackTrace is null and the "trace"
        /// property is written as null.
        /// </summary>
        public ExceptionWriter(string exception, string innerException) : this(new Exception(exception, new Exception(innerException)))
        {
        }

        public ExceptionWriter(string exception) : this(new Exception(exception))
        {
        }

        /// <summary>
        /// Only drops the exception; ExceptionType and ErrorCode keep their values, but ToJson then
        /// returns an empty object.
        /// </summary>
        public void Dispose()
        {
            inner = null;
        }

        /// <summary>
        /// If any step throws, the error is logged and the object is returned with whatever
        /// properties were added before the failure.
        /// </summary>
        public JObject ToJson()
        {
            JObject retval = new JObject();
            try
            {
                if (inner != null)
                {
                    retval = new JObject
                    (
                        new JProperty("exception", ExceptionType)
                    );
                    // Written as a string, so the default code appears as "-1".
                    retval.Add(new JProperty("errorCode", ErrorCode.ToString()));
                    retval.Add(new JProperty("errorMessage", inner?.Message)
                    );
                    if (inner?.InnerException != null)
                    {
                        // ToString puts the inner exception's type, message and its own stack
                        // trace into one text value.
                        retval.Add(new JProperty("errorInnerException", inner.InnerException.ToString()));
                    }
                    retval.Add(new JProperty("trace", inner?.StackTrace));

                    using (InnerExceptionBuilder inBu = new InnerExceptionBuilder(inner, ErrorCode, inner?.Message))
                    {
                        retval.Add(new JProperty("originalErrors", inBu.ToJson()));
                    }
                }
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
            }
            return retval;
        }

        public XmlDocument ToXmlDoc()
        {
            try
            {
                return JsonTool.JsonToXml(ToJson(), "result");
            }
            catch (Exception ex)
            {
                // The fallback document describes this conversion error, not the stored exception,
                // by way of the static ToString.
                logger.Logger.Exception(ex, false);
                XmlDocument retval = new XmlDocument();
                retval.LoadXml(ToString(ex));
                return retval;
            }
        }

        public valvivex.interaction.Tools.Xml ToXml()
        {
            try
            {
                return new valvivex.interaction.Tools.Xml(JsonTool.JsonToXml(ToJson(), "result"));
            }
            catch (Exception ex)
            {
                logger.Logger.Exception(ex, false);
                // Falls back to the static overload, which describes the conversion error itself.
                return ToXml(ex);
            }
        }

        public void ToIStream(IStream xmlOutput)
        {
            try
            {
                StreamConventor.xmlDocumentToIStream(ToXmlDoc(), xmlOutput);
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                // Writes the description of the write failure to the same output stream.
                ToIstream(e,xmlOutput);
            }
        }

        public string ToXmlAsString()
        {
            return ToXmlDoc().OuterXml;
        }

        public static string ToString(Exception e)
        {
            return ToXml(e).ToString();
        }

        public static valvivex.interaction.Tools.Xml ToXml(Exception e)
        {
            valvivex.interaction.Tools.Xml xml;
            try
            {
                using (ExceptionWriter writer = new ExceptionWriter(e))
                {
                    xml = new valvivex.interaction.Tools.Xml(JsonTool.JsonToXml(writer.ToJson(), "result"));
                }
            }
            catch (Exception ex)
            {
                // If building the description of ex fails as well, that exception is not caught
                // here and reaches the caller.
                logger.Logger.Exception(ex, true);
                using (ExceptionWriter writer = new ExceptionWriter(ex))
                {
                    xml = new valvivex.interaction.Tools.Xml(JsonTool.JsonToXml(writer.ToJson(), "result"));
                }
            }
            return xml;
        }
        /// <summary>
        /// Převede zprávu o chybě do IStremu
        /// </summary>
        public static void ToIstream(Exception e,IStream output)
        {
            // Same two-stage pattern as ToXml: describe e, and if that fails, describe the failure
            // instead.
            try
            {
                using (ExceptionWriter writer = new ExceptionWriter(e))
                {
                    StreamConventor.xmlDocumentToIStream(writer.ToXmlDoc(), output);
                }
            }
            catch (Exception ex)
            {
                logger.Logger.Exception(ex, true);
                using (ExceptionWriter writer = new ExceptionWriter(ex))
                {
                    StreamConventor.xmlDocumentToIStream(writer.ToXmlDoc(), output);
                }
            }
        }
    }
}
