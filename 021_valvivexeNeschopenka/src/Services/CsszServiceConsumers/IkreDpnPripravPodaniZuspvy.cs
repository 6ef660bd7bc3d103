/*
 * Configures the ZUSPVY submission call of the IkreDpnPripravPodani SOAP family on
 * CommonAllServices, with portrait print defaults. GetContract records the signature flag on this
 * same instance. GetPresentationControl returns a preview-only control bound to the body element
 * matching RootElementName. The consumer is selected by CsszTypPodani.ZUSPVY or by the short name
 * ZUSPVY.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnPripravPodaniZuspvy : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnPripravPodaniZuspvy;

        public override string ShortName => "ZUSPVY";

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnPripravPodaniZuspvy()
        {
            // The action name is the family name, -v and VerzeSoap joined together.
            SoapActionName = "IkreDpnPripravPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnPripravPodani";
            RootElementName = "IkreDpnPripravPodaniZuspvy";
            SoapActionNameValvivexServer = "DpnPripravPodaniZuspvy";
            ProtokolName = "PodaniZuspvy";
            // This defaults to true when ComStarter.Core is null; otherwise the configured value
            // is used.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable(true) ?? true;
            ShowWaitForm = true;
            PrinterDefault = new PrinterDefault("Žádost o udělení souhlasu k povolení volit volbu vycházek pojištěncem.", PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;
            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // Each call returns a fresh, unstored control without a PrintControl or a data-change
            // handler.
            return new PodaniPresentationControl
            {
                PreviewControl = new ZUSPVY(),
                DataXPath = "Envelope/Body/IkreDpnPripravPodaniZuspvy"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani)
        {
            return typPodani == CsszTypPodani.ZUSPVY;
        }

        public override bool IsMineByShortName(string shortName)
        {
            // This is an ordinal, case-sensitive match, so a null name yields false.
            return shortName == ShortName;
        }
    }
}
