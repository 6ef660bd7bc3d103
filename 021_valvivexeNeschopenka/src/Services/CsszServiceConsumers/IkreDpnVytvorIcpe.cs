/*
 * Configures the DpnVytvorIcpe call of the IkreDpnSpravaIcpe SOAP family on CommonAllServices. It
 * shares that action and namespace with IkreDpnVratIcpe and IkreDpnZneplatniIcpe.
 */
using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVytvorIcpe : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVytvorIcpe;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVytvorIcpe()
        {
            SoapActionName = "IkreDpnSpravaIcpe-v" + VerzeSoap;
            NamespaceName = "IkreDpnSpravaIcpe";
            RootElementName = "IkreDpnVytvorIcpe";
            SoapActionNameValvivexServer = "DpnVytvorIcpe";
            // This is the same path as in the other two IkreDpnSpravaIcpe consumers. It matches
            // Ico under a PZS that is a child of any descendant of the context node.
            IcpeXPath = ".//*/PZS/Ico";
        }
    }
}
