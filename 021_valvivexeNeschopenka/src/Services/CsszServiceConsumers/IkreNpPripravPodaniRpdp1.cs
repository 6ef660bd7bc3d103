/*
 * Defines the RPDP1 filing consumer, found by ConsumerManager through CsszTypPodani.RPDP1 or the
 * short name "RPDP1". The constructor fills the inherited settings once. GetContract then only
 * records the signature flag and hands back this instance, and GetPresentationControl builds the
 * preview wrapper on demand.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpPripravPodaniRpdp1 : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpPripravPodaniRpdp1;

        public override string ShortName => "RPDP1";

        public IkreNpPripravPodaniRpdp1() : base()
        {
            // Same action and namespace as the other IkreNpPripravPodani consumers;
            // RootElementName and SoapActionNameValvivexServer carry the RPDP1-specific names.
            SoapActionName = "IkreNpPripravPodani-v" + VerzeSoap;

            NamespaceName = "IkreNpPripravPodani";

            RootElementName = "IkreNpPripravPodaniRpdp1";

            SoapActionNameValvivexServer = "NpPripravPodaniRpdp1";

            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable() ?? true;

            ProtokolName = "PodaniRpdp1";

            DefaultServiceNamespace = CsszNamespaces.URN3;

            Irregularities = new[] { "urn2:.//*/LekarVystavil/*" };

            // This title and portrait orientation are handed to PrinterDefault for this filing.
            PrinterDefault = new PrinterDefault("Rozhodnutí o potřebě dlouhodobé péče - I. díl", System.Printing.PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;

            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // DataXPath ends in the same name as RootElementName, and PrintControl is left unset
            // so it resolves to the preview control.
            return new PodaniPresentationControl
            {
                PreviewControl = new PodaniRpdp1(),
                DataXPath = "Envelope/Body/IkreNpPripravPodaniRpdp1"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani) => typPodani == CsszTypPodani.RPDP1;

        public override bool IsMineByShortName(string shortName) => shortName == ShortName;
    }
}
