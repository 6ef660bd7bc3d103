/*
 * Configures the ZOLUSOU submission call of the IkreDpnPripravPodani SOAP family on
 * CommonAllServices, with portrait print defaults. GetContract sets the signature flag on this
 * same instance. GetPresentationControl supplies only a preview control that reads the body
 * element named like RootElementName. IsMine matches CsszTypPodani.ZOLOSOU, while
 * IsMineByShortName compares against ZOLUSOU.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnPripravPodaniZolusou : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnPripravPodaniZolusou;

        public override string ShortName => "ZOLUSOU";

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnPripravPodaniZolusou()
        {
            // The action is the family name followed by -v and VerzeSoap.
            SoapActionName = "IkreDpnPripravPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnPripravPodani";
            RootElementName = "IkreDpnPripravPodaniZolusou";
            SoapActionNameValvivexServer = "DpnPripravPodaniZolusou";
            ProtokolName = "PodaniZolusou";
            // This is true when ComStarter.Core is null; otherwise it is the configured value,
            // with true as the fallback argument.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable(true) ?? true;
            ShowWaitForm = true;
            PrinterDefault = new PrinterDefault("Žádost ošetřujícího lékaře o udělení souhlasu uznání DPN v období 7 dnů po ukončení předchozí DPN", PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;
            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // A new control is built on each call. It is not stored and has no data-change handler
            // or PrintControl, unlike the RDPN consumers.
            return new PodaniPresentationControl
            {
                PreviewControl = new ZOLUSOU(),
                DataXPath = "Envelope/Body/IkreDpnPripravPodaniZolusou"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani)
        {
            return typPodani == CsszTypPodani.ZOLOSOU;
        }

        public override bool IsMineByShortName(string shortName)
        {
            // This is an exact, case-sensitive match, and a null name gives false.
            return shortName == ShortName;
        }
    }
}
