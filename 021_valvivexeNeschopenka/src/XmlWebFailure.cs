/*
 * Wraps a WebFailureSender as a failed IResult, keeping the state and passing both ToXml calls to
 * the sender.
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
    [Guid("8E133A7C-2CF5-4FD2-BCF0-1D80C4BD30EF")]
    public class XmlWebFailure : IResult, IInterubleResult
    {
        /// <summary>
        /// Not readonly, so a derived class may replace the sender after construction.
        /// </summary>
        protected valvivex.eNeschopenka.xmlSender.WebFailureSender Failure;

        /// <summary>Zápis XML v připadě chyby při proceděře odeslání datové zprávy.</summary>
        /// <param name="state">Na co je HttpStatusCode="Failure" State="State"</param>
        public XmlWebFailure(State state, valvivex.eNeschopenka.xmlSender.WebFailureSender failure) 
        {
            State = state;
            Failure = failure;
        }

        /// <summary>Na co je HttpStatusCode="Failure" State="State"</summary>
        public State State { get; protected set; }

        public bool IsSuccessful => false;

        /// <summary>
        /// Unlike the HTTP and general failure wrappers, this one lets the sender decide whether a
        /// fail message must be filled instead of fixing the value to false.
        /// </summary>
        public bool NeedFillFailMessage => Failure.NeedFillFailMessage;

        public void ToXml(string elementName, XmlWriter w)
        {
            Failure.ToXml(elementName, w);
        }

        public void ToXml(string elementName, XmlWriter w, epnResult result)
        {
            Failure.ToXml(elementName, w, result);
        }
       
    }
}
