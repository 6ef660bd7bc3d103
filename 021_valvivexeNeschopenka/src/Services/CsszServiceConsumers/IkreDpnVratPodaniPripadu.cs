/*
 * Configures the DpnVratPodaniPripadu call on CommonAllServices. It is one of the consumers on the
 * shared IkreDpnVratPodani action and namespace, and only its root element and server action name
 * differ.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratPodaniPripadu : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratPodaniPripadu;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratPodaniPripadu()
        {
            SoapActionName = "IkreDpnVratPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratPodani";
            RootElementName = "IkreDpnVratPodaniPripadu";
            SoapActionNameValvivexServer = "DpnVratPodaniPripadu";
            // The signature flag starts false here, matching the other Podani lookups except
            // IkreDpnVratDetailPodani, which leaves it inherited.
            PutSignature = false;
        }
    }
}
