/*
 * Configures the DpnVratPripadDleCislaRozhodnuti call on CommonAllServices. It shares the
 * IkreDpnVratPripady action and namespace with the other case lookups, and the root element
 * selects this one.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratPripadDleCislaRozhodnuti : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratPripadDleCislaRozhodnuti;

        public IkreDpnVratPripadDleCislaRozhodnuti()
        {
            SoapActionName = "IkreDpnVratPripady-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratPripady";
            RootElementName = "IkreDpnVratPripadDleCislaRozhodnuti";
            SoapActionNameValvivexServer = "DpnVratPripadDleCislaRozhodnuti";
            // The signature flag starts false, and no GetContract override here changes it.
            PutSignature = false;
        }
    }
}
