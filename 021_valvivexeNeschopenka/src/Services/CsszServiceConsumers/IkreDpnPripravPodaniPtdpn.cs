/*
 * Configures the PTDPN submission call of the IkreDpnPripravPodani SOAP family on top of
 * CommonAllServices. The constructor fixes the action, namespace, root element, protocol name and
 * print defaults. GetContract sets the signature flag, and GetPresentationControl builds the
 * controls that show and print the data under the SOAP body. IsMine and IsMineByShortName let a
 * caller pick this consumer by submission type or by the short name PTDPN.
 */
using System.Printing;
using System.Windows.Forms;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnPripravPodaniPtdpn : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnPripravPodaniPtdpn;

        public override string ShortName => "PTDPN";

        public PodaniPresentationControl PodaniControl { get; private set; }

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnPripravPodaniPtdpn()
        {
            // The action is the family name followed by -v and VerzeSoap, so with VerzeSoap equal
            // to 2 it would read IkreDpnPripravPodani-v2.
            SoapActionName = "IkreDpnPripravPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnPripravPodani";
            RootElementName = "IkreDpnPripravPodaniPtdpn";
            SoapActionNameValvivexServer = "DpnPripravPodaniPtdpn";
            ProtokolName = "PodaniPtdpn";
            // This is true when ComStarter.Core is null; otherwise the configured value decides,
            // queried with true as its fallback argument.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable(true) ?? true;
            ShowWaitForm = true;
            PrinterDefault = new PrinterDefault("Potvrzení o trvání dočasné pracovní neschopnosti", PageOrientation.Landscape);
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // Each call replaces PodaniControl with a new control that holds separate PTDPN
            // instances for preview and print.
            PodaniControl = new PodaniPresentationControl
            {
                PreviewControl = new PTDPN(),
                PrintControl = new PTDPN(),
                DataXPath = "Envelope/Body/IkreDpnPripravPodaniPtdpn"
            };
            PodaniControl.OnModifiedData += PodaniControl_OnModifiedData;
            return PodaniControl;
        }

        private void PodaniControl_OnModifiedData(object sender, ModifiedDataEvent e)
        {
            // v PTDPN se nijak neštelují data, toto je pouze příklad zpracování
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            // Returns this same instance, so the flag set here persists on it for later sends.
            PutSignature = signatureRequired;
            return this;
        }

        public override bool IsMine(CsszTypPodani typPodani)
        {
            return typPodani == CsszTypPodani.PTDPN;
        }

        public override bool IsMineByShortName(string shortName)
        {
            return shortName == ShortName;
        }
    }
}
