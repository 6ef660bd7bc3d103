namespace valvivex.eNeschopenka.xmlSender
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// Výsledek odeslání, které skončilo výjimkou (stav odesílání, výjimka a vstup).
    /// </summary>
    [ComVisible(false)]
    public class GeneralFailureSender : IResult, IInterubleResult
    {
        /// <summary>Fáze odesílání, ve které chyba nastala</summary>
        public State State { get; protected set; }

        /// <summary>Výjimka, která odeslání ukončila</summary>
        public Exception Exception { get; protected set; }

        protected SenderParams input;

        public bool IsSuccessful => false;

        public bool NeedFillFailMessage => false;

        public GeneralFailureSender(State state, SenderParams input, Exception e)
        {
            State = state;
            this.input = input;
            Exception = e;
        }

        public void ToXml(string elementName, XmlWriter w)
        {
            ToXml(elementName, w, null);
        }

        public void ToXml(string elementName, XmlWriter w, epnResult result)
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
            w.WriteEndElement();
        }
    }
}
