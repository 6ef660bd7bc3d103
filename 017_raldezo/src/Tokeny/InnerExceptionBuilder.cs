/*
 * Wraps an exception and a message into JSON or XML error payloads. A message that already looks
 * like JSON is passed through. Otherwise it is placed into an "errors" object together with the
 * exception's type name, which is looked up through ExceptionTypeConvert. ErrorCode is only stored
 * here and plays no part in the output.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace raldezo.Tokeny
{
    [ComVisible(false)]
    [Guid("6F0988A3-ADC4-4AE8-813F-FF7F63F6617A")]
    internal class InnerExceptionBuilder : IDisposable
    {
        #region Vlastnosti
        public int ErrorCode { get; set; }
        private Exception Inner { get; set; }
        public string DefaultMessage { get; }
        #endregion

        public InnerExceptionBuilder(Exception exception, int errorCode, string defaultMessage)
        {
            ErrorCode = errorCode;
            Inner = exception;
            DefaultMessage = defaultMessage;
        }

        public void Dispose()
        {
            Inner = null;
        }

        /// <summary>
        /// Text beginning with "{" is treated as finished JSON. Otherwise, for a FormatException,
        /// the result has the shape
        /// {"errors":{"fieldName":"System.FormatException","message":"..."}}, built in the catch
        /// branch if the first construction throws. A null message throws at StartsWith, and a null
        /// Inner throws when the type name is looked up.
        /// </summary>
        private string ToJsonString(string originalMessage)
        {
            if (originalMessage.StartsWith("{"))
            {
                return originalMessage;
            }

            JObject jsomDError = null;
            try
            {
                jsomDError = new JObject(
                    new JProperty("errors",
                        new JProperty("fieldName", ExceptionType()),
                        new JObject(
                            new JProperty("message", originalMessage))));
            }
            catch
            {
                return new JObject(new JProperty("errors", new JObject(new JProperty("fieldName", ExceptionType()), new JProperty("message", originalMessage)))).ToString();
            }
            
            return jsomDError.ToString();
        }

        private String ExceptionType()
        {
            // Only the returned type name is used; the numeric code the converter computes is not
            // read.
            using (ExceptionTypeConvert convertException = new ExceptionTypeConvert(Inner))
            {
                return convertException.ExceptionType();
            }
        }

        public override String ToString()
        {
            return ToJsonString(DefaultMessage);
        }

        /// <summary>
        /// Returns null unless DefaultMessage looks like a JSON object or array, so plain text is
        /// not wrapped. JSON is converted to an element named elementName, and conversion errors
        /// also give null.
        /// </summary>
        public XElement toXElement(string elementName)
        {
            string message = DefaultMessage;
            XElement retveal = null;
            // pokud je to vlastni msg, resp. json
            if (message.StartsWith("{") && message.EndsWith("}") || //For object
                message.StartsWith("[") && message.EndsWith("]"))
            {

                try
                {
                    retveal = new XElement(XElement.Parse(JsonConvert.DeserializeXNode(message, elementName).ToString()));
                }
                catch
                {
                    retveal = null;
                }
            }
            else
            {
                return null;
            }

            return retveal;
        }

        /// <summary>
        /// The result comes from DefaultMessage. Plain text, and text starting with "[", is first
        /// wrapped by ToJsonString so it parses as an object. Text starting with "{" is parsed as
        /// is and yields null if it is invalid. An empty or null DefaultMessage returns null.
        /// </summary>
        public JObject toJson(string originalMessage)
        {
            JObject jsomDError = null;
            if (!string.IsNullOrEmpty(DefaultMessage))
            {
                string message = DefaultMessage;
                if (!string.IsNullOrEmpty(message))
                {
                    message = ToJsonString(message);
                    // pokud je to json, tak ho napasuj jako JobjCet
                    if (message.StartsWith("{") && message.EndsWith("}") || //For object
                        message.StartsWith("[") && message.EndsWith("]"))
                    {

                        try
                        {
                            jsomDError = JObject.Parse(message);
                        }
                        catch
                        {

                        }
                    }
                }
            }
            return jsomDError;
        }
    }
}
