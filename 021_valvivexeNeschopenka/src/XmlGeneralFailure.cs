
/*
 * Adapts a GeneralFailureSender to IResult: it always reports failure, never asks for a fail
 * message, and lets the sender write both ToXml forms.
 */
using valvivex.eNeschopenka.UI.Forms;

using System.Xml;
using valvivex.eNeschopenka.UI.Tools.Helpers;
using valvivex.eNeschopenka.logger;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    public class XmlGeneralFailure : IResult, IInterubleResult
    {
        /// <summary>
        /// Stored by the constructor; all XML output comes from Failure.
        /// </summary>
        protected State State;

        protected valvivex.eNeschopenka.xmlSender.GeneralFailureSender Failure;

        public XmlGeneralFailure(State state, valvivex.eNeschopenka.xmlSender.GeneralFailureSender failure)
        {
            this.State = state;
            Failure = failure;
        }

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
