/*
 * Configures the IkreNpVratNeukonceneNpDleRc request with the URN2 service namespace.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.SoapServiceClients;


namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    class IkreNpVratNeukonceneNpDleRc : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreNpVratNeukonceneNpDleRc;

        public IkreNpVratNeukonceneNpDleRc() : base()
        {
            // Same action and namespace as IkreNpVratNeukonceneNpDleCislaRozhodnuti;
            // RootElementName and the server action name differ.
            SoapActionName = "IkreNpVratNeukonceneNp-v" + VerzeSoap;
            
            NamespaceName = "IkreNpVratNeukonceneNp";

            RootElementName = "IkreNpVratNeukonceneNpDleRc";

            SoapActionNameValvivexServer = "NpVratNeukonceneNpDleRc";

            DefaultServiceNamespace = CsszNamespaces.URN2;
        }
    }
}
