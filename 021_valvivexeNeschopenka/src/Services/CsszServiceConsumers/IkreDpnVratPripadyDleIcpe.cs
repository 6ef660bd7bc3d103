/*
 * Configures the DpnVratPripadyDleIcpe call on CommonAllServices. It uses the shared
 * IkreDpnVratPripady action and namespace, and RootElementName tells it apart from the lookups by
 * decision number or by Rc.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratPripadyDleIcpe : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratPripadyDleIcpe;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratPripadyDleIcpe()
        {
            SoapActionName = "IkreDpnVratPripady-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratPripady";
            RootElementName = "IkreDpnVratPripadyDleIcpe";
            SoapActionNameValvivexServer = "DpnVratPripadyDleIcpe";
            // The signature flag is cleared in the constructor, as in the other IkreDpnVratPripady
            // consumers, and this class provides no override that sets it again.
            PutSignature = false;
        }
    }
}
