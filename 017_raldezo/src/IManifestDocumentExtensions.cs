/*
 * Reads attributes from the root element of an archive manifest and turns them into typed values.
 * One method fetches the backup-type text and another parses it into BackupType, while the
 * database id is parsed into a Guid. Text that does not parse raises ArgumentException rather than
 * giving null.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Xml;
using cgmbackup;

namespace raldezo
{
    public static class IManifestDocumentExtensions
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(IManifestDocumentExtensions).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(IManifestDocumentExtensions).ToString(), "1");

        /// <summary>
        /// Never returns null: it gives a parsed value or throws with the list of valid names. A
        /// missing attribute yields null text, which fails to parse and throws. Parsing ignores
        /// case, and as with Enum.TryParse, a numeric string also parses.
        /// </summary>
        public static BackupType? GetBackupArchiveBackupType(this IManifestDocument archivManifest)
        {
            var btText = archivManifest.GetBackupArchiveBackupTypeText();

            BackupType? backupArchiveBackupType = null;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|backupArchiveBackupType|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), btText));
            BackupType bt;
            if (Enum.TryParse(btText, true, out bt))
            {
                backupArchiveBackupType = bt;
            }
            else {
                throw new ArgumentException(String.Format("Špatně zadaný typ obnovy. Požadovaný typ obnovy:{0}. Očekávané typy jsou {1}", btText, String.Join(", ", Enum.GetNames(typeof(BackupType)))));
            }
            return backupArchiveBackupType;
        }

        /// <summary>
        /// vrati dbid v manifestu archivu
        /// </summary>
        /// <param name="archivManifest">archiv manifest</param>
        /// <returns>db identifikator, pokud manifest neobsahuje nebo je prazdny, vrati null</returns>
        /// <exception cref="System.ArgumentException">pokud je v manifest neprazdny a neobsahuje guid</exception>
        public static Guid? GetManifestDbId(this IManifestDocument archivManifest)
        {
            Guid? dbId = null;
            // Only a dbid attribute on a root element named manifest is read. A missing or
            // whitespace-only attribute gives null.
            XmlNode dbIdNode = archivManifest.Doc.SelectSingleNode("/manifest/@dbid");
            if (dbIdNode != null && !String.IsNullOrWhiteSpace(dbIdNode.Value))
            {
                var dbIdText = dbIdNode.Value.Trim();
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|setting up dbid|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dbIdText));
                Guid g;
                // The trimmed text goes to Guid.TryParse, which accepts forms with or without
                // braces and hyphens.
                if (Guid.TryParse(dbIdText, out g))
                {
                    dbId = g;
                }
                else
                {
                    throw new ArgumentException(String.Format("V manifestu archivu je uveden špatný identifikátor dbid: {0}.", dbIdText));
                }
            }
            return dbId;
        }

        /// <summary>
        /// Returns null when the attribute is absent; otherwise returns the trimmed value, which
        /// may be empty.
        /// </summary>
        public static String GetBackupArchiveBackupTypeText(this IManifestDocument archivManifest)
        {
            XmlNode backupTypeNode = archivManifest.Doc.SelectSingleNode("/manifest/@backupType");

            // For an attribute, InnerText equals Value, so the logged text is the untrimmed value.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|backupArchiveBackupTypeNode|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), backupTypeNode == null ? "" : backupTypeNode.InnerText));
           
            String btText = null;
            if (backupTypeNode != null)
            {
                btText = backupTypeNode.Value.Trim();
            }
            return btText;
        }
    }
}
