/*
 * Configures the filing that ConsumerManager returns for CsszTypPodani.PDP or the short name
 * "PDP". The constructor sets the inherited request, protocol, print and namespace settings.
 * GetContract records whether a signature is required and returns this same instance, and
 * GetPresentationControl supplies the preview control with the body XPath.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpPripravPodaniPdp : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpPripravPodaniPdp;

        public override string ShortName => "PDP";
      
        public IkreNpPripravPodaniPdp() : base()
        {
            SoapActionName = "IkreNpPripravPodani-v" + VerzeSoap;
            
            NamespaceName = "IkreNpPripravPodani";

            RootElementName = "IkreNpPripravPodaniPdp";

            SoapActionNameValvivexServer = "NpPripravPodaniPdp";
            
            // The flag is true whenever ComStarter.Core is null, because the ?? default applies.
            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable() ?? true;

            ProtokolName = "PodaniPdp";

            DefaultServiceNamespace = CsszNamespaces.URN3;

            PrinterDefault = new PrinterDefault("Potvrzení data porodu", System.Printing.PageOrientation.Portrait);
            
            Irregularities = new []{"urn2:.//*/LekarVystavil/*"};

        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;
            
            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // A new wrapper is built on each call. No PrintControl is set, so printing resolves to
            // the PreviewControl, and DataXPath ends in the same name as RootElementName.
            return new PodaniPresentationControl
            {
                PreviewControl = new PodaniPdp(), 
                DataXPath = "Envelope/Body/IkreNpPripravPodaniPdp"
            };
        }
        
        public override bool IsMine(CsszTypPodani typPodani) => typPodani == CsszTypPodani.PDP;

        /// <summary>
        /// The match is ordinal and case-sensitive, so "pdp" or null returns false.
        /// </summary>
        public override bool IsMineByShortName(string shortName) => shortName == ShortName;
    }
}
