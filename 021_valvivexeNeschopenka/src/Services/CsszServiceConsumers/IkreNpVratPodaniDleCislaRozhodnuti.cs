/*
 * Configures the IkreNpVratPodaniDleCislaRozhodnuti request under the IkreNpVratPodani action and
 * the URN2 namespace.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpVratPodaniDleCislaRozhodnuti : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpVratPodaniDleCislaRozhodnuti;
        
        public IkreNpVratPodaniDleCislaRozhodnuti() : base()
        {
            SoapActionName = "IkreNpVratPodani-v" + VerzeSoap;
            
            NamespaceName = "IkreNpVratPodani";

            RootElementName = "IkreNpVratPodaniDleCislaRozhodnuti";

            SoapActionNameValvivexServer = "NpVratDetailPodaniDleCislaRozhodnuti";

            DefaultServiceNamespace = CsszNamespaces.URN2;

            // One urn2 pattern, selecting the children of any Strankovani element below the
            // context node; the DleIcpe and DleRc consumers set the same one.
            Irregularities = new []{"urn2:.//*/Strankovani/*"};
        }
    }
}
