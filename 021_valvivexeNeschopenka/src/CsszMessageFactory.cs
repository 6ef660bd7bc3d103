/*
 * Builds the CsszMessageCustom objects that CsszSender posts. Create wraps the caller's document
 * as it is. CreateWithSign builds the request body with CsszXmlBuilder, places it in a SOAP 1.1
 * envelope and signs it with the user's certificate when the contract asks for a signature. It
 * then saves a copy to the temp folder and, for contracts that ask for it, registers a protocol
 * through WsServices. The protocol number is kept in CisloProtokolu and copied to the message's
 * idProtokol, where CsszTrans reads it: -1 marks a failed registration.
 */
using valvivex.eNeschopenka.Services;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Forms;
using System.IO;
using System.Xml;
using valvivex.eNeschopenka.Tools.Helpers;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class CsszMessageFactory
    {
        public int CisloProtokolu { get; private set; }

        public CsszMessageCustom Create(CsszParamsFactory p)
        {
            var xml = new CsszXmlWriter(p.AppZprava);
            var consumer = new ConsumerFaktory(p.CsszFunctionId);
            return new CsszMessageCustom(p.User.ServerID, consumer, xml);
        }

        public CsszMessageCustom CreateWithSign(CsszParamsFactory p)
        {
            var consumer = new ConsumerFaktory(p.CsszFunctionId);
            new NamespaceManagerBuilder(consumer).NamespaceManager(null, consumer);

            var xb = new CsszXmlBuilder();
            XmlDocument xml = XmlTool.ToXmlDocument(xb.BuildXml(p.User, consumer, p.AppZprava), true);
            // Drops the first four characters of the qualified root name, e.g. "abc:Root" becomes
            // "Root"; this is the name passed to XmlSigner.SignXml.
            string rootName = xml.DocumentElement.Name.Substring(4);

            #region envelope

            XmlDocument envelope = new XmlDocument()
            {
                XmlResolver = null
            };

            //envelope
            XmlElement xmlEnvelope = envelope.CreateElement("soapenv:Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            envelope.AppendChild(xmlEnvelope);

            //header
            XmlElement xmlHeader = envelope.CreateElement("soapenv:Header", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlEnvelope.AppendChild(xmlHeader);

            //body
            XmlElement xmlBody = envelope.CreateElement("soapenv:Body", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlEnvelope.AppendChild(xmlBody);

            XmlElement newRoot = envelope.DocumentElement;
            XmlDeclaration declaration = envelope.CreateXmlDeclaration("1.0", null, null);
            declaration.Standalone = "yes";

            xmlBody.InnerXml = xml.DocumentElement.OuterXml;
            // The declaration is inserted after the body is filled but before the root, so it
            // becomes the first node of the saved document.
            envelope.InsertBefore(declaration, newRoot);

            #endregion

            // Signing happens only once the envelope is complete. With no certificate, a warning
            // is shown except for the IkreDpnTestService namespace, and the message goes out
            // unsigned.
            if (consumer.Contract.PutSignature)
            {
                if (p.User.UserCertificate != null)
                {
                    XmlSigner.SignXml(envelope, p.User.UserCertificate, rootName, consumer.Contract.NamespaceName);
                }
                else if (consumer.Contract.NamespaceName != "IkreDpnTestService")
                {
                    InformationMessageBox.Show(null, "Není vybrán žádný elektronický podpisovy certifikát uživatele.\nPodání není elektronicky podepsáno.", "Upozornění", 5);
                }
            }

            // The file name depends only on the root element name, so each request of the same
            // type overwrites the previous copy.
            string fileName = Path.Combine(Path.GetTempPath(), "cssz_" + consumer.Contract.RootElementName + "_request.xml");
            envelope.Save(fileName);

            try
            {
                if (consumer.Contract.PutProtokol)
                {
                    // A protocol is registered only for non-Valvivex servers, or while offline
                    // mode is on.
                    if (!EnumHelper.ValvivexServers(p.User.ServerID.ID) || ComStarter.Core.CsszOffline)
                    {
                        var service = new WsServices();
                        this.CisloProtokolu = service.ZalozProtokol(p.CsszFunctionId, consumer.Contract, envelope, ComStarter.Core.CsszOffline, EnumHelper.ProductionServers(p.User.ServerID.ID));
                        if (service.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            this.CisloProtokolu = -1;
                        }
                    }
                }
            }
            catch
            {
                // Any exception during registration leaves -1, just as a non-OK status does, so
                // CsszTrans can report that no protocol entry exists.
                this.CisloProtokolu = -1;
            }
            Logger.Info(new LoggerParams("soapBodyFull",envelope.OuterXml.ToString()));
            var xe = new CsszXmlWriter(envelope);
            return new CsszMessageCustom(p.User.ServerID, consumer, xe) { idProtokol=this.CisloProtokolu };
        }

        /// <summary>
        /// Opens certificate selection from the personal store. When a certificate is passed, it is
        /// preselected by issuer and serial number. The argument is replaced by whatever the
        /// selection returns.
        /// </summary>
        public static System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate(
            System.Security.Cryptography.X509Certificates.X509Certificate2 _certificate)
        {
            dto.CertificateInfo certInfo = null;
            if (_certificate != null)
            {
                certInfo = new
                    dto.CertificateInfo()
                    {
                        Issuer = _certificate.Issuer,
                        SerialNumber = _certificate.SerialNumber
                    };
            }

            _certificate = UI.Tools.CertificateManipulator.SelectCertificate4PersonalStore(certInfo, ComStarter.Core.DlgOwner);
            return _certificate;
        }
    }
}
