/*
 * Configures the DpnVratPodaniDleIcpe call on CommonAllServices. It shares the IkreDpnVratPodani
 * action and namespace with the other Podani lookups, and RootElementName selects this one.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratPodaniDleIcpe : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratPodaniDleIcpe;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratPodaniDleIcpe()
        {
            SoapActionName = "IkreDpnVratPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratPodani";
            RootElementName = "IkreDpnVratPodaniDleIcpe";
            SoapActionNameValvivexServer = "DpnVratPodaniDleIcpe";
            // The flag is cleared here, whereas IkreDpnVratDetailPodani, on the same action,
            // leaves it inherited and the IkreDpnPripravPodani consumers take it from GetContract.
            PutSignature = false;
        }
    }
}
