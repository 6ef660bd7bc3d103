/*
 * Sets up the PHDZD filing consumer, which ConsumerManager selects by CsszTypPodani.PHDZD or the
 * short name "PHDZD". All request, protocol, namespace, print and pattern settings are fixed in
 * the constructor. GetContract only adjusts the signature flag and returns the instance itself,
 * and GetPresentationControl creates the preview wrapper when asked.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpPripravPodaniPhdzd : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpPripravPodaniPhdzd;

        public override string ShortName => "PHDZD";
       
        public IkreNpPripravPodaniPhdzd() : base()
        {
            SoapActionName = "IkreNpPripravPodani-v" + VerzeSoap;
            
            NamespaceName = "IkreNpPripravPodani";

            RootElementName = "IkreNpPripravPodaniPhdzd";

            SoapActionNameValvivexServer = "NpPripravPodaniPhdzd";

            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable() ?? true;

            ProtokolName = "PodaniPhdzd";

            DefaultServiceNamespace = CsszNamespaces.URN3;
            
            // A single urn2 pattern, matching the children of any LekarVystavil element below the
            // context node.
            Irregularities = new []{"urn2:.//*/LekarVystavil/*"};

            PrinterDefault = new PrinterDefault("Potvrzení o hospitalizaci dítěte ze zdravotních důvodů", System.Printing.PageOrientation.Portrait);

        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            // The flag is overwritten on every call. Because the instance itself is returned, the
            // contract carries whatever value was set last.
            PutSignature = signatureRequired;
            
            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            // DataXPath names the same root element as RootElementName, and the missing
            // PrintControl falls back to the preview.
            return new PodaniPresentationControl
            {
                PreviewControl = new PodaniPhdzd(), 
                DataXPath = "Envelope/Body/IkreNpPripravPodaniPhdzd"
            };
        }
        
        public override bool IsMine(CsszTypPodani typPodani) => typPodani == CsszTypPodani.PHDZD;
        
        public override bool IsMineByShortName(string shortName) => shortName == ShortName;
    }
}
