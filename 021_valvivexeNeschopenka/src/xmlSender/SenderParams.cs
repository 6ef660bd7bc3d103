/*
 * Carries everything one request needs: the message writer, the target URL, both SOAP actions, the
 * client certificate, the server type and the timeout, all fixed by the constructor. It also holds
 * ContentType, which is filled in from the response. ToXml writes a record of the request: a
 * SoapHeader with the URL, the SOAPAction and any non-empty certificate identifiers, followed by
 * the message itself.
 */
using System.Runtime.InteropServices;
using System.Xml;

namespace valvivex.eNeschopenka.xmlSender
{
    /// <summary>
    /// This class contains all incomming data from a client.
    /// </summary>
    [ComVisible(false)]
    public class SenderParams : IParams, ISendingParams
    {
        #region Poroperties

        #region Input data
        /// <summary>
        /// Contains data to be sent to ČSSZ.
        /// </summary>
        public CsszXmlWriter CsszMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// An url of the ČSSZ server.
        /// </summary>
        public string Url
        {
            get;
            private set;
        }

        /// <summary>
        /// Desired SOAPAction.
        /// </summary>
        public string SoapAction
        {
            get;
            private set;
        }

        /// <summary>
        /// Appended to Url instead of SoapAction when WebRequestSender builds the address for a
        /// server that EnumHelper.ValvivexServers classifies as VALVIVEX.
        /// </summary>
        public string ValvivexSoapAction
        {
            get;
            private set;
        }
        /// <summary>
        /// WebRequest timeout.
        /// </summary>
        public int Timeout
        {
            get;
            private set;
        }

        /// <summary>
        /// SSL Certificate Issuer
        /// </summary>
        public ICertificateInfoFull SslClientCertificate
        {
            get;
            private set;
        }

        /// <summary>
        /// value of Authaorization heder if present
        /// </summary>
        public string Authorization
        {
            get;
            private set;
        }

        /// <summary>
        /// Server type (ostre, testovaci, ...).
        /// </summary>
        public CsszServerType ServerType
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// The content type of the response.
        /// </summary>
        public string ContentType
        {
            // Empty until WebRequestSender copies the response's content type here. ResultSender
            // writes it as the ContentType attribute of its output.
            get;
            set;
        } = "";

        public SenderParams(CsszXmlWriter csszMessage, string url, string soapAction,
            ICertificateInfoFull sslClientCertificate, CsszServerType serverType, string valvivexSoapAction, 
            ParamsWriter input)
        {
            CsszMessage = csszMessage;
            Url = url;
            SoapAction = soapAction;
            SslClientCertificate = sslClientCertificate;
            ServerType = serverType;
            ValvivexSoapAction = valvivexSoapAction;
            // The timeout is taken from input.UserXml.Timeout and later assigned to
            // HttpWebRequest.Timeout, so it is in milliseconds. A null input throws at this line.
            Timeout = input.UserXml.Timeout;
        }
        #endregion

        #region Interfaces

        #region IToXml Members

        public void ToXml(string elementName, XmlWriter w)
        {
            w.WriteStartElement(elementName);

            w.WriteStartElement("SoapHeader");
            w.WriteElementString("Url", Url);
            w.WriteElementString("SOAPAction", SoapAction);

            // Certificate identifiers are written only when a certificate is configured, and empty
            // ones are skipped.
            if (SslClientCertificate != null)
            {
                if (SslClientCertificate.HashString != "")
                    w.WriteElementString("SSLCertifikatHash", SslClientCertificate.HashString);

                if (SslClientCertificate.Issuer != "")
                    w.WriteElementString("SSLCertifikatIssuer", SslClientCertificate.Issuer);

                if (SslClientCertificate.SerialNumber != "")
                    w.WriteElementString("SSLCertifikatSN", SslClientCertificate.SerialNumber);
            }
            w.WriteEndElement(); //SoapHeader

            // CsszMessage must be non-null. It writes itself as a CsszMessage child after the
            // header.
            CsszMessage.ToXml("CsszMessage", w);

            w.WriteEndElement();
        }

        #endregion

        #endregion
    }
}
