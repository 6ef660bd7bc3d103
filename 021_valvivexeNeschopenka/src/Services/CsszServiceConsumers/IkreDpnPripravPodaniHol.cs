/*
 * Consumer that prepares the HOL submission: it fixes ID, the short name HOL, the SOAP names, a
 * protocol name and a portrait print job, and supplies a HOL preview control for the form.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.DetailPripaduDto;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.Services.CsszServiceClients;
using valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers;
using valvivex.eNeschopenka.UI;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    /// <summary>
    /// Příprava podání Hlášení ošetřujícího lékaře (HOL)
    /// </summary>
    [ComVisible(false)]
    class IkreDpnPripravPodaniHol : CommonAllServices, valvivex.eNeschopenka.Services.SoapServiceClients.ISoapConsumerClient
    {
        public override CsszFunctionID ID
        {
            get => CsszFunctionID.IkreDpnPripravPodaniHol;
        }

        /// <summary>
        /// Overriding the getter means the base exception for a missing short name never occurs
        /// here, and IsMineByShortName compares with HOL.
        /// </summary>
        public override string ShortName
        {
            get
            {
                return "HOL";
            }
        }
        public IkreDpnPripravPodaniHol() : base()
        {
            SoapActionName = "IkreDpnPripravPodani-v" + VerzeSoap;
            NamespaceName = "IkreDpnPripravPodani";
            RootElementName = "IkreDpnPripravPodaniHol";
            SoapActionNameValvivexServer = "DpnPripravPodaniHol";
            ProtokolName = "PodaniHol";
            // Protocol output follows TryGetEneschopenkaEnable on the core's InitializeXml; when
            // ComStarter.Core is null the chain yields null and the value defaults to true.
            PutProtokol = ComStarter.Core
                ?.InitializeXml.TryGetEneschopenkaEnable(true) ?? true;
            ShowWaitForm = true;
            PrinterDefault = new valvivex.eNeschopenka.Services.CsszServiceClients.CsszServiceConsumers.PrinterDefault("Hlášení ošetřujícího lékaře", System.Printing.PageOrientation.Portrait);
        }

        /// <summary>
        /// Gives the HOL preview the DataXPath Envelope/Body/IkreDpnPripravPodaniHol, the request
        /// element inside the SOAP envelope.
        /// </summary>
        protected override IConsumerContractPresentation GetPresentationControl()
        {
            return new PodaniPresentationControl
            {
                PreviewControl = new UI.Forms.DetailPodaniView.HOL(),
                DataXPath = "Envelope/Body/IkreDpnPripravPodaniHol"
            };
        }


        private void Control_OnModifiedData(object sender, ModifiedDataEvent e)
        {
        }

        /// <summary>
        /// Stores the signature requirement in PutSignature before returning this same instance, so
        /// the flag stays set for later uses of the object.
        /// </summary>
        public override ISoapConsumerContract GetContract(bool signatureRequired)
        {
            PutSignature = signatureRequired;
            return this;
        }
        /// <summary>
        /// Accepts only the HOL submission type.
        /// </summary>
        public override bool IsMine(CsszTypPodani typPodani)
        {
            return typPodani == CsszTypPodani.HOL;
        }
        public override bool IsMineByShortName(
            string shortName)
        {
            return shortName == this.ShortName;
        }
    }
}
