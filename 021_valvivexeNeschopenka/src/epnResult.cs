/*
 * Holds the parsed outcome of one CSSZ call and writes it back out as XML. LoadResult accepts
 * either a SOAP envelope or the Result document from CsszToolbox.ResponseToXmlDocument, whose
 * RawData holds the server response. It copies the transport status, application status and
 * identifiers from the response header into the inherited fields. CsszTrans then adds the protocol
 * number and state. ToXml emits a VALVIVEX element with local protocol and error data, followed by
 * a CSSZ element with the server's answer.
 */
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.lib.Extensions;
using System;
using System.Runtime.InteropServices;
using System.Xml;
using valvivex.eNeschopenka.Dtos;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	[System.Runtime.InteropServices.Guid("DE421845-6013-46EA-9226-A8D994B1CD08")]
	public class epnResult : ResponseResult, IResult, IInterubleResult, IDisposable
    {
        public bool Disposing { get; private set; }

        public bool IsSuccessful
        {
            get
            {
                // Success is judged from HttpStatusCssz, which must be exactly OK or VAROVANI; any
                // other text, including null, counts as failure.
                return (HttpStatusCssz == "OK" || HttpStatusCssz == "VAROVANI");
            }
        }

        public bool NeedFillFailMessage
        {
            get
            {
                return false;
            }
        }

        public epnResult()
        {
        }

        /// <summary>
        /// Parses the string and loads from it; a malformed string makes LoadXml throw, and that
        /// exception leaves the constructor.
        /// </summary>
        public epnResult(string csszOdpoved)
        {
            var doc = new XmlDocument();
            try
            {
                doc.XmlResolver = null; // empty resulver
                doc.LoadXml(csszOdpoved);
                LoadResult(doc);
            }
            finally
            {
                doc = null;
            }
        }

        public epnResult(XmlDocument csszOdpoved)
        {
            LoadResult(csszOdpoved);
        }

        public void Dispose()
        {
            if (Disposing) return;
            Disposing = true;
        }

        public void LoadResult(XmlDocument csszOdpoved)
        {
            Logger.Method();
            // tady se budou naštavovat hodnoty pro epnResult 
            XmlNode root = csszOdpoved.DocumentElement;
            #region envelope parsing
            try
            {
                // A Result/Output/RawData node means the wrapped format. Its first child is the
                // response itself, and an empty RawData ends loading with no fields set.
                XmlNode bodyNode = XmlTool.SelectSingleNode(csszOdpoved, "Result/Output/RawData");
                if (bodyNode != null)
                {
                    root = bodyNode.FirstChild;
                    if (root == null) return;
                }

                // Otherwise namespaces are removed so that the plain path Envelope/Body matches
                // whatever prefixes the response uses; without a Body, the document element is
                // treated as the response.
                if (bodyNode == null)
                {
                    var envelope = new System.Xml.Linq.XDocument();
                    //problem s "xsi:type" v bodyNode, takže jej budu prohazovat pres XDocument
                    envelope = XmlTool.ToXDocument(csszOdpoved);
                    XmlTool.RemoveAllNamespaces(envelope.Root);
                    XmlDocument withoutNamespaces = XmlTool.ToXmlDocument(envelope, true);

                    bodyNode = XmlTool.SelectSingleNode(withoutNamespaces, "Envelope/Body");
                    if (bodyNode != null)
                    {
                        root = bodyNode.FirstChild;
                    }
                    else
                    {
                        root = csszOdpoved.DocumentElement;
                    }
                    if (root == null) return;
                }
            }
            catch (Exception e)
            {
                // Errors while locating the response are only logged; root then keeps its last
                // assignment, which at first is the document element.
                logger.Logger.Exception(e);
            }
            #endregion

            #region OdpovedHlavicka
            // Fields are read only when the header carries a status code; a response without
            // OdpovedHlavicka leaves them all unset.
            XmlNode obHlavickaRoot = root.SelectSingleNode("OdpovedHlavicka/OdpovedInfo/Status/VysledekKod");
            if (obHlavickaRoot != null)
            {
                StatusAsString = XmlTool.SelectSingleNode(root,
                    "OdpovedHlavicka/OdpovedInfo/Status/VysledekKod");
                // The subcode and description are read only when the status is not OK.
                if (Status != CsszResponseStatus.OK)
                    {
                        VysledekKod = XmlTool.SelectSingleNode(root,
                            "OdpovedHlavicka/OdpovedInfo/Status/VysledekDetail/ChybaSubKod");
                    VysledekPopis = XmlTool.SelectSingleNode(root,
                        "OdpovedHlavicka/OdpovedInfo/Status/VysledekDetail/Popis");
                }

                AplikacniStatusAsString = XmlTool.SelectSingleNode(root,
                    "AplikacniStatus/VysledekKod");
                AplikacniPopis = XmlTool.SelectSingleNode(root,
                    "AplikacniStatus/VysledekDetail/Popis");
                // The subcode comes from ChybaSubKod for CHYBA and from VarovaniSubKod for
                // VAROVANI; any other status leaves AplikacniKod unchanged.
                if (AplikacniStatus == CsszResponseStatus.CHYBA)
                { AplikacniKod = XmlTool.SelectSingleNode(root,
                    "AplikacniStatus/VysledekDetail/ChybaSubKod"); }
                if (AplikacniStatus == CsszResponseStatus.VAROVANI)
                {
                    AplikacniKod = XmlTool.SelectSingleNode(root,
                        "AplikacniStatus/VysledekDetail/VarovaniSubKod");
                }

                JednotneEvidencniCislo = XmlTool.SelectSingleNode(root,
                    "OdpovedHlavicka/JednotneEvidencniCislo");
                PozadavekId = XmlTool.SelectSingleNode(root,
                        "OdpovedHlavicka/OdpovedInfo/PozadavekId");
                OdpovedId = XmlTool.SelectSingleNode(root,
                        "OdpovedHlavicka/OdpovedInfo/OdpovedId");
            }
            #endregion
            logger.Logger.Result();
        }

        public void ToXml(string elementName, XmlWriter w, epnResult result)
        {
            #region VALVIVEX
            w.WriteStartElement("VALVIVEX");
            w.WriteElementString("IdProtokolu", IdProtokolu.ToString());
            if (!string.IsNullOrEmpty(StavProtokolu))
                w.WriteElementString("StavProtokolu", StavProtokolu);
            w.WriteElementString("OfflineMod", ComStarter.Core.CsszOffline ? "1" : "0");
            // An exception is written unless it is a CsszException with ErrorCode 500. For
            // example, code 10320 gives an ErrorCode element plus the message, while a plain
            // exception gives only the message.
            if (Exception != null && (!(Exception is CsszException) || ((CsszException)Exception).ErrorCode != 500))
            {
                if (Exception is CsszException)
                    w.WriteElementString("ErrorCode", ((CsszException)Exception).ErrorCode.ToString());
                w.WriteStartElement("Exception");
                w.WriteElementString("Message", Exception.Message);
                w.WriteEndElement();
            }

            w.WriteEndElement(); 
            #endregion

            #region CSSZ
            // Optional values are written only when non-empty, while Status, the application
            // status and the registration number are always written, even if empty.
            w.WriteStartElement("CSSZ");
            w.WriteElementString("HttpStatusCode", HttpStatusCssz);

            #region Result
            w.WriteStartElement("Result");
            w.WriteElementString("Status", this.StatusAsString);
            if (!string.IsNullOrEmpty(VysledekKod))
                w.WriteElementString("SubKod", this.VysledekKod);
            if (!string.IsNullOrEmpty(VysledekPopis))
                w.WriteElementString("Popis", this.VysledekPopis);
            w.WriteEndElement();
            #endregion
            #region AplikacniStatus
            w.WriteStartElement("AplikacniStatus");
            w.WriteElementString("Status", this.AplikacniStatusAsString);
            if (!string.IsNullOrEmpty(AplikacniKod))
                w.WriteElementString("SubKod", this.AplikacniKod);
            if (!string.IsNullOrEmpty(AplikacniPopis))
                w.WriteElementString("Popis", this.AplikacniPopis);
            w.WriteEndElement();
            #endregion
            w.WriteElementString("JednotneEvidecniCislo", this.JednotneEvidencniCislo);
            if (!string.IsNullOrEmpty(PozadavekId))
                w.WriteElementString("PozadavekId", this.PozadavekId);
            if (!string.IsNullOrEmpty(OdpovedId))
                w.WriteElementString("OdpovedId", this.OdpovedId);

            // Transport failure details are written here: the numeric HTTP code, and the
            // WebExceptionStatus when ExceptionHelper returns a WebException for the stored
            // exception. The state text and messages follow, and the detail and original message
            // are also logged.
            if (HttpStatusCsszException != null)
            {
                w.WriteStartElement("Exception");
                w.WriteAttributeString("HttpStatusCode", HttpStatusCsszCode.ToString());
                var v = Helpers.ExceptionHelper.GetException<System.Net.WebException>(HttpStatusCsszException);
                if (v != null)
                {
                    w.WriteAttributeString("WebExceptionStatus", v.Status.ToString());
                }

                w.WriteElementString("State", HttpStatusCssz.ToString());
                if (HttpStatusCsszException != null)
                {
                    w.WriteElementString("Message", HttpStatusCsszException.Message.ToString());
                    if (!string.IsNullOrEmpty(HttpStatusCsszMessageDetail))
                    {
                        w.WriteElementString("MessageDetail", HttpStatusCsszMessageDetail.ToString());
                        logger.Logger.Info("MessageDetail", new LoggerParams("CsszResult.ToXml", HttpStatusCsszMessageDetail.ToString()));
                    }
                    if (!string.IsNullOrEmpty(HttpStatusCsszOriginalMessage))
                    {
                        w.WriteElementString("OriginalMessage", HttpStatusCsszOriginalMessage.ToString());
                        logger.Logger.Info("OriginalMessage", new LoggerParams("CsszResult.ToXml", HttpStatusCsszOriginalMessage.ToString()));
                    }
                }
                w.WriteEndElement();
            }

            w.WriteEndElement(); 
            #endregion
        }

        public void ToXml(string elementName, XmlWriter w)
        {
            ToXml(elementName, w, null);
        }
    }
}
