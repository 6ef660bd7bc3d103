/*
 * Reads the manifest of a backup archive (.7z, or any archive SharpCompress opens): the entry
 * "manifest" (or "manifest.xml") at the root of the archive, an XML document
 *   <manifest backupType="Database|ServerConfig" dbid="guid">
 *     <database name="..." aisType="..." aisUrl="..."/>
 *   </manifest>
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using SharpCompress.Archives;

namespace cgmbackup
{
    public class ManifestDocumentFactory : IManifestDocumentFactory
    {
        public IManifestDocument Create(string archivePath)
        {
            if (string.IsNullOrEmpty(archivePath))
                throw new ArgumentNullException("archivePath");
            using (var archive = ArchiveFactory.Open(archivePath))
            {
                var entry = archive.Entries.FirstOrDefault(e => !e.IsDirectory && IsManifest(e.Key));
                if (entry == null)
                    throw new InvalidDataException(string.Format("The archive '{0}' has no manifest.", archivePath));
                var doc = new XmlDocument { XmlResolver = null };
                using (var stream = entry.OpenEntryStream())
                    doc.Load(stream);
                if (doc.DocumentElement == null || doc.DocumentElement.LocalName != "manifest")
                    throw new InvalidDataException(string.Format("The manifest of the archive '{0}' has no <manifest> root.", archivePath));
                return new ManifestDocument(doc);
            }
        }

        static bool IsManifest(string key)
        {
            var name = (key ?? string.Empty).Replace('\\', '/').TrimStart('/');
            return string.Equals(name, "manifest", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "manifest.xml", StringComparison.OrdinalIgnoreCase);
        }
    }
}
