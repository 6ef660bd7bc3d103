/*
 * Configures the IkreNpVratNeukonceneNpDleCislaRozhodnuti request with the URN2 service namespace.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpVratNeukonceneNpDleCislaRozhodnuti : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpVratNeukonceneNpDleCislaRozhodnuti;

        public IkreNpVratNeukonceneNpDleCislaRozhodnuti() : base()
        {
            // The action and namespace are shared with IkreNpVratNeukonceneNpDleRc; only the root
            // element and server action name tell the two apart.
            SoapActionName = "IkreNpVratNeukonceneNp-v" + VerzeSoap;
            
            NamespaceName = "IkreNpVratNeukonceneNp";

            RootElementName = "IkreNpVratNeukonceneNpDleCislaRozhodnuti";

            SoapActionNameValvivexServer = "NpVratNeukonceneNpDleCislaRozhodnuti";
            
            DefaultServiceNamespace = CsszNamespaces.URN2;
        }
    }
}
