/*
 * Configures the third-part DPN decision submission (RDPN3) of the IkreDpnPripravPodani SOAP
 * family on CommonAllServices and adapts its data for display. GetPresentationControl stores a new
 * control and subscribes to its data changes. The handler then extracts the body payload, renames
 * it and adds a docType element, after which PodaniControl.DataXPath points at the renamed root
 * instead of the envelope path.
 */
using System;
using System.Printing;
using System.Windows.Forms;
using System.Xml;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnPripravPodaniRdpn3 : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnPripravPodaniRdpn3;

        public override string ShortName => "RDPN3";

        public PodaniPresentationControl PodaniControl { get; private set; }

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnPripravPodaniRdpn3()
        {
            SoapActionName = "IkreDpnPripravPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnPripravPodani";
            RootElementName = "IkreDpnPripravPodaniRdpn3";
            SoapActionNameValvivexServer = "DpnPripravPodaniRdpn3";
            ProtokolName = "PodaniRdpn3";
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable(true) ?? true;
            ShowWaitForm = true;
            PrinterDefault = new PrinterDefault("Rozhodnutí o dočasné pracovní neschopnosti - 3.díl", PageOrientation.Landscape);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            // Returns this same instance, so the flag stays set on it for later sends.
            PutSignature = signatureRequired;
            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // Preview uses RDPN3 while print uses a different control type, and every call
            // replaces PodaniControl.
            PodaniControl = new PodaniPresentationControl
            {
                PreviewControl = new RDPN3(),
                PrintControl = new NH(),
                DataXPath = "Envelope/Body/IkreDpnPripravPodaniRdpn3"
            };
            PodaniControl.OnModifiedData += PodaniControl_OnModifiedData;
            return PodaniControl;
        }

        private void PodaniControl_OnModifiedData(object sender, ModifiedDataEvent e)
        {
            // The lookup uses the control's current DataXPath, which starts as the body path set
            // in GetPresentationControl.
            XmlNode dataNode = e.Xml.SelectSingleNode(PodaniControl.DataXPath);
            // The replace acts on the whole serialized text, element names included. The root
            // IkreDpnPripravPodaniRdpn3 becomes IkreDpnPripravData, and that fragment becomes the
            // entire e.Xml document.
            e.Xml.LoadXml(dataNode.OuterXml.Replace(ProtokolName, "Data").ToString());
            // The value here is III, where the RDPN1 consumer uses I.
            string docType = "III"; //na dotaz atribut docType v hlavicce Soap zprávy v IkreDpnPripravPodani zde v Body je tag <docType>
            e.Xml = AddElement(e.Xml, "docType", docType);
            // Both paths move to the renamed root because the envelope path no longer exists after
            // the reload.
            PodaniControl.DataXPath = e.DataXPath = "IkreDpnPripravData";
        }

        public override bool IsMine(CsszTypPodani typPodani)
        {
            return typPodani == CsszTypPodani.RDPN3;
        }

        public override bool IsMineByShortName(string shortName)
        {
            return shortName == ShortName;
        }
    }
}
