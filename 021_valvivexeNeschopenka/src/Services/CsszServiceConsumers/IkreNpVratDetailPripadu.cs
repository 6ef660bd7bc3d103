/*
 * Sets up the consumer for IkreNpVratDetailPripadu requests. These use the same IkreNpVratPodani
 * action and namespace as IkreNpVratDetailPodani and differ only in the root element and the
 * server action name.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpVratDetailPripadu : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpVratDetailPripadu;

        public IkreNpVratDetailPripadu() : base()
        {
            SoapActionName = "IkreNpVratPodani-v" + VerzeSoap;
            
            NamespaceName = "IkreNpVratPodani";

            RootElementName = "IkreNpVratDetailPripadu";

            SoapActionNameValvivexServer = "NpVratDetailPripadu";

            DefaultServiceNamespace = CsszNamespaces.URN2;
        }
    }
}
