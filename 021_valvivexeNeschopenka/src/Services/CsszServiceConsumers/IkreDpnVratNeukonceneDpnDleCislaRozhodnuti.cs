/*
 * Configures the DpnVratNeukonceneDpnDleCislaRozhodnuti call on CommonAllServices. It shares the
 * IkreDpnVratNeukonceneDpn action and namespace with the DleRc variant, and RootElementName is
 * what distinguishes the two.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratNeukonceneDpnDleCislaRozhodnuti : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratNeukonceneDpnDleCislaRozhodnuti;

        public IkreDpnVratNeukonceneDpnDleCislaRozhodnuti()
        {
            // The action is the family name plus -v and VerzeSoap, so it changes with that version
            // value.
            SoapActionName = "IkreDpnVratNeukonceneDpn-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratNeukonceneDpn";
            RootElementName = "IkreDpnVratNeukonceneDpnDleCislaRozhodnuti";
            SoapActionNameValvivexServer = "DpnVratNeukonceneDpnDleCislaRozhodnuti";
        }
    }
}
