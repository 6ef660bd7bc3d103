/*
 * Configures the RPDP2 filing consumer that ConsumerManager returns for CsszTypPodani.RPDP2 or the
 * short name "RPDP2". The constructor sets the request names, protocol flag, namespace, pattern
 * and printer defaults. GetContract marks whether signing is needed and returns the same object,
 * and GetPresentationControl wraps a new preview control with the body XPath.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpPripravPodaniRpdp2 : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpPripravPodaniRpdp2;

        public override string ShortName => "RPDP2";

        public IkreNpPripravPodaniRpdp2() : base()
        {
            SoapActionName = "IkreNpPripravPodani-v" + VerzeSoap;

            NamespaceName = "IkreNpPripravPodani";

            RootElementName = "IkreNpPripravPodaniRpdp2";

            SoapActionNameValvivexServer = "NpPripravPodaniRpdp2";

            // When ComStarter.Core is null, the ?. chain gives null and the ?? operator turns that
            // into true.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable() ?? true;

            ProtokolName = "PodaniRpdp2";

            DefaultServiceNamespace = CsszNamespaces.URN3;
            
            Irregularities = new[] { "urn2:.//*/LekarVystavil/*" };

            PrinterDefault = new PrinterDefault("Rozhodnutí o potřebě dlouhodobé péče - II. díl", System.Printing.PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            // The flag lives on the instance, so a second GetContract call also changes the
            // contract returned earlier.
            PutSignature = signatureRequired;

            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            return new PodaniPresentationControl
            {
                PreviewControl = new PodaniRpdp2(),
                DataXPath = "Envelope/Body/IkreNpPripravPodaniRpdp2"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani) => typPodani == CsszTypPodani.RPDP2;

        /// <summary>
        /// A null or differently cased name returns false, since == on strings compares ordinally.
        /// </summary>
        public override bool IsMineByShortName(string shortName) => shortName == ShortName;
    }
}
