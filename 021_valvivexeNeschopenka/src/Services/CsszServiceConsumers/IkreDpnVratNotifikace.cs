/*
 * Configures the DpnVratNotifikace call of the IkreDpnNotifikace SOAP family on CommonAllServices.
 * It sets only the action, namespace, root element and server action names.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratNotifikace : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratNotifikace;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratNotifikace()
        {
            // The action is IkreDpnNotifikace-v plus VerzeSoap. PutSignature and the print
            // settings are left at their inherited values, since this class sets neither.
            SoapActionName = "IkreDpnNotifikace-v" + VerzeSoap;
            NamespaceName = "IkreDpnNotifikace";
            RootElementName = "IkreDpnVratNotifikace";
            SoapActionNameValvivexServer = "DpnVratNotifikace";
        }
    }
}
