/*
 * Configures the ZPNPUS submission call of the IkreDpnPripravPodani SOAP family on
 * CommonAllServices, with portrait print defaults. GetContract stores the signature flag on this
 * instance and returns it. GetPresentationControl gives a preview-only control reading the body
 * element named like RootElementName. IsMine and IsMineByShortName match CsszTypPodani.ZPNPUS and
 * the short name ZPNPUS.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnPripravPodaniZpnpus : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnPripravPodaniZpnpus;

        public override string ShortName => "ZPNPUS";

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnPripravPodaniZpnpus()
        {
            // The action is the family name followed by -v and VerzeSoap.
            SoapActionName = "IkreDpnPripravPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnPripravPodani";
            RootElementName = "IkreDpnPripravPodaniZpnpus";
            SoapActionNameValvivexServer = "DpnPripravPodaniZpnpus";
            ProtokolName = "PodaniZpnpus";
            // This is true when ComStarter.Core is null; otherwise the configured value decides.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable(true) ?? true;
            ShowWaitForm = true;
            PrinterDefault = new PrinterDefault("Žádost o udělení souhlasu k povolení změny pobytu pojištěnce v zahraničí", PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;
            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // A new control is created on each call. It is not kept and has no PrintControl or
            // data-change handler.
            return new PodaniPresentationControl
            {
                PreviewControl = new ZPNPUS(),
                DataXPath = "Envelope/Body/IkreDpnPripravPodaniZpnpus"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani)
        {
            return typPodani == CsszTypPodani.ZPNPUS;
        }

        public override bool IsMineByShortName(string shortName)
        {
            // This is an exact, case-sensitive comparison, and null gives false.
            return shortName == ShortName;
        }
    }
}
