/*
 * Configures the DpnZneplatniIcpe call of the IkreDpnSpravaIcpe SOAP family on CommonAllServices.
 * Only the root element and server action name differ from IkreDpnVratIcpe and IkreDpnVytvorIcpe.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnZneplatniIcpe : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnZneplatniIcpe;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnZneplatniIcpe()
        {
            SoapActionName = "IkreDpnSpravaIcpe-v" + VerzeSoap;
            NamespaceName = "IkreDpnSpravaIcpe";
            RootElementName = "IkreDpnZneplatniIcpe";
            SoapActionNameValvivexServer = "DpnZneplatniIcpe";
            // This uses the same Ico path as the other IkreDpnSpravaIcpe consumers, so the three
            // must be changed together if the PZS layout changes.
            IcpeXPath = ".//*/PZS/Ico";
        }
    }
}
