using System.Collections.Generic;
using System.Xml;

namespace cgmbackup
{
    /// <summary>
    /// The manifest of a backup archive.
    /// </summary>
    public interface IManifestDocument
    {
        XmlDocument Doc { get; }

        IEnumerable<string> DbNames { get; }

        IDatabaseAisInfo GetManifestForDbName(string dbName);
    }
}
