// Built once, here: 021 (valvivex.eNeschopenka, which references this part) and 020 use this copy.
using System;

using valvivex.interaction.logger;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    /// <summary>
    /// Reads AIS settings from an initialize XML element. The required values AisDbid, Manifest,
    /// NetType, AisType and AisUrl throw ArgumentException when missing or malformed. ServerName
    /// and ServerPort only log a warning and return null. The TryGet methods return false with a
    /// default value instead of throwing. ServerName, ServerPort, NetType, AisDbid and the dentist
    /// values are direct children of the element, while AIS data sits under aisDb.
    /// </summary>
    [ComVisible(false)]
    public class InitializeDocW : IServerIDInitializeDoc
    {
        //Natavme si vstupní element do metody
        System.Xml.XmlElement element { get; set; }

        /// <summary>
        /// Text with surrounding spaces parses after trimming; an empty or non-GUID value throws.
        /// </summary>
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

        /// <summary>
        /// Returns the aisDb child itself, the node under which aisType, aisUrl, deploy and schemas
        /// are looked up.
        /// </summary>
        public System.Xml.XmlElement Manifest
        {
            get
            {
                if (this.element.SelectSingleNode("aisDb") is System.Xml.XmlElement Result)
                    return Result;
                else
                    throw new ArgumentException("V initializeDoc není uveden Manifest, tedy element aisDb");
            }
        }

        public string NetType
        {
            get
            {
                if (this.TryGetNetType(out var Result))
                {
                    return Result;
                }
                else
                    throw new ArgumentException("V initializeDoc není uveden NetType nebo je špatně naformátovaný");
            }
        }

        /// <summary>
        /// A missing or blank ServerName yields null after a warning rather than an exception, so
        /// callers must expect null.
        /// </summary>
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

        /// <summary>
        /// Throws when aisDb/aisType is missing or blank, so TryGetEneschopenkaEnable with its
        /// default argument fails the same way on such a document.
        /// </summary>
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

        public override string ToString()
        {
            // Evaluates the throwing getters AisDbid, NetType and Manifest, so formatting an
            // incomplete document throws ArgumentException instead of printing blanks.
            return string.Format("InitializeDocW|{0}|{1}|{2}|{3}|{4}", this.AisDbid, this.NetType, this.ServerName, this.ServerPort, this.Manifest.ToString());
        }

        /// <summary>
        /// Whitespace-only text and unparseable text both give false with Guid.Empty; when parsing
        /// succeeds, the parsed value stays in aisDbId.
        /// </summary>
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

        /// <summary>
        /// Returns the trimmed text; blank or missing gives null and false.
        /// </summary>
        public bool TryGetDentistConnectionString(out string result)
        {
            bool toReturn;
            if (this.element.SelectSingleNode("DentistConnectionString") is System.Xml.XmlNode ConsumerIDInitializeDocStringValue && !string.IsNullOrWhiteSpace(ConsumerIDInitializeDocStringValue.InnerText))
            {
                result = ConsumerIDInitializeDocStringValue.InnerText.Trim();
                toReturn = true;
            }
            else
            {
                result = null;
                toReturn = false;
            }
            return toReturn;
        }

        /// <summary>
        /// A failed parse leaves result as Guid.Empty, as Guid.TryParse sets it.
        /// </summary>
        public bool TryGetDentistGuidZZ(out System.Guid result)
        {
            bool toReturn;
            if (this.element.SelectSingleNode("DentistGuidZZ") is System.Xml.XmlNode DentistGuidZZStringValue && !string.IsNullOrWhiteSpace(DentistGuidZZStringValue.InnerText))
            {
                toReturn = System.Guid.TryParse(DentistGuidZZStringValue.InnerText, out result);
            }
            else
            {
                result = System.Guid.Empty;
                toReturn = false;
            }
            return toReturn;
        }

        /// <summary>
        /// Cache for TryGetEneschopenkaEnable; it stays null until a call with testAtAisType true
        /// has computed a value.
        /// </summary>
        private bool? tryGetEneschopenkaEnable = null;

        /// <summary>
        /// Pokud testAtAisType = true, výsledek metody se uloží pro další volání.
        /// </summary>
        public bool TryGetEneschopenkaEnable(bool testAtAisType = true)
        {
            // A cached value is returned whatever testAtAisType is on this call.
            if (tryGetEneschopenkaEnable.HasValue) return tryGetEneschopenkaEnable.Value;
            var result = false;
            // The AIS type of the module's core is the one of its initialize document, this one (021's ModulCore.AisType reads it).
            if (testAtAisType)
                if (AisType == "GALNOBEX"
                    || AisType == "AMICUS"
                    || AisType == "CLINICOM"
                    || AisType == null
                )
                {
                    // For the listed AIS types, false is cached and returned without looking at
                    // the licence data.
                    if (testAtAisType) tryGetEneschopenkaEnable = result;
                    return result;
                }
            const string s = "8FE2C676-72E8-4024-9066-710FE32112E8";
            const int ed = 20191101;
            // The doubled braces in the interpolated string produce literal braces, so productCode
            // is matched against s wrapped in {…}, and the ls attribute of that product's s
            // element is read.
            var xPath_GetLa = $"aisDb/deploy/product[@productCode='{{{s}}}']/s/@ls";
            System.Xml.XmlNode t = this.element.SelectSingleNode(xPath_GetLa);
            string la;
            var licenceDate = 0;
            if (t != null && !string.IsNullOrWhiteSpace(t.InnerText))
            {
                la = t.InnerText;
                // The first eight characters are parsed as an integer. Non-numeric text leaves
                // licenceDate at 0, and text shorter than eight characters makes Substring throw
                // ArgumentOutOfRangeException.
                int.TryParse(la.Substring(0, 8), out licenceDate);
            }
            else
                la = "";
            // When the product's attribute is present, the eneschopenka schema must also exist.
            // Without the attribute, result is true but licenceDate is still 0.
            if (la != "")
            {
                xPath_GetLa = "aisDb/schemas/schema[@name='eneschopenka']";
                t = this.element.SelectSingleNode(xPath_GetLa);
                result = t != null;
            }
            else result = true;
            // Only a call with testAtAisType true stores the outcome; otherwise the cache keeps
            // its previous value.
            tryGetEneschopenkaEnable = testAtAisType ? result && licenceDate > ed : tryGetEneschopenkaEnable;
            // Both conditions are needed. A present schema with licenceDate 0 (attribute missing
            // or not numeric) returns false, and so does any number at or below ed; only a number
            // above ed together with result true returns true.
            return result && licenceDate > ed;
        }

        /// <summary>
        /// version is 0 whenever false is returned, including when the value attribute is present
        /// but is not an integer.
        /// </summary>
        public bool TryGetEneschopenkaVersion(out int version)
        {
            version = 0;
            var xPath = "aisDb/schemas/schema[@name='eneschopenka']/manifestEntry/@value";
            System.Xml.XmlNode t = this.element.SelectSingleNode(xPath);
            return t != null && !string.IsNullOrWhiteSpace(t.InnerText) && int.TryParse(t.InnerText, out version);
        }

        /// <summary>
        /// Missing or whitespace-only aisDb/aisType gives false with string.Empty rather than null,
        /// unlike the readers of direct child elements.
        /// </summary>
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

        /// <summary>
        /// The text must parse as an integer, but the trimmed string is what is returned: " 7 "
        /// gives "7", while "abc" gives null and false.
        /// </summary>
        public bool TryGetNetType(out string result)
        {
            bool toReturn;
            if (this.element.SelectSingleNode("NetType") is System.Xml.XmlNode ModulCoreStringValue && !string.IsNullOrWhiteSpace(ModulCoreStringValue.InnerText) && int.TryParse(ModulCoreStringValue.InnerText.Trim(), out var NetTypeTest))
            {
                result = ModulCoreStringValue.InnerText.Trim();
                toReturn = true;
            }
            else
            {
                result = null;
                toReturn = false;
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

        /// <summary>
        /// Reads the nested path asw/serial and returns it trimmed, or null and false when it is
        /// missing or blank.
        /// </summary>
        public bool TryGetSerial(out string result)
        {
            bool toReturn;
            if (this.element.SelectSingleNode("asw/serial") is System.Xml.XmlNode SerialStringValue && !string.IsNullOrWhiteSpace(SerialStringValue.InnerText))
            {
                result = SerialStringValue.InnerText.Trim();
                toReturn = true;
            }
            else
            {
                result = null;
                toReturn = false;
            }
            return toReturn;
        }

        /// <summary>
        /// Follows the same rules as TryGetServerName: trimmed text, or null and false when missing
        /// or blank.
        /// </summary>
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
