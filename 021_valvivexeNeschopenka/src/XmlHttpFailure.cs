/*
 * Wraps an HttpFailureSender as a failed IResult. It keeps the state in which the send failed and
 * passes both ToXml calls straight to the sender.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using valvivex.eNeschopenka.UI.Tools.Helpers;
using valvivex.eNeschopenka.logger;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    [Guid("A333EC83-5098-4EF2-AFF4-F61282654870")]
    public class XmlHttpFailure : IResult , IInterubleResult
    {
        /// <summary>
        /// Readonly, so the sender chosen at construction writes every output of this object.
        /// </summary>
        protected readonly valvivex.eNeschopenka.xmlSender.HttpFailureSender Failure;

        /// <summary>Zápis XML v připadě chyby při proceděře odeslání datové zprávy.</summary>
        /// <param name="state">Na co je HttpStatusCode="Failure" State="State"</param>
        public XmlHttpFailure(State state, valvivex.eNeschopenka.xmlSender.HttpFailureSender failure) 
        {
            State = state;
            Failure = failure;
        }

        /// <summary>Na co je HttpStatusCode="Failure" State="State"</summary>
        public State State { get; protected set; }

        /// <summary>
        /// Fixed to false, because this object only represents a failed send; NeedFillFailMessage
        /// is likewise fixed, so no extra fail message is requested.
        /// </summary>
        public bool IsSuccessful => false;

        public bool NeedFillFailMessage => false;

        public void ToXml(string elementName, XmlWriter w, epnResult result)
        {
            Failure.ToXml(elementName, w, result);
        }

        public void ToXml(string elementName, XmlWriter w)
        {
            Failure.ToXml(elementName, w);
        }
       
    }
}
