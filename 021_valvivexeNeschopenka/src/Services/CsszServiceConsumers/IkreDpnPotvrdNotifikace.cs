/*
 * Consumer for confirming a notification: it fixes ID and, in its constructor, the shared
 * IkreDpnNotifikace SOAP action and namespace, its own root element and an explicit server action
 * name, keeping every other base default.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using valvivex.eNeschopenka.UI;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    /// <summary>
    /// Potvrzení notifikace
    /// </summary>
    [ComVisible(false)]
    class IkreDpnPotvrdNotifikace : CommonAllServices, valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient
    {
        public override CsszFunctionID ID
        {
            get => CsszFunctionID.IkreDpnPotvrdNotifikace;
        }

        public IkreDpnPotvrdNotifikace() : base()
        {
            // Action and namespace use the shared IkreDpnNotifikace name, not the root element
            // name.
            SoapActionName = "IkreDpnNotifikace-v" + VerzeSoap;
            NamespaceName = "IkreDpnNotifikace";
            RootElementName = "IkreDpnPotvrdNotifikace";
            SoapActionNameValvivexServer = "DpnPotvrdNotifikace";

        }

    }
}
