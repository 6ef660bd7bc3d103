using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    /// <summary>
    /// Třída pro vrácení informací o pojištěnci. Musí být stejná jako její název v exe souboru! Tímto je určena její
    /// jednoznačná identifikovatelnost. Po virtualizaci toto není možné.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratAdresuPojistence : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratAdresuPojistence;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload
        /// </summary>
        public IkreDpnVratAdresuPojistence()
        {
            SoapActionName = "IkreDpnVratAdresuPojistence-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratAdresuPojistence";
            RootElementName = "IkreDpnVratAdresuPojistence";
            SoapActionNameValvivexServer = "DpnVratAdresuPojistence";
        }
    }
}
