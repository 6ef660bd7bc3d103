/*
 * Configures the IkreNpVratPodaniDleRc request under the IkreNpVratPodani action and the URN2
 * namespace.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpVratPodaniDleRc : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpVratPodaniDleRc;

        public IkreNpVratPodaniDleRc() : base()
        {
            SoapActionName = "IkreNpVratPodani-v" + VerzeSoap;
            
            NamespaceName = "IkreNpVratPodani";

            RootElementName = "IkreNpVratPodaniDleRc";

            SoapActionNameValvivexServer = "NpVratDetailPodaniDleRc";

            DefaultServiceNamespace = CsszNamespaces.URN2;

            // Signing is switched off in the constructor, whereas the DleIcpe and DleCisla
            // consumers leave the inherited value untouched.
            PutSignature = false;

            Irregularities = new []{"urn2:.//*/Strankovani/*"};
        }
    }
}
