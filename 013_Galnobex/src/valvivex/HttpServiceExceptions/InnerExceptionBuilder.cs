/*
 * Builds a JSON error body from an exception, a numeric code and a fallback message. The
 * constructor picks the message to report. ToJson maps some codes to fixed user texts and wraps
 * the message as {"errors": {"fieldName": type, "message": text}} unless the message already looks
 * like JSON. ExceptionTypeConvert supplies the type name used as fieldName.
 */
using System;
using Newtonsoft.Json.Linq;
using Galnobex.Tools;
using Galnobex.Tools.logger;
using valvivex.HttpServiceHelpers;
using valvivex.HttpServiceException;
using System.Runtime.InteropServices;


namespace valvivex.HttpServiceExceptions
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    internal class InnerExceptionBuilder : IDisposable
    {

        private int ErrorCode { get; set; }

        private Exception Inner { get; set; }

        public string DefaultMessage { get; }

        /// <summary>
        /// defaultMessage must not be null, since string.Contains throws on a null argument.
        /// </summary>
        public InnerExceptionBuilder(Exception exception, int errorCode, string defaultMessage)
        {
            Logger.Method();
            this.ErrorCode = errorCode;
            
            // A null exception leaves Inner and DefaultMessage null, so ToJson returns null and
            // ToString returns "{}".
            if (exception == null)
            {
                Logger.Exception(new ArgumentNullException("Exception is null."), true);
                return;
            }

            this.Inner = exception;
            // When the exception's own message already contains the default text, the inner
            // exception's message is reported instead; with no inner exception, DefaultMessage
            // stays null.
            if (!exception.Message.Contains(defaultMessage))
            {
                DefaultMessage = defaultMessage;
            }
            else if (exception.InnerException != null)
            {
                DefaultMessage = exception.InnerException.Message;
            }
            Logger.Result();
        }
        
        /// <summary>
        /// Hides object.ToString rather than overriding it, so a call through an object reference
        /// does not reach this method.
        /// </summary>
        public string ToString()
        {
            return ToJsonString(this.DefaultMessage);
        }

        private string ToJsonString(string originalMessage)
        {
            if (string.IsNullOrEmpty(originalMessage))
            {
                return new JObject().ToString();
            }

            // Text that begins with "{" is taken as already formatted JSON and is passed through
            // unchecked.
            if (originalMessage.StartsWith("{"))
            {
                return originalMessage;
            }

            JObject result = null;
            try
            {
                using (Xml xml = new Xml("<errors />"))
                {
                    xml.InsertChild("fieldName", this.ExceptionType());
                    xml.InsertChild("message", originalMessage);
                    result = JsonTool.XmlToJson(xml.ToString());
                }
            }
            catch
            {
                // Fallback when the Xml conversion throws; it builds the errors object directly
                // as a JObject.
                return new JObject(new JProperty("errors", new JObject(new JProperty("fieldName", ExceptionType()), new JProperty("message", originalMessage)))).ToString();
            }

            return result.ToString();
        }

        public JObject ToJson()
        {
            JObject result = null;
            try
            {
                // With no message the result is null; a code alone produces nothing.
                if (!this.DefaultMessage.IsNullOrEmpty())
                {
                    string defaultMessage = DefaultMessage;
                    if (ErrorCode == 408)
                    {
                        defaultMessage = "Server je aktuálně přetížený. Opakujte akci později.";
                    }
                    
                    if (ErrorCode == 404)
                    {
                        defaultMessage = "Server je aktuálně nedostupný. Opakujte akci později.";
                    }

                    // Checked after the 404 branch, so 4040 is reported as 404 but keeps its own
                    // message; ErrorCode is changed on the instance, so a later ToJson call sees
                    // 404 and gets the 404 text.
                    if (ErrorCode == 4040)
                    {
                        ErrorCode = 404;
                    }

                    // Code 4041 becomes 400 and its message is dropped, so the result is null.
                    if (ErrorCode == 4041)
                    {
                        ErrorCode = 400;
                        defaultMessage = null;
                    }

                    if (!defaultMessage.IsNullOrEmpty())
                    {
                        defaultMessage = ToJsonString(defaultMessage);

                        if (defaultMessage.StartsWith("{"))
                        {
                            try
                            {
                                // Parse failures are swallowed and leave the result null.
                                result = JObject.Parse(defaultMessage);
                            }
                            catch
                            {
                            
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
            }
            
            return result;
        }

        private string ExceptionType()
        {
            using (ExceptionTypeConvert etc = new ExceptionTypeConvert(this.Inner))
            {
                return etc.ExceptionType();
            }
        }

        /// <summary>
        /// After Dispose, ExceptionType reports the generic "Exception".
        /// </summary>
        public void Dispose()
        {
            this.Inner = null;
        }
        

    }

}
