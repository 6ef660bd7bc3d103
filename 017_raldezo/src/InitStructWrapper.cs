/*
 * Exposes an init XML element through IInitStruct. Each property is read on demand from the child
 * element of the same name, with no caching, so changes to the element show up on the next read.
 * Text values are trimmed and are null when the child element is missing. Modules and Products are
 * rebuilt on every access, and each Products entry is checked to be a GUID. ServerName and
 * ServerPort fall back to PcdrProductFamilyResolver when they are left blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using raldezo.PCDR;

namespace raldezo
{
    internal class InitStructWrapper : IInitStruct
    {
        private XmlElement xmlElement;

        public InitStructWrapper(XmlElement xmlElement)
        {
            this.xmlElement = xmlElement;
        }

        public string AisType
        {
            get
            {
                var node = this.xmlElement.SelectSingleNode("AisType");
                // A missing element gives null, while an empty element gives an empty string, not
                // null.
                return node?.InnerText?.Trim();
            }
        }

        public string AisUrl
        {
            get
            {
                var node = this.xmlElement.SelectSingleNode("AisUrl");
                return node?.InnerText?.Trim();
            }
        }

        public string Certificate
        {
            get
            {
                var node = this.xmlElement.SelectSingleNode("Certificate");
                return node?.InnerText?.Trim();
            }
        }

        public string ConnectionString
        {
            get
            {
                var node = this.xmlElement.SelectSingleNode("ConnectionString");
                return node?.InnerText?.Trim();
            }
        }

        public string G2SharedFolderRootDir
        {
            get
            {
                var node = this.xmlElement.SelectSingleNode("G2SharedFolderRootDir");
                return node?.InnerText?.Trim();
            }
        }

        public string Key
        {
            get
            {
                var node = this.xmlElement.SelectSingleNode("Key");
                return node?.InnerText?.Trim();
            }
        }

        public IInitModule[] Modules
        {
            get
            {
                var queue = new Queue<ModuleWrapper>();
                // Creates one ModuleWrapper per Modules/Module element, in document order; if
                // there is no Modules element, the result is an empty array.
                foreach (XmlElement xelModule in this.xmlElement.SelectNodes("Modules/Module"))
                {
                    queue.Enqueue(new ModuleWrapper(xelModule));
                }

                // Each access builds and returns a new array.
                return queue.ToArray<IInitModule>();
            }
        }

        public int? NetType
        {
            get
            {
                var value = default(int?);

                var node = this.xmlElement.SelectSingleNode("NetType");
                var nodeText = node?.InnerText?.Trim();

                // Missing, blank or non-numeric text, such as "12a" or the out-of-range
                // "2147483648", gives null instead of throwing.
                if (!string.IsNullOrWhiteSpace(nodeText) && int.TryParse(nodeText, out var netType))
                {
                    value = netType;
                }

                return value;
            }
        }

        public string[] Products
        {
            get
            {
                var queue = new Queue<string>();
                foreach (XmlNode xnProduct in this.xmlElement.SelectNodes("Products/Product"))
                {
                    var productCode = xnProduct.InnerText.Trim();
                    // Only the format is checked. The trimmed original text is what gets returned,
                    // not a normalized GUID string.
                    var productCodeGuid = Guid.TryParse(productCode, out var _);
                    if (productCodeGuid == false)
                    {
                        // A single bad entry, including an empty Product element, makes the whole
                        // property throw. The message includes the full XML of the element.
                        throw new ArgumentException($"Productcode je ve špatném formátu: {productCode}|{this.xmlElement.OuterXml}", "Products/Product");
                    }

                    queue.Enqueue(productCode);
                }

                return queue.ToArray();
            }
        }

        public string Serial
        {
            get
            {
                var node = this.xmlElement.SelectSingleNode("Serial");
                return node?.InnerText?.Trim();
            }
        }

        public string ServerName
        {
            get
            {
                var xnServerName = this.xmlElement.SelectSingleNode("ServerName");
                var serverName = xnServerName?.InnerText?.Trim();

                // The fallback applies only when AisType equals this value exactly
                // (case-sensitive, after trimming) and NetType parses. Otherwise the blank name is
                // returned as read, which may be null or empty.
                if (string.IsNullOrWhiteSpace(serverName) && "PCDOKTOR".Equals(this.AisType))
                {
                    if (this.NetType != null)
                    {
                        serverName = PcdrProductFamilyResolver.ResolveServerName(
                            this.NetType.Value);
                    }
                }

                return serverName;
            }
        }

        public string ServerPort
        {
            get
            {
                var xnServerPort = this.xmlElement.SelectSingleNode("ServerPort");
                var serverPort = xnServerPort?.InnerText?.Trim();

                // Unlike ServerName, any blank or missing port is replaced by the resolver's port,
                // whatever the AisType.
                if (string.IsNullOrWhiteSpace(serverPort))
                {
                    serverPort = PcdrProductFamilyResolver.ResolveServerPort();
                }

                return serverPort;
            }
        }
    }
}
