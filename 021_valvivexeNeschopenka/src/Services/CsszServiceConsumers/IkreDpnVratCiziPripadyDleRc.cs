using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    /// <summary>
    /// Třída pro vrácení informací o pojištěnci. Musí být stejná jako její název v exe souboru! Tímto je určena její
    /// jednoznačná identifikovatelnost. Po virtualizaci toto není možné.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratCiziPripadyDleRc : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratCiziPripadyDleRc;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratCiziPripadyDleRc()
        {
            SoapActionName = "IkreDpnVratPripady-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratPripady";
            RootElementName = "IkreDpnVratCiziPripadyDleRc";
            SoapActionNameValvivexServer = "DpnVratCiziPripadyDleRc";
            PutSignature = false;
        }
    }
}
