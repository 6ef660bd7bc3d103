/*
 * Configures the IkreNpVratPodaniDleIcpe request under the shared IkreNpVratPodani action and the
 * URN2 namespace.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpVratPodaniDleIcpe : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpVratPodaniDleIcpe;
        
        public IkreNpVratPodaniDleIcpe() : base()
        {
            SoapActionName = "IkreNpVratPodani-v" + VerzeSoap;
            
            NamespaceName = "IkreNpVratPodani";

            RootElementName = "IkreNpVratPodaniDleIcpe";

            // The server action name differs from RootElementName: it reads
            // NpVratDetailPodaniDleIcpe.
            SoapActionNameValvivexServer = "NpVratDetailPodaniDleIcpe";

            DefaultServiceNamespace = CsszNamespaces.URN2;

            Irregularities = new []{"urn2:.//*/Strankovani/*"};
        }
    }
}
