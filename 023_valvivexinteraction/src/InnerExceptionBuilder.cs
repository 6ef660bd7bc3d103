/*
 * Turns an exception and an error code into a JSON error object. The constructor picks the message
 * to report: the supplied default, unless the exception's own message already contains it, in
 * which case the inner exception's message is used. ToJson may replace that message or the code
 * for certain error codes, then passes the message through ToJsonString. ToJsonString wraps it in
 * an errors object whose fieldName comes from the exception type. Both conversions read Inner, so
 * they belong before Dispose.
 */
using valvivex.interaction.logger;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using valvivex.Tools;

namespace valvivex.interaction
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    internal class InnerExceptionBuilder : IDisposable
    {
        private int ErrorCode { get;  set; }
        private Exception Inner { get; set; }
        
        public string DefaultMessage { get; }

        public InnerExceptionBuilder(Exception exception, int errorCode, string defaultMessage)
        {
            Logger.Method();
            ErrorCode = errorCode;

            // With a null exception the error is logged and the constructor returns early, leaving
            // Inner and DefaultMessage unset.
            if (exception == null) { Logger.Exception(new ArgumentNullException(Localization.GetResource("Exception.NullArgumeent", "exception")), true); return; }
            Inner = exception;

            if (!exception.Message.Contains(defaultMessage))
            {
                DefaultMessage = defaultMessage;
            } else
            {
                if (exception.InnerException!=null) DefaultMessage = exception.InnerException.Message;
            }

            Logger.Result();
        }

        /// <summary>
        /// Declared with new, so it hides rather than overrides Object.ToString; code holding the
        /// instance as object gets the default text instead of the JSON.
        /// </summary>
        public new string ToString()
        {
            return ToJsonString(DefaultMessage);
        }

        /// <summary>
        /// Text already starting with a brace is treated as JSON and returned as is. Otherwise the
        /// message is placed beside the exception type in an errors element and converted to JSON.
        /// If that conversion throws, an errors object with the same two properties is built
        /// directly.
        /// </summary>
        private string ToJsonString(string originalMessage)
        {
            if (originalMessage.IsNullOrEmpty()) return new JObject().ToString();
            if (originalMessage.StartsWith("{")) return originalMessage;

            JObject jsonError = null;
            try
            {
                using (valvivex.interaction.Tools.Xml xmlError = new valvivex.interaction.Tools.Xml("<errors />"))
                {
                    xmlError.InsertChild("fieldName", ExceptionType());
                    xmlError.InsertChild("message", originalMessage);
                    jsonError = JsonTool.XmlToJson(xmlError.ToString());
                }
            } catch
            {
                return new JObject(new JProperty("errors", new JObject(new JProperty("fieldName", ExceptionType()), new JProperty("message", originalMessage)))).ToString();
            }
            return jsonError.ToString();
        }

        public JObject ToJson()
        {
            JObject jsonError = null;

            try
            {
                if (!DefaultMessage.IsNullOrEmpty())
                {
                    string originalMessage = DefaultMessage;

                    // The 408 and 404 checks run before the 4040 remap, so 4040 becomes 404 but
                    // keeps DefaultMessage, while 4041 becomes 400 and clears the message so the
                    // method returns null.
                    if (ErrorCode == 408) originalMessage = "Server je aktuálně přetížený. Opakujte akci později.";
                    if (ErrorCode == 404) originalMessage = "Server je aktuálně nedostupný. Opakujte akci později.";
                    if (ErrorCode == 4040) ErrorCode = 404;
                    if (ErrorCode == 4041) {
                        ErrorCode = 400;
                        originalMessage = null;
                    }
                    
                    if (!originalMessage.IsNullOrEmpty())
                    {
                        originalMessage = ToJsonString(originalMessage);
                        // Only text starting with a brace is parsed; a parse failure is swallowed
                        // and leaves the result null.
                        if (originalMessage.StartsWith("{"))
                        {
                            try
                            {
                                jsonError = JObject.Parse(originalMessage);
                            }
                            catch { }
                        }
                    }
                }

            } catch (Exception ex)
            {
                Logger.Exception(ex, false);
            }

            return jsonError;
        }

        /// <summary>
        /// Reads Inner, which Dispose clears.
        /// </summary>
        private string ExceptionType()
        {
            using(ExceptionTypeConvert exType = new ExceptionTypeConvert(Inner))
            {
                return exType.ExceptionType();
            }
        }

        public void Dispose()
        {
            Inner = null;
        }


    }
}
