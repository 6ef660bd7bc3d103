/*
 * Defines the RPOP2 filing consumer, which ConsumerManager picks for CsszTypPodani.RPOP2 or the
 * short name "RPOP2". The constructor fills the inherited SOAP, protocol, namespace, pattern and
 * printer settings. GetContract stores the signature flag on this object and returns it, and
 * GetPresentationControl builds a new preview wrapper for the request body.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpPripravPodaniRpop2 : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpPripravPodaniRpop2;

        public override string ShortName => "RPOP2";

        public IkreNpPripravPodaniRpop2() : base()
        {
            // This action and namespace are shared with every IkreNpPripravPodani consumer;
            // RootElementName and SoapActionNameValvivexServer name the RPOP2 variant.
            SoapActionName = "IkreNpPripravPodani-v" + VerzeSoap;

            NamespaceName = "IkreNpPripravPodani";

            RootElementName = "IkreNpPripravPodaniRpop2";

            SoapActionNameValvivexServer = "NpPripravPodaniRpop2";

            PutProtokol = ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable() ?? true;

            ProtokolName = "PodaniRpop2";

            DefaultServiceNamespace = CsszNamespaces.URN3;

            Irregularities = new[] { "urn2:.//*/LekarVystavil/*" };

            PrinterDefault = new PrinterDefault("Rozhodnutí o potřebě ošetřování - II.díl", System.Printing.PageOrientation.Portrait);
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            // The same instance is returned, so the signature flag set here is the one the
            // caller's contract uses.
            PutSignature = signatureRequired;

            return this;
        }

        protected override IConsumerContractPresentation GetPresentationControl()
        {
            return new PodaniPresentationControl
            {
                PreviewControl = new PodaniRpop2(),
                DataXPath = "Envelope/Body/IkreNpPripravPodaniRpop2"
            };
        }

        public override bool IsMine(CsszTypPodani typPodani) => typPodani == CsszTypPodani.RPOP2;

        /// <summary>
        /// This is an exact, case-sensitive comparison, so "rpop2" does not match.
        /// </summary>
        public override bool IsMineByShortName(string shortName) => shortName == ShortName;
    }
}
