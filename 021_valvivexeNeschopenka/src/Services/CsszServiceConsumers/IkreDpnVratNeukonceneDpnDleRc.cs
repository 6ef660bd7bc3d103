/*
 * Configures the DpnVratNeukonceneDpnDleRc call on CommonAllServices. It shares the
 * IkreDpnVratNeukonceneDpn action and namespace with the DleCislaRozhodnuti variant, and the root
 * element tells them apart.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratNeukonceneDpnDleRc : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratNeukonceneDpnDleRc;

        /// <summary>
        /// No signature flag or print settings are set here, so the inherited values apply.
        /// </summary>
        public IkreDpnVratNeukonceneDpnDleRc()
        {
            SoapActionName = "IkreDpnVratNeukonceneDpn-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratNeukonceneDpn";
            RootElementName = "IkreDpnVratNeukonceneDpnDleRc";
            SoapActionNameValvivexServer = "DpnVratNeukonceneDpnDleRc";
        }
    }
}
