namespace valvivex.eNeschopenka.xmlSender
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Výsledek odeslání, jehož odpověď se nepodařilo přečíst: k chybě přidává typ a surová data odpovědi.
    /// </summary>
    [ComVisible(false)]
    public class HttpFailureSender : GeneralFailureSender, IResult, IInterubleResult
    {
        protected string ContentType { get; set; }

        protected byte[] Data { get; set; }

        public HttpFailureSender(State state, Exception e, string contentType, byte[] data, SenderParams input)
            : base(state, input, e)
        {
            ContentType = contentType;
            Data = data ?? new byte[0];
        }

        public new void ToXml(string elementName, XmlWriter w)
        {
            ToXml(elementName, w, null);
        }

        public new void ToXml(string elementName, XmlWriter w, epnResult result)
        {
            w.WriteStartElement(elementName);
            if (result != null)
            {
                result.HttpStatusCssz = "Failure";
                result.HttpStatusCsszMessage = Exception?.Message;
                result.HttpStatusCsszException = Exception;
                result.HttpStatusCsszState = State.ToString();
                result.ToXml("VALVIVEX", w, null);
            }
            else
            {
                w.WriteStartElement("VALVIVEX");
                w.WriteStartElement("CSSZ");
                w.WriteElementString("HttpStatusCode", "Failure");
                w.WriteEndElement();
                w.WriteElementString("State", State.ToString());
                if (Exception != null)
                    w.WriteElementString("Message", Exception.Message);
                w.WriteEndElement();
            }
            input?.ToXml("Input", w);
            w.WriteStartElement("Output");
            w.WriteAttributeString("ContentType", ContentType ?? "");
            w.WriteStartElement("RawResponse");
            w.WriteCData(Encoding.UTF8.GetString(Data));
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndElement();
        }
    }
}
