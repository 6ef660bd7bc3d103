using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace cgmbackup
{
    /// <summary>
    /// A loaded backup manifest: the databases it names and the AIS each belongs to.
    /// </summary>
    public class ManifestDocument : IManifestDocument
    {
        public ManifestDocument(XmlDocument doc)
        {
            Doc = doc ?? throw new ArgumentNullException("doc");
        }

        public XmlDocument Doc { get; }

        public IEnumerable<string> DbNames
        {
            get
            {
                return Doc.SelectNodes("/manifest/database/@name").Cast<XmlNode>()
                    .Select(n => n.Value.Trim()).Where(n => n.Length > 0).ToList();
            }
        }

        public IDatabaseAisInfo GetManifestForDbName(string dbName)
        {
            var database = Doc.SelectNodes("/manifest/database").Cast<XmlElement>()
                .FirstOrDefault(e => string.Equals(e.GetAttribute("name").Trim(), dbName, StringComparison.OrdinalIgnoreCase));
            if (database == null)
                throw new KeyNotFoundException(string.Format("The manifest names no database '{0}'.", dbName));
            var url = database.GetAttribute("aisUrl").Trim();
            return new DatabaseAisInfo(database.GetAttribute("aisType").Trim(), url.Length == 0 ? null : new Uri(url, UriKind.RelativeOrAbsolute));
        }

        class DatabaseAisInfo : IDatabaseAisInfo
        {
            public DatabaseAisInfo(string aisType, Uri aisUrl)
            {
                AisType = aisType;
                AisUrl = aisUrl;
            }

            public string AisType { get; }
            public Uri AisUrl { get; }
        }
    }
}
