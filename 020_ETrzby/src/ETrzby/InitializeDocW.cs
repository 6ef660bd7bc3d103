/*
 * Reads the initialize document that the host hands to Initialize: the server name, the AIS type and URL
 * (aisDb/aisType, aisDb/aisUrl) and the licence serial (asw/serial).
 */
using System;
using System.Xml;

namespace ETrzby
{
    internal class InitializeDocW
    {
        private readonly XmlElement element;

        public InitializeDocW(XmlElement initializeDoc)
        {
            this.element = initializeDoc ?? throw new ArgumentNullException(nameof(initializeDoc));
        }

        public string ServerName => GetRequired("ServerName");

        public string AisType => GetRequired("aisDb/aisType");

        public string AisUrl => GetRequired("aisDb/aisUrl");

        public bool TryGetSerial(out string serial) => TryGet("asw/serial", out serial);

        private string GetRequired(string xPath)
        {
            if (TryGet(xPath, out string value))
                return value;
            throw new ArgumentException(string.Format("V initializeDoc není uveden {0}", xPath));
        }

        private bool TryGet(string xPath, out string value)
        {
            value = element.SelectSingleNode(xPath)?.InnerText?.Trim();
            if (string.IsNullOrEmpty(value))
            {
                value = null;
                return false;
            }
            return true;
        }
    }
}
