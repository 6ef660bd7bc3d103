/*
 * Configures the DpnVratDetailPodani call on CommonAllServices. It shares the IkreDpnVratPodani
 * action and namespace with other consumers and differs from them by root element.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratDetailPodani : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratDetailPodani;

        /// <summary>
        /// Unlike its IkreDpnVratPodani siblings, this consumer leaves PutSignature at its
        /// inherited value.
        /// </summary>
        public IkreDpnVratDetailPodani()
        {
            SoapActionName = "IkreDpnVratPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratPodani";
            RootElementName = "IkreDpnVratDetailPodani";
            SoapActionNameValvivexServer = "DpnVratDetailPodani";
        }
    }
}
