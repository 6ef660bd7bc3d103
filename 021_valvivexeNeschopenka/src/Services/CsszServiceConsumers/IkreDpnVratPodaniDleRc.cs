/*
 * Configures the DpnVratPodaniDleRc call on CommonAllServices. It uses the shared
 * IkreDpnVratPodani action and namespace, and RootElementName distinguishes it from the other
 * Podani lookups.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratPodaniDleRc : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratPodaniDleRc;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratPodaniDleRc()
        {
            SoapActionName = "IkreDpnVratPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratPodani";
            RootElementName = "IkreDpnVratPodaniDleRc";
            SoapActionNameValvivexServer = "DpnVratPodaniDleRc";
            // The flag is cleared in the constructor, and this class has no GetContract override
            // that would set it again.
            PutSignature = false;
        }
    }
}
