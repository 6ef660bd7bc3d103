// Copied from 021 (valvivex.eNeschopenka.InitializeDocW) with the members that 023's ModulCore reads.
using System;

using valvivex.interaction.logger;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    [ComVisible(false)]
    public class InitializeDocW : IServerIDInitializeDoc
    {
        //Natavme si vstupní element do metody
        System.Xml.XmlElement element { get; set; }

        public System.Guid AisDbid
        {
            get
            {
                if (this.TryGetAisDbid(out var Result))
                {
                    return Result;
                }
                else
                    throw new ArgumentException("V initializeDoc není uveden AisDbid nebo je špatně naformátovaný");
            }
        }

        public string ServerName
        {
            get
            {
                if (!this.TryGetServerName(out var Result))
                {
                    Logger.Warning(new LoggerParams("InitializeDocW", $"V initializeDoc není uveden ServerName nebo je špatně naformátovaný"));
                }
                return Result;
            }
        }

        public string ServerPort
        {
            get
            {
                if (!this.TryGetServerPort(out var Result))
                {
                    Logger.Warning(new LoggerParams("InitializeDocW", $"V initializeDoc není uveden ServerPort nebo je špatně naformátovaný"));
                }
                return Result;
            }
        }

        public string AisType
        {
            get
            {
                if (this.TryGetAisType(out var Result))
                {
                    return Result;
                }
                else
                    throw new ArgumentException(string.Format("V initializeDoc není uveden {0}", "AisType"));
            }
        }

        public string AisUrl
        {
            get
            {
                if (this.TryGetAisUrl(out var Result))
                {
                    return Result;
                }
                else
                    throw new ArgumentException(string.Format("V initializeDoc není uveden {0}", "AisUrl"));
            }
        }

        //Konstruktor vyžaduje element k inicializaci
        public InitializeDocW(System.Xml.XmlElement initializeDoc)
        {
            this.element = initializeDoc;
        }

        public bool TryGetAisDbid(out System.Guid aisDbId)
        {
            bool toReturn = true;
            if (this.element.SelectSingleNode("AisDbid") is System.Xml.XmlNode AisDbidStringValue)
            {
                if (string.IsNullOrWhiteSpace(AisDbidStringValue.InnerText) || !System.Guid.TryParse(AisDbidStringValue.InnerText.Trim(), out aisDbId))
                {
                    toReturn = false;
                    aisDbId = System.Guid.Empty;
                }
            }
            else
            {
                toReturn = false;
                aisDbId = System.Guid.Empty;
            }

            return toReturn;
        }

        public bool TryGetAisType(out string result)
        {
            var toReturn = true;
            var xPath = "aisDb/aisType";
            if (this.element.SelectSingleNode(xPath) is System.Xml.XmlNode AisTypeStringValue)
            {
                if (!string.IsNullOrWhiteSpace(AisTypeStringValue.InnerText))
                    result = AisTypeStringValue.InnerText.Trim();
                else
                {
                    toReturn = false;
                    result = string.Empty;
                }
            }
            else
            {
                toReturn = false;
                result = string.Empty;
            }
            return toReturn;
        }

        public bool TryGetAisUrl(out string result)
        {
            var toReturn = true;
            var xPath = "aisDb/aisUrl";
            if (this.element.SelectSingleNode(xPath) is System.Xml.XmlNode AisUrlStringValue)
            {
                if (!string.IsNullOrWhiteSpace(AisUrlStringValue.InnerText))
                    result = AisUrlStringValue.InnerText.Trim();
                else
                {
                    toReturn = false;
                    result = string.Empty;
                }
            }
            else
            {
                toReturn = false;
                result = string.Empty;
            }
            return toReturn;
        }

        public bool TryGetServerName(out string serverName)
        {
            bool toReturn;
            if (this.element.SelectSingleNode("ServerName") is System.Xml.XmlNode ServerNameStringValue && !string.IsNullOrWhiteSpace(ServerNameStringValue.InnerText))
            {
                toReturn = true;
                serverName = ServerNameStringValue.InnerText.Trim();
            }
            else
            {
                serverName = null;
                toReturn = false;
            }
            return toReturn;
        }

        public bool TryGetServerPort(out string result)
        {
            bool toReturn;
            if (this.element.SelectSingleNode("ServerPort") is System.Xml.XmlNode ServerPortStringValue && !string.IsNullOrWhiteSpace(ServerPortStringValue.InnerText))
            {
                result = ServerPortStringValue.InnerText.Trim();
                toReturn = true;
            }
            else
            {
                result = null;
                toReturn = false;
            }
            return toReturn;
        }
    }
}
