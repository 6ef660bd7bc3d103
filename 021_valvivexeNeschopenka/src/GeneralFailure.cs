/*
 * Represents a failed send as both a CsszException and an IResult. It keeps the state, the
 * exception that caused the failure and the ParamsWriter input, so that the failure can be written
 * as XML in place of a server answer.
 */
using valvivex.eNeschopenka.UI.Forms;

using System;
using System.Diagnostics;
using System.Xml;
using valvivex.eNeschopenka.UI.Tools.Helpers;
using valvivex.eNeschopenka.logger;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    class GeneralFailure : CsszException, IResult, IInterubleResult
    {
        public GeneralFailure(State state, ParamsWriter input, Exception e) : base(e)
        {
            this.State = state;
            this.Exception = e;
            this.input = input;
        }
        /// <summary>Výjimka nastala</summary>
        protected Exception Exception;

        /// <summary>Zapisuje XML s odpovědí, která obsahuje chybu s parametry HttpStatusCode="Failure" a State="HttpStatusCode"</summary>
        public State State { get; private set; }

        /// <summary> Input jako reference na metodu SendToServerTransaction </summary>
        public ParamsWriter input { get; private set; }       

        public bool IsSuccessful => false;

        public bool NeedFillFailMessage => false;

        /// <summary>
        /// Writes an element named elementName containing either the epnResult filled with Failure
        /// status, message, exception and state, or a hand-built VALVIVEX element, followed by the
        /// input under Input. Without a result the shape is
        /// &lt;elementName&gt;&lt;VALVIVEX&gt;&lt;CSSZ&gt;&lt;HttpStatusCode&gt;Failure&lt;/HttpStatusCode&gt;&lt;/CSSZ&gt;&lt;State&gt;…&lt;/State&gt;&lt;Message&gt;…&lt;/Message&gt;&lt;Stack&gt;…&lt;/Stack&gt;&lt;/VALVIVEX&gt;&lt;Input&gt;…&lt;/Input&gt;&lt;/elementName&gt;.
        /// </summary>
        public void ToXml(string elementName, XmlWriter w, epnResult result)
        {
            w.WriteStartElement(elementName);
            if (result != null)
            {
                result.HttpStatusCssz = "Failure";
                // The prefix ends in both "\n" and Environment.NewLine, so two line breaks
                // separate the hint from the exception message.
                result.HttpStatusCsszMessage = "Zkontrolujte, prosím, své připojení na internet.\n" + Environment.NewLine + Exception.Message;
                result.HttpStatusCsszException = Exception;
                result.HttpStatusCsszState = this.State.ToString();
                result.ToXml("VALVIVEX", w, null);
            }
            else
            {
                w.WriteStartElement("VALVIVEX");
                w.WriteStartElement("CSSZ");
                w.WriteElementString("HttpStatusCode", "Failure");
                w.WriteEndElement();
                w.WriteElementString("State", State.ToString());
                // Message and Stack are optional; Stack is omitted for an exception that was never
                // thrown, since its StackTrace is null.
                if (Exception != null)
                {
                    w.WriteElementString("Message", Exception.Message.ToString());
                    if (Exception.StackTrace != null)
                        w.WriteElementString("Stack", Exception.StackTrace.ToString());
                }
                w.WriteEndElement();
            }
            input.ToXml("Input", w);
            w.WriteEndElement();
        }

        public void ToXml(string elementName, XmlWriter w)
        {
            // The two-argument form always takes the hand-built branch.
            ToXml(elementName, w, null);
        }


    }
}
