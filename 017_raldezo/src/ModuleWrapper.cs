/*
 * Presents a module description held in an XML element as IInitModule, reading the ModuleName and
 * Version child elements afresh on every property access.
 */
using System;
using System.Xml;
using VALVIVEX.Tools.Alcatraz;

namespace raldezo
{
    /// <summary>
    /// враппер для IInitModule
    /// </summary>
    internal class ModuleWrapper : IInitModule
    {
        private XmlElement xmlElement;
        
        public ModuleWrapper(XmlElement moduleElement)
        {
            this.xmlElement = moduleElement;
        }

        public string ModuleName
        {
            get {
                // Trimmed text of the first ModuleName child; null when the child is missing or
                // has no text.
                XmlNode xmlNodeUserId = xmlElement.SelectSingleNode("ModuleName/text()");
                if (xmlNodeUserId == null)
                {
                    return null;
                }

                return xmlNodeUserId.Value.Trim();
            }
        }

        
        public int Version
        {
            get
            {
                // Missing or non-integer text, such as "2.0", is traced and read as version 1,
                // while "  3 " parses as 3 after trimming.
                XmlNode xmlVersionIdAtt = this.xmlElement.SelectSingleNode("Version/text()");
                string versionText = xmlVersionIdAtt != null ? xmlVersionIdAtt.Value.Trim() : null;
                int version;
                if (!int.TryParse(versionText, out version))
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("Module-version je ve špatném formátu: {0}|{1}", versionText, this.xmlElement.OuterXml));
                    version = 1;
                }
                return version;
            }
        }
    }
}
