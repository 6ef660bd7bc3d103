/*
 * Configures the ZOLUSU submission call of the IkreDpnPripravPodani SOAP family on
 * CommonAllServices, with portrait print defaults. GetContract copies the signature flag onto this
 * instance and returns it. GetPresentationControl builds a preview-only control for the body
 * element that matches RootElementName. The consumer is selected by CsszTypPodani.ZOLUSU or by the
 * short name ZOLUSU.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnPripravPodaniZolusu : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnPripravPodaniZolusu;

        public override string ShortName => "ZOLUSU";

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnPripravPodaniZolusu()
        {
            // The action name combines the family name, -v and VerzeSoap.
            SoapActionName = "IkreDpnPripravPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnPripravPodani";
            RootElementName = "IkreDpnPripravPodaniZolusu";
            SoapActionNameValvivexServer = "DpnPripravPodaniZolusu";
            ProtokolName = "PodaniZolusu";
            // This falls back to true when ComStarter.Core is null; otherwise the configured value
            // applies.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable(true) ?? true;
            ShowWaitForm = true;
            PrinterDefault = new PrinterDefault("Žádost ošetřujícího lékaře o udělení souhlasu k zpětnému uznání DPN", PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;
            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // Each call returns a fresh, unstored control with no PrintControl and no data-change
            // subscription.
            return new PodaniPresentationControl
            {
                PreviewControl = new ZOLUSU(),
                DataXPath = "Envelope/Body/IkreDpnPripravPodaniZolusu"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani)
        {
            return typPodani == CsszTypPodani.ZOLUSU;
        }

        public override bool IsMineByShortName(string shortName)
        {
            // The comparison is ordinal and case-sensitive, so zolusu or null gives false.
            return shortName == ShortName;
        }
    }
}
