using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ETrzbyServer.Properties;

namespace ETrzbyServer.PortalEET
{
    /// <summary>
    /// A SOAP response read from raw bytes: an empty or HTML document, a soap:Fault, or a Body whose first
    /// element is the result.
    /// </summary>
    internal abstract class SoapIncomingMessage
    {
        protected SoapIncomingMessage()
        {
            State = SoapIncomingMessageState.NoDocument;
        }

        public SoapIncomingMessageState State { get; protected set; }

        public string ErrorMessage { get; protected set; }

        /// <summary>
        /// Reads the response; the outcome is in <see cref="State"/>, <see cref="ErrorMessage"/> and the result.
        /// </summary>
        internal void Load(byte[] rawData)
        {
            ErrorMessage = null;
            if (rawData == null || rawData.Length == 0)
            {
                State = SoapIncomingMessageState.DocumentIsEmpty;
                ErrorMessage = Resources.DOCUMENT_IS_EMPTY;
                return;
            }

            var document = new XmlDocument();
            try
            {
                using (var stream = new MemoryStream(rawData))
                    document.Load(stream);
            }
            catch (XmlException ex)
            {
                var text = Encoding.UTF8.GetString(rawData).TrimStart();
                if (text.StartsWith("<!DOCTYPE html", StringComparison.OrdinalIgnoreCase) || text.StartsWith("<html", StringComparison.OrdinalIgnoreCase))
                {
                    State = SoapIncomingMessageState.DocumentIsHtml;
                    ErrorMessage = Resources.DOCUMENT_IS_HTML;
                }
                else
                {
                    State = SoapIncomingMessageState.ExceptionParsingResponse;
                    ErrorMessage = string.Format(Resources.EXCEPTION_PARSING_RESPONSE_0, ex.Message);
                }
                return;
            }

            if (document.DocumentElement == null || string.Equals(document.DocumentElement.LocalName, "html", StringComparison.OrdinalIgnoreCase))
            {
                State = SoapIncomingMessageState.DocumentIsHtml;
                ErrorMessage = Resources.DOCUMENT_IS_HTML;
                return;
            }

            var nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("soap", SoapMessageConstants.SoapEnvelopeNamespace);
            var body = document.SelectSingleNode("soap:Envelope/soap:Body", nsmgr) as XmlElement;
            if (body == null)
            {
                State = SoapIncomingMessageState.ExceptionParsingResponse;
                ErrorMessage = Resources.EXCEPTION_PARSING_RESPONSE;
                return;
            }

            var fault = body.SelectSingleNode("soap:Fault", nsmgr) as XmlElement;
            if (fault != null)
            {
                State = SoapIncomingMessageState.DocumentIsSoapFaultResponse;
                var code = fault.SelectSingleNode("faultcode") ?? fault.SelectSingleNode("soap:faultcode", nsmgr);
                var text = fault.SelectSingleNode("faultstring") ?? fault.SelectSingleNode("soap:faultstring", nsmgr);
                ErrorMessage = ((code != null ? code.InnerText + ": " : "") + (text != null ? text.InnerText : fault.InnerText)).Trim();
                return;
            }

            XmlElement resultElement = null;
            foreach (XmlNode node in body.ChildNodes)
            {
                resultElement = node as XmlElement;
                if (resultElement != null) break;
            }
            if (resultElement == null)
            {
                State = SoapIncomingMessageState.DocumentIsEmpty;
                ErrorMessage = Resources.DOCUMENT_IS_EMPTY;
                return;
            }

            try
            {
                ReadResult(resultElement);
                State = SoapIncomingMessageState.DocumentIsValid;
            }
            catch (Exception ex)
            {
                State = SoapIncomingMessageState.ExceptionParsingResult;
                ErrorMessage = string.Format(Resources.EXCEPTION_PARSING_RESULT_0, (ex.InnerException ?? ex).Message);
            }
        }

        protected abstract void ReadResult(XmlElement resultElement);
    }

    /// <summary>
    /// A SOAP response whose Body holds a <typeparamref name="T"/> (read with <see cref="XmlSerializer"/>).
    /// </summary>
    internal class SoapIncomingMessage<T> : SoapIncomingMessage where T : class
    {
        public SoapIncomingMessage()
        {
        }

        public SoapIncomingMessage(byte[] rawData)
        {
            Load(rawData);
        }

        /// <summary>
        /// The result, or null when the response held none.
        /// </summary>
        public T Result { get; private set; }

        protected override void ReadResult(XmlElement resultElement)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new XmlNodeReader(resultElement))
                Result = (T)serializer.Deserialize(reader);
        }
    }
}
