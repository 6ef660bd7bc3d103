/*
 * Describes one filing type for the SOAP consumer machinery. The constructor fills the request
 * settings inherited from CommonAllServices. ConsumerManager finds this class through IsMine or
 * IsMineByShortName. GetContract then stores the signature flag on this same instance and returns
 * it, and GetPresentationControl pairs the preview control with the XPath of the request body.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpPripravPodaniHolNp : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpPripravPodaniHolNp;

        public override string ShortName => "HOLNP";

        public IkreNpPripravPodaniHolNp() : base()
        {
            // The action and NamespaceName are the same for every IkreNpPripravPodani consumer,
            // while RootElementName and the other per-class values differ.
            SoapActionName = "IkreNpPripravPodani-v" + VerzeSoap;
            
            NamespaceName = "IkreNpPripravPodani";

            RootElementName = "IkreNpPripravPodaniHolNp";

            SoapActionNameValvivexServer = "NpPripravPodaniHol";
            
            // If ComStarter.Core is null, the whole ?. chain yields null and the protocol flag
            // defaults to true.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable() ?? true;

            ProtokolName = "PodaniHolNp";

            DefaultServiceNamespace = CsszNamespaces.URN3;

            PrinterDefault = new PrinterDefault("Hlášení ošetřující lékaře", System.Printing.PageOrientation.Portrait);
            
            // These are six patterns under the urn2 prefix. Each selects the child elements of the
            // named element anywhere below the context node.
            Irregularities = new []{"urn2:.//*/LekarVystavil/*",
                                    "urn2:.//*/LekarPredal/*",
                                    "urn2:.//*/ZmenaDiagnozy/*",
                                    "urn2:.//*/ZmenaHospitalizace/*",
                                    "urn2:.//*/PrevzetiDoPece/*",
                                    "urn2:.//*/PredaniDoPece/*"};
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;

            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            return new PodaniPresentationControl
            {
                PreviewControl = new PodaniHolNp(), 
                DataXPath = "Envelope/Body/IkreNpPripravPodaniHolNp"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani) => typPodani == CsszTypPodani.HOLNP;

        public override bool IsMineByShortName(string shortName) => shortName == ShortName;
    }
}
