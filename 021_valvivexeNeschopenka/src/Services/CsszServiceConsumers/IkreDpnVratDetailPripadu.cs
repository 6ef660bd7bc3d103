using System.Printing;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using ISoapConsumerClient = valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    /// <summary>
    /// Třída pro vrácení detailu případu. Musí být stejná jako její název v exe souboru! Tímto je určena její
    /// jednoznačná identifikovatelnost. Po virtualizaci toto není možné.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class IkreDpnVratDetailPripadu : CommonAllServices, ISoapConsumerClient
    {
        public override CsszFunctionID ID => CsszFunctionID.IkreDpnVratDetailPripadu;

        /// <summary>
        /// Konstruktor. Nastavuje SoapAction, Payload a některé továrenské vlastnosti
        /// </summary>
        public IkreDpnVratDetailPripadu()
        {
            SoapActionName = "IkreDpnVratDetailPripadu-v" + VerzeSoap;
            NamespaceName = "IkreDpnVratDetailPripadu";
            RootElementName = "IkreDpnVratDetailPripadu";
            SoapActionNameValvivexServer = "DpnVratDetailPripadu";
            PutSignature = false;
        }
    }
}
