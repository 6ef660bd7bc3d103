/*
 * Configures the DpnVratIcpe call of the IkreDpnSpravaIcpe SOAP family on CommonAllServices. It
 * sets only its names and an XPath for the Ico element.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratIcpe : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratIcpe;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratIcpe()
        {
            SoapActionName = "IkreDpnSpravaIcpe-v" + VerzeSoap;
            NamespaceName = "IkreDpnSpravaIcpe";
            RootElementName = "IkreDpnVratIcpe";
            SoapActionNameValvivexServer = "DpnVratIcpe";
            // The path matches Ico elements under a PZS element that is itself a child of some
            // descendant of the context node.
            IcpeXPath = ".//*/PZS/Ico";
        }
    }
}
