/*
 * Defines the PTNP filing consumer, located by ConsumerManager through CsszTypPodani.PTNP or the
 * short name "PTNP". The constructor writes the inherited SOAP, protocol, namespace, pattern and
 * printer settings once. GetContract then stores the signature requirement on this object and
 * returns it, and GetPresentationControl pairs a fresh preview control with the body XPath.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpPripravPodaniPtNp : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpPripravPodaniPtNp;

        public override string ShortName => "PTNP";
    
        public IkreNpPripravPodaniPtNp() : base()
        {
            SoapActionName = "IkreNpPripravPodani-v" + VerzeSoap;

            NamespaceName = "IkreNpPripravPodani";

            RootElementName = "IkreNpPripravPodaniPtNp";

            SoapActionNameValvivexServer = "NpPripravPodaniPtNp";

            // When ComStarter.Core is null, the expression falls back to true.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable() ?? true;

            ProtokolName = "PodaniPTNP";

            DefaultServiceNamespace = CsszNamespaces.URN3;

            // Only the children of LekarVystavil elements are listed here, unlike the six patterns
            // of the HOLNP consumer.
            Irregularities = new []{"urn2:.//*/LekarVystavil/*"};

            PrinterDefault = new PrinterDefault("Potvrzení o trvání potřeby ošetřování", System.Printing.PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;
            
            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // Each call creates new controls. PrintControl stays unset, so it returns this preview
            // control, and the XPath ends in the RootElementName value.
            return new PodaniPresentationControl
            {
                PreviewControl = new PodaniPtNp(), 
                DataXPath = "Envelope/Body/IkreNpPripravPodaniPtNp"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani) => typPodani == CsszTypPodani.PTNP;
        
        public override bool IsMineByShortName(string shortName) => shortName == ShortName;
    }
}
