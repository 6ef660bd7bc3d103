/*
 * Configures a consumer for IkreNpVratDetailPodani requests. The constructor sets only the action,
 * namespace, root element, server action name and the URN2 service namespace, adding no printer,
 * protocol or presentation settings.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpVratDetailPodani : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpVratDetailPodani;

        public IkreNpVratDetailPodani() : base()
        {
            SoapActionName = "IkreNpVratPodani-v" + VerzeSoap;
            
            NamespaceName = "IkreNpVratPodani";

            RootElementName = "IkreNpVratDetailPodani";

            SoapActionNameValvivexServer = "NpVratDetailPodani";

            DefaultServiceNamespace = CsszNamespaces.URN2;
        }
    }
}
