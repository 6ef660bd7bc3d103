/*
 * Describes the RPOP1 filing consumer, matched by ConsumerManager on CsszTypPodani.RPOP1 or the
 * short name "RPOP1". Its constructor sets every inherited request, protocol, namespace and print
 * value. GetContract records the signature requirement and returns this instance, and
 * GetPresentationControl creates the preview wrapper with the body XPath.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpPripravPodaniRpop1 : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpPripravPodaniRpop1;

        public override string ShortName => "RPOP1";

        public IkreNpPripravPodaniRpop1() : base()
        {
            SoapActionName = "IkreNpPripravPodani-v" + VerzeSoap;

            NamespaceName = "IkreNpPripravPodani";

            RootElementName = "IkreNpPripravPodaniRpop1";

            SoapActionNameValvivexServer = "NpPripravPodaniRpop1";

            // The protocol flag defaults to true if ComStarter.Core is null.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable() ?? true;

            ProtokolName = "PodaniRpop1";

            DefaultServiceNamespace = CsszNamespaces.URN3;

            Irregularities = new[] { "urn2:.//*/LekarVystavil/*" };

            // This title and portrait orientation are the printer defaults for this filing.
            PrinterDefault = new PrinterDefault("Rozhodnutí o potřebě ošetřování - I.díl", System.Printing.PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;

            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // A new wrapper and control are made per call. Without a PrintControl the preview
            // serves for printing, and DataXPath names the RootElementName element.
            return new PodaniPresentationControl
            {
                PreviewControl = new PodaniRpop1(),
                DataXPath = "Envelope/Body/IkreNpPripravPodaniRpop1"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani) => typPodani == CsszTypPodani.RPOP1;

        public override bool IsMineByShortName(string shortName) => shortName == ShortName;
    }
}
