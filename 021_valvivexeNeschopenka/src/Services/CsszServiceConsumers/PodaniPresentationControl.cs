/*
 * Holds the controls and body XPath that a filing consumer hands to the UI. Through ModifiedData,
 * an event subscriber may replace the XML or the XPath before they are used.
 */
using System;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Xml;

namespace valvivex.eNeschopenka.Services.CsszServiceConsumers
{
    [ComVisible(false)]
    public class PodaniPresentationControl : IConsumerContractPresentation, IDisposable
    {
        /// <summary>
        /// Event neni treba volat/vyuzivat
        /// </summary>
        public virtual event EventHandler<ModifiedDataEvent> OnModifiedData;

        /// <summary>
        /// Vychozi hodnota "Envelope/Body/NazevXml"
        /// </summary>
        public string DataXPath { get; set; }

        /// <inheritdoc />
        public UserControl PreviewControl { get; set; }

        /// <inheritdoc />
        public UserControl PrintControl
        {
            // Falls back to PreviewControl while no separate print control is assigned; setting
            // null restores that fallback.
            get => printControl ?? PreviewControl;
            set => printControl = value;
        }

        private UserControl printControl { get; set; }

        /// <inheritdoc />
        public bool Disposing { get; private set; }

        /// <inheritdoc />
        public void Dispose()
        {
            // Repeated calls return at once. The controls are only released as references, not
            // disposed.
            if (Disposing)
            {
                return;
            }

            Disposing = true;

            PrintControl = null;
            PreviewControl = null;
        }

        public virtual XmlDocument ModifiedData(XmlDocument xmlDoc, ref string dataXPath)
        {
            var e = new ModifiedDataEvent(ref xmlDoc, ref dataXPath);

            // With no subscriber, both the document and the ref path come back unchanged.
            if (OnModifiedData != null)
            {
                OnModifiedData?.Invoke(this, e);

                // A null from the handler keeps the incoming path, and the DataXPath property is
                // used only when both are null. For example, a handler value of null and an
                // argument of null, with the property set to
                // "Envelope/Body/IkreNpPripravPodaniPdp", give that property value.
                dataXPath = e.DataXPath ?? dataXPath ?? DataXPath;
                xmlDoc = e.Xml ?? xmlDoc;
            }
            return xmlDoc;
        }
    }
}
