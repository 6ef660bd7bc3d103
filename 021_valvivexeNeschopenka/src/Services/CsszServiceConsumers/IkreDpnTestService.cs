using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    /// <summary>
    /// Třída pro Test služby. Musí být stejná jako její název v exe souboru! Tímto je určena její
    /// jednoznačná identifikovatelnost. 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnTestService : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnTestService;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload
        /// </summary>
        public IkreDpnTestService()
        {
            SoapActionName = "IkreDpnTestService-v" + VerzeSoap;
            NamespaceName = "IkreDpnTestService";
            RootElementName = "IkreDpnTestService";
            SoapActionNameValvivexServer = "DpnTestService";
        }

        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;
            return this;
        }
    }
}
