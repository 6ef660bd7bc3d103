/*
 * Configures the DpnVratCiziPripadDleCislaRozhodnuti call on CommonAllServices. It is one of
 * several consumers sharing the IkreDpnVratPripady action and namespace, and only the root element
 * name tells them apart.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratCiziPripadDleCislaRozhodnuti : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratCiziPripadDleCislaRozhodnuti;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratCiziPripadDleCislaRozhodnuti()
        {
            SoapActionName = "IkreDpnVratPripady-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratPripady";
            RootElementName = "IkreDpnVratCiziPripadDleCislaRozhodnuti";
            SoapActionNameValvivexServer = "DpnVratCiziPripadDleCislaRozhodnuti";
            // The signature flag starts false for this consumer. The IkreDpnPripravPodani
            // consumers, by contrast, set it from the argument to GetContract.
            PutSignature = false;
        }
    }
}
