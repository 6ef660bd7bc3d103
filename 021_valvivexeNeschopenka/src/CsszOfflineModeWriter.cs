/*
 * Result object used when a call ends in cancellation. Instead of a server answer, it writes the
 * protocol data, the offline flag and the HTTP status under a VALVIVEX element, followed by the
 * original input parameters.
 */
using System.Xml;
using valvivex.eNeschopenka.dto;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.lib.Extensions;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CsszOfflineModeWriter : IResult, IInterubleResult
    {
        private readonly ParamsWriter Input;
        public CsszOfflineModeWriter(ParamsWriter input)
        {
            Input = input;
        }

        #region IResult Members

        public void ToXml(string elementName, XmlWriter w, epnResult result)
        {
            // Nothing is written when result is null, which is what the two-argument overload
            // passes.
            if (result != null)
            {
                w.WriteStartElement(elementName);
                w.WriteStartElement("VALVIVEX");
                w.WriteElementString("IdProtokolu", result.IdProtokolu.ToString());
                if (result.StavProtokolu != "")
                    w.WriteElementString("StavProtokolu", result.StavProtokolu);
                w.WriteElementString("OfflineMod", ComStarter.Core.CsszOffline ? "1" : "0");
                if (!ComStarter.Core.BIS)
                { w.WriteElementString("HttpStatus", result.HttpStatusCssz.ToString()); }
                else
                { 
                    // In BIS mode the literal BIS replaces the CSSZ HTTP status.
                    w.WriteElementString("HttpStatus", "BIS");
                }
                w.WriteEndElement();
                Input.ToXml("Input", w);
                w.WriteEndElement();
            }
        }

        public void ToXml(string elementName, XmlWriter w)
        {
            ToXml(elementName, w, null);
        }

        /// <summary>
        /// Reported as successful with no failure message, so CsszTrans skips its failure logging
        /// for this result.
        /// </summary>
        public bool IsSuccessful { get { return true; } }

        public bool NeedFillFailMessage { get { return false; } }

        #endregion

    }
}
