/*
 * Brings the SQLite database at brevirPath up to a target letakRevision. It runs the SQL and blob
 * inserts stored in a chain of change*db3 files, all in one transaction, and swaps the brevir.db3
 * beside that database for the copy packed in the newest change file. The constructor fixes the
 * target revision. IsNeedApplyChangeCommands then reads the current revision and date and builds
 * the ordered list of change files into shared fields, and ApplyChangeCommands consumes that list,
 * so the two must be called in that order. A successful run leaves the database and brevir.db3
 * read-only and deletes the applied change files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace db3Updater
{
    class brevirUpdater
    {
        /// <summary>
        /// Path of brevir.db3part in the directory of brevirPath. unpackbrevirdb3 writes it,
        /// checkbrevirpairdb reads it, and ApplyChangeCommands moves it over BREVIRDBFILENAME.
        /// </summary>
        private readonly string BREVIRDB3PARTFILENAME;
        /// <summary>
        /// Path of brevir.db3 in the same directory. After a successful update it is replaced by
        /// the part file and marked read-only.
        /// </summary>
        private readonly string BREVIRDBFILENAME;
        /// <summary>
        /// Gates every Trace call in this class. The default value "1" switches tracing on unless
        /// application configuration overrides it.
        /// </summary>
        private BooleanSwitch brevirupdater = new BooleanSwitch("brevirUpdater", "trasovani aktualizace","1");
        private string connectionStringBrevir;
        private string changeDbDirPath;
        /// <summary>
        /// Change database paths, oldest first, set by IsNeedApplyChangeCommands. It stays null
        /// until that call, and ApplyChangeCommands iterates all of it and unpacks from its last
        /// entry.
        /// </summary>
        private List<string> chdbPaths;
        /// <summary>
        /// Target letakRevision fixed in the constructor. It is compared with the current revision
        /// and with the revision inside the unpacked brevir.db3part.
        /// </summary>
        private string resultRevision;
        /// <summary>
        /// createDate of the current database, set by IsNeedApplyChangeCommands.
        /// getInstallChangeDbPlan reads it to decide whether the change files are newer and whether
        /// the current data is too old for them.
        /// </summary>
        private DateTime actualLetakDate;
        private string brevirPath;

        /// <summary>
        /// resRevision chooses how the target is found: an existing file path means its manifest
        /// letakRevision is read; any other non-null string is taken as the revision itself; null
        /// means the NewLetakRevision of the change file with the latest NewLetakCreateDate is
        /// used.
        /// </summary>
        public brevirUpdater(string brevirPath, string chDbPath, string resRevision)
        {

            if (brevirPath == null)
            {
                throw new ArgumentException("Nebyla zadána cesta k brevíři ");
            }

            
            if (chDbPath == null)
            {
                throw new ArgumentException(string.Format("Nebyla zadána cesta k adresáři se změnovými skripty."));
            }

            if (!File.Exists(brevirPath))
            {
                throw new ArgumentException(string.Format("brevíř s touto cestou cestou: {0} neexistuje", brevirPath));
            }

            // kontrola zda existujici soubor na disk v neposkozenem stavu je delka souboru 0 (kvuli extraktoru)
            FileInfo fileL = new FileInfo(brevirPath);
            // A zero-length file is treated as a broken extraction and removed before throwing.
            // Read-only is cleared first because File.Delete fails on a read-only file.
            if (fileL.Length == 0)
            {
                File.SetAttributes(brevirPath, FileAttributes.Normal);
                File.Delete(brevirPath);
                throw new ArgumentException(string.Format("soubor {0} má nulovou velikost", brevirPath));
            }

            this.brevirPath = brevirPath;
            // Read Only=false is required because ApplyChangeCommands writes through this same
            // connection string.
            this.connectionStringBrevir = String.Format("Data Source={0};Read Only=false", brevirPath);
            this.changeDbDirPath = chDbPath;
            // Both paths depend only on the directory of brevirPath, so brevir.db3 and its part
            // file are expected beside the database being updated.
            this.BREVIRDB3PARTFILENAME = Path.Combine(Path.GetDirectoryName(this.brevirPath), @"brevir.db3part");
            this.BREVIRDBFILENAME = Path.Combine(Path.GetDirectoryName(this.brevirPath), @"brevir.db3");



            if (resRevision != null)
            {
                // otevri soubor zjisti revision a uloz do  resultRevision
                if (File.Exists(resRevision))
                {
                    // kontrola zda existujici soubor na disk v neposkozenom stavu je delka souboru 0 (kvuli extraktoru)
                    FileInfo fileInfo = new FileInfo(resRevision);
                    // Unlike the database file above, an empty revision file is only rejected, not
                    // deleted.
                    if (fileInfo.Length == 0)
                    {
                        throw new ArgumentException(string.Format(" brevir.db3 {0} má nulovou velikost", resRevision));

                    }
                    Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|nacitani result letak revision z: {1}]", this.brevirupdater.DisplayName, resRevision));

                    using (SQLiteConnection connection = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", resRevision)))
                    {
                        connection.Open();
                        using (SQLiteCommand cmd = connection.CreateCommand())

                        {
                            cmd.CommandText = "select value from manifest where property='letakRevision'";
                            using (SQLiteDataReader sqdr = cmd.ExecuteReader())
                            {
                                while (sqdr.Read())
                                {
                                    // If the manifest has several matching rows, the last one read
                                    // wins. With none, resultRevision stays null.
                                    resultRevision = sqdr.GetString(sqdr.GetOrdinal("value"));
                                }
                            }
                        }
                    }
                    Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|nactene letak revision je: {1}]", this.brevirupdater.Enabled, resultRevision));
                    // Returning here skips the fallback below, which would otherwise overwrite the
                    // revision just read with the path string.
                    return;
                }
                // parametr neni cesta k souboru ale latrevision - si to nacteme rovnou
                resultRevision = resRevision;

            }
            else
            {
                // je potreba zjistit ktery je posledni dle date zmeny z change db a result giverevision do promene
                DateTime lastChangedb = default(DateTime);
                Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|Zacatek hledani nejnovejvsi changedb - nacteni result letakRevison]", this.brevirupdater.Enabled));
                // Only files matching change*db3 directly in the directory are scanned. If there
                // are none, resultRevision stays null.
                string[] files = Directory.GetFiles(changeDbDirPath, "change*db3");
                foreach (string dbPath in files)
                {
                    using (SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0};Read Only=false", dbPath)))
                    {
                        connection.Open();

                        using (SQLiteCommand cmd = connection.CreateCommand())
                        {

                            cmd.CommandText = "select value from manifest where property='NewLetakCreateDate'";
                            DateTime newLetakCreate;
                            // A missing or unparsable date leaves newLetakCreate at
                            // DateTime.MinValue, which never beats the starting value, so such a
                            // file is never chosen.
                            DateTime.TryParse(cmd.ExecuteScalar() as string, out newLetakCreate);
                            // Only a strictly later date wins, so among files with equal dates the
                            // first returned by GetFiles keeps its revision. Example: dates
                            // ordered t2, t5, t3 select the second file.
                            if (lastChangedb.CompareTo(newLetakCreate) < 0)
                            {

                                cmd.CommandText = "select value from manifest where property = 'NewLetakRevision'";
                                resultRevision = cmd.ExecuteScalar() as string;
                                lastChangedb = newLetakCreate;
                            }

                        }
                    }

                }
                Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|nejnovejsi changedb ma datum: {1} a result letakRevision je: {2}]", this.brevirupdater.DisplayName, lastChangedb, resultRevision));
            }

        }

        /// <summary>
        /// Opens the given file with its own connection and returns its manifest letakRevision: the
        /// last row read if there are several, or null if none. It touches no instance state.
        /// </summary>
        public static string GetLetakRevistion(string letakPath)
        {
            string retval = null;
            using (SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0};Read Only=false", letakPath)))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())

                {
                    cmd.CommandText = "select value from manifest where Property='letakRevision'";
                    using (SQLiteDataReader sqdr = cmd.ExecuteReader())
                    {
                        while (sqdr.Read())
                        {
                            retval = sqdr.GetString(sqdr.GetOrdinal("value"));

                        }
                    }
                }
            }

            return retval;
        }
        /// <summary>
        /// Aplituje change commands
        /// </summary>
        /// <returns></returns>
        public bool ApplyChangeCommands()
        {
            // rozbali brevir.db3 z change databazi
            this.unpackbrevirdb3();
            // kontrola zda letakrevison odpovida 
            this.checkbrevirpairdb();
            // By this point unpackbrevirdb3 has written brevir.db3part from the last, newest entry
            // of chdbPaths, and checkbrevirpairdb has confirmed its revision equals
            // resultRevision, throwing otherwise. Both rely on chdbPaths having been filled by
            // IsNeedApplyChangeCommands.
            Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|zacatek aplikace sql skriptu: {1}]", brevirupdater.DisplayName, DateTime.Now.ToString("s")));
            FileAttributes attributes = File.GetAttributes(this.brevirPath);
            bool retval = false;
            // Read-only is cleared so SQLite can write. The success path and the rollback path
            // both set it again.
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(this.brevirPath, FileAttributes.Normal);
            }
            using (SQLiteConnection connection = new SQLiteConnection(connectionStringBrevir))
            {
                connection.Open();
                using (SQLiteCommand cmd1 = connection.CreateCommand())
                {
                    // Turns off disk syncs on this connection to speed up the bulk writes that
                    // follow.
                    cmd1.CommandText = "PRAGMA synchronous=OFF;";
                    cmd1.ExecuteNonQuery();

                    // One transaction spans every change file, so either all of their commands and
                    // inserts reach the database or none do.
                    using (SQLiteTransaction trans = connection.BeginTransaction())
                    {
                        try
                        {
                            // chdbPaths is ordered oldest first, so each file's statements run on
                            // top of the revision its predecessor produced.
                            foreach (string chdbPath in this.chdbPaths)
                            {
                                using (SQLiteConnection connectionB = new SQLiteConnection(String.Format("Data Source={0};Read Only=false", chdbPath)))
                                {
                                    connectionB.Open();
                                    Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|Zacatek vykonani commandu z {2}:  {1}]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s"), chdbPath));

                                    using (SQLiteCommand cmd = connectionB.CreateCommand())
                                    {
                                        // cmd1 writes to the target database inside the shared
                                        // transaction, while cmd only reads from the change file
                                        // over connectionB.
                                        cmd1.Transaction = trans;

                                        // Each row of the commands table holds one SQL text, run
                                        // unchanged against the target in the order the reader
                                        // returns the rows.
                                        cmd.CommandText = "select command from commands";
                                        using (SQLiteDataReader sqdr = cmd.ExecuteReader())
                                        {
                                            while (sqdr.Read())
                                            {
                                                string command = sqdr.GetString(0);
                                                cmd1.CommandText = command;
                                                cmd1.ExecuteNonQuery();
                                            }
                                        }
                                        Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|Konec vykonani z tabulky command z {2}: {1}]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s"), chdbPath));

                                        // After the SQL, rows of letakInsert are copied into the
                                        // letak table. The obsah blob is passed as a parameter,
                                        // not inlined into the SQL text.
                                        cmd.CommandText = "select letakId,obsah from letakInsert";
                                        using (SQLiteDataReader sqdr = cmd.ExecuteReader())
                                        {
                                            Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|zacatek vkladani novych letaku z {2}: {1}]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s"), chdbPath));
                                            while (sqdr.Read())
                                            {
                                                string letakId = sqdr.GetString(0);

                                                byte[] obsah = (byte[])sqdr.GetValue(1);

                                                cmd1.CommandText = "insert into letak (letakId, data) values(@letakId, @data)";
                                                cmd1.Parameters.AddWithValue("@letakId", letakId);
                                                cmd1.Parameters.AddWithValue("@data", obsah);
                                                cmd1.ExecuteNonQuery();
                                                // Clearing the parameters stops the next
                                                // AddWithValue from adding a second @letakId and
                                                // @data to the reused command.
                                                cmd1.Parameters.Clear();
                                            }
                                            Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|konec vkladani novych letaku z {2}: {1}]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s"), chdbPath));

                                        }

                                    }
                                }
                            }

                            // brevir.db3 ulozim
                            File.SetAttributes(BREVIRDB3PARTFILENAME, FileAttributes.Normal);

                            // brevir.db3 nahradit souborem brevirpart db3, puvodni brevir.db3 se zalohuje do commitu
                            File.SetAttributes(BREVIRDBFILENAME, FileAttributes.Normal);
                            string brevirZaloha = BREVIRDBFILENAME + ".bak";
                            // Moves brevir.db3part over brevir.db3 and keeps the old file as
                            // brevir.db3.bak, so the part file no longer exists afterwards. The
                            // swap happens before Commit so that a failed commit can be undone
                            // from the backup.
                            File.Replace(BREVIRDB3PARTFILENAME, BREVIRDBFILENAME, brevirZaloha);
                            try
                            {
                                trans.Commit();
                            }
                            catch
                            {
                                // Puts the previous brevir.db3 back from the backup and rethrows.
                                // The outer catch then also rolls back the transaction.
                                File.Replace(brevirZaloha, BREVIRDBFILENAME, null);
                                File.SetAttributes(BREVIRDBFILENAME, FileAttributes.ReadOnly);
                                throw;
                            }
                            retval = true;
                            // The backup is removed only once the commit has succeeded.
                            File.SetAttributes(brevirZaloha, FileAttributes.Normal);
                            File.Delete(brevirZaloha);
                            File.SetAttributes(BREVIRDBFILENAME, FileAttributes.ReadOnly);
                        }
                        catch (Exception sqlex)
                        {
                            // A failure anywhere above (SQL, inserts, file swap or commit) is
                            // traced, rolled back and rethrown to the caller.
                            Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}|chyba pri aplikaci sql prikazu: {1}]", this.brevirupdater.DisplayName, sqlex.ToString()));
                            try
                            {
                                Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}|zacatek rollbacku u letak.db3:  ]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s")));
                                trans.Rollback();
                                // After rollback the database is made read-only again and any
                                // leftover part file is deleted, so the next run starts from a
                                // fresh unpack.
                                File.SetAttributes(Path.GetFullPath(brevirPath), FileAttributes.ReadOnly);
                                if (File.Exists(BREVIRDB3PARTFILENAME))
                                {
                                    File.SetAttributes(BREVIRDB3PARTFILENAME, FileAttributes.Normal);
                                    File.Delete(BREVIRDB3PARTFILENAME);
                                }
                            }
                            catch (Exception rollbackEx)
                            {
                                Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}Chyba pri rollbacku letak.db3 {1}]", this.brevirupdater.DisplayName, rollbackEx.ToString()));
                                // If the rollback itself fails, that error propagates instead of
                                // the original one.
                                throw;
                            }
                            // Because the error is rethrown, the code after these using blocks,
                            // including deletion of the change files, runs only on success.
                            throw;
                        }

                    }
                }

                // Ulozeni souboru letak.db3  



                File.SetAttributes(Path.GetFullPath(brevirPath), FileAttributes.ReadOnly);


                if (retval)
                {
                    // Applied change files are deleted so a later scan of the directory cannot
                    // build a plan from them again.
                    foreach (string chdbPath in this.chdbPaths)
                    {
                        Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}|mazani change db {1}]", this.brevirupdater.DisplayName, chdbPath));
                        File.SetAttributes(chdbPath, FileAttributes.Normal);
                        File.Delete(chdbPath);
                    }
                }

                Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}|konec aplikace sql skriptu: {1}]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s")));

                return retval;
            }

        }

        /// <summary>
        /// Zjisti zda je potreba aplikovat changecommands
        /// </summary>
        /// <returns></returns>
        public bool IsNeedApplyChangeCommands()
        {

            // Reads the current letakRevision and createDate from the target database. When the
            // revision differs from resultRevision, it builds the plan into chdbPaths and returns
            // true if the plan is non-empty. It sets chdbPaths and actualLetakDate, so it must
            // precede ApplyChangeCommands.
            string actualLetakRevision;
            bool retval = false;
            Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}|zacatek zjistovani zda je potreba aplikovat patch brevire: {1}]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s")));
            using (SQLiteConnection connection = new SQLiteConnection(connectionStringBrevir))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "select value from manifest where property='letakRevision'";
                    using (SQLiteDataReader sqdr = cmd.ExecuteReader())
                    {
                        // Only the first row is read. With no letakRevision row GetValue throws,
                        // and a non-text value fails the cast.
                        sqdr.Read();
                        actualLetakRevision = (string)sqdr.GetValue(0);

                    }

                    cmd.CommandText = "select value from manifest where property='createDate'";
                    // An unparsable createDate leaves actualLetakDate at DateTime.MinValue, so any
                    // dated change file counts as newer.
                    DateTime.TryParse(cmd.ExecuteScalar() as string, out actualLetakDate);
                }
            }
            // Equal revisions need no work, and chdbPaths is left as it was.
            if (actualLetakRevision == resultRevision)
            {
                retval = false;
            }
            else
            {
                Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("{0}|volani getInstallChangeDbPlan|+changedbpath{1}|+letakRevision{2}|+resultRevision{3}", brevirupdater.DisplayName, changeDbDirPath, actualLetakRevision, resultRevision));
                // The plan builder may throw InvalidOperationException when the change files
                // require a base newer than this database.
                this.chdbPaths = this.getInstallChangeDbPlan(changeDbDirPath, actualLetakRevision, resultRevision);
                // An empty plan means no chain links the two revisions, and the caller gets false
                // rather than an exception.
                if (this.chdbPaths == null || this.chdbPaths.Count == 0)
                {
                    Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("{0}|konec getInstallChangeDbPlan|-vysledek je null", this.brevirupdater.DisplayName));
                    retval = false;
                }
                else
                {
                    Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("{0}|konec getInstallChangeDbPlan|-pocet nutnych changedb k aplikaci je: {1}", this.brevirupdater.DisplayName, this.chdbPaths.Count));
                    retval = true;
                }
            }
            Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}|konec zjistovani zda je potreba aplikovat patch brevire: {2}|{1}| ]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s"), retval.ToString()));
            return retval;
        }

        /// <summary>
        /// Kontrola zda letakrevision co hledame je stejny jako letak revision v brevir.db.part 
        /// </summary>
        private void checkbrevirpairdb()
        {
            // Reads letakRevision from brevir.db3part to make sure the brevir.db3 shipped with the
            // change files belongs to the target revision. A missing row gives null, which differs
            // from any non-null target.
            string lr = null;
            Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|Nacitam letakrevisin z brevirpart.db3: {1}]", this.brevirupdater.Enabled, resultRevision));
            using (SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0};Read Only=false", Path.Combine(Path.GetDirectoryName(brevirPath), BREVIRDB3PARTFILENAME))))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "select value from manifest where property = 'letakRevision'";
                    lr = cmd.ExecuteScalar() as string;
                }
            }
            Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|Kontrola zda k resultLetakRevison {1} existuje odpovidajici brevir.db3 pro letak{2}:]", this.brevirupdater.Enabled, resultRevision, lr));

            // On a mismatch the part file is deleted before throwing, so it cannot be swapped in
            // later.
            if (resultRevision != lr)
            {
                if (File.Exists(BREVIRDB3PARTFILENAME))
                {
                    File.SetAttributes(BREVIRDB3PARTFILENAME, FileAttributes.Normal);
                    File.Delete(BREVIRDB3PARTFILENAME);
                }
                throw new ArgumentException("Není  možné aplikovat skripty na letak.db3 neexistuje odpovídající brevir.db3 - brevir.db3 obsahuje letakRevision: " + lr + " cesta k brevir.db3: " + Path.Combine(Path.GetDirectoryName(this.brevirPath), "brevir.db3"));
            }
            Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}|Kotrola zda novemu resultLetakRevision existuje odpovidajici brevir.db3 - uspech]", this.brevirupdater.Enabled));

        }


        /// <summary>
        /// Builds the ordered list of change file paths leading from actualLetakRevision to
        /// resultLetakRevision. Each change file's manifest names its OriginLetakRevision and
        /// NewLetakRevision plus both creation dates. The chain is walked backwards from the target
        /// and then reversed.
        /// </summary>
        private List<string> getInstallChangeDbPlan(string changeDbDirPath, string actualLetakRevision, string resultLetakRevision)
        {
            List<string> retval = new List<string>();
            // Maps each change file's NewLetakRevision to its OriginLetakRevision.
            Dictionary<string, string> revisions = new Dictionary<string, string>();
            // Maps NewLetakRevision to the path of the change file that produces it.
            Dictionary<string, string> newLetakList = new Dictionary<string, string>();
            // Earliest OriginLetakCreateDate across the change files. It is used to reject a
            // current database that is older than any file's base.
            DateTime originActualDate = default(DateTime);
            // Latest NewLetakCreateDate across the change files, compared with actualLetakDate
            // before planning.
            DateTime lastChangedDate = default(DateTime);
            string letakRevision = resultLetakRevision;
            // dictionary s <NewLetakRevision,OriginLetakRevison, Path k databazi change db (jedina).
            Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}| Zacatek nacitani newLetakrevision z changedatabazi|{1}]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s")));
            string[] files = Directory.GetFiles(changeDbDirPath, "change*db3");
            foreach (string dbPath in files)
            {
                using (SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0};Read Only=false", dbPath)))
                {
                    connection.Open();
                    string newLetakRevision = null;
                    string originLetakRevison = null;
                    using (SQLiteCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "select value from manifest where Property='NewLetakRevision'";
                        using (SQLiteDataReader sqdr = cmd.ExecuteReader())
                        {
                            while (sqdr.Read())
                            {
                                newLetakRevision = sqdr.GetString(sqdr.GetOrdinal("value"));
                            }
                        }
                        cmd.CommandText = "select value from manifest where Property='OriginLetakRevision'";
                        using (SQLiteDataReader sqdr = cmd.ExecuteReader())
                        {
                            while (sqdr.Read())
                            {
                                originLetakRevison = sqdr.GetString(sqdr.GetOrdinal("value"));
                            }
                        }

                        cmd.CommandText = "select value from manifest where property='OriginLetakCreateDate'";
                        DateTime originLetakDate;
                        DateTime.TryParse(cmd.ExecuteScalar() as string, out originLetakDate);
                        // Year 1 is the default DateTime, meaning no origin date has been recorded
                        // yet, so the first file's date is taken as is.
                        if (originActualDate.Year == 1)
                        {
                            originActualDate = originLetakDate;
                        }
                        else
                        {
                            if (originActualDate.CompareTo(originLetakDate) > 0)
                            {
                                originActualDate = originLetakDate;
                            }
                        }
                        cmd.CommandText = "select value from manifest where property='NewLetakCreateDate'";
                        DateTime NewLetakCreateDate;
                        DateTime.TryParse(cmd.ExecuteScalar() as string, out NewLetakCreateDate);
                        // Keeps the later date. An unparsable date is MinValue and never wins.
                        if (lastChangedDate.CompareTo(NewLetakCreateDate) < 0)
                        {
                            lastChangedDate = NewLetakCreateDate;
                        }
                        // Add throws if two change files declare the same NewLetakRevision, or if
                        // the key is null because the manifest lacks it, which aborts planning.
                        revisions.Add(newLetakRevision, originLetakRevison);
                        newLetakList.Add(newLetakRevision, dbPath);


                    }
                }
            }

            Trace.WriteLineIf(this.brevirupdater.Enabled, String.Format("[{0}| Konec nacitani newLetakrevision z changedatabazi|{1}]", this.brevirupdater.DisplayName, DateTime.Now.ToString("s")));
            // nalezeni planu aktualizace z nejvyssiho na nejmensi pres NewLetakRevision, OriginLetakRevision 
            // od posledniho az po aktualni
            string nextLetakRevision = null;
            bool find = false;
            Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}|zacatek vytvareni planu aplikaci changedb databazi]", this.brevirupdater.DisplayName));
            // The plan is walked only if some change file is newer than the current database and
            // one of them produces the target revision.
            if ((lastChangedDate.CompareTo(actualLetakDate) > 0) && (revisions.ContainsKey(letakRevision)))
            {
                // kdyz se hleda revize letaku
                for (int i = 0; i != revisions.Count; i++)
                {
                    // The walk takes at most revisions.Count steps, which also ends it if origins
                    // form a cycle. Example: A turns 1 into 2, B turns 2 into 3; with current 1
                    // and target 3, step one adds B and moves to 2, step two adds A and finds
                    // origin 1 equals current; reversed, the plan is A then B.
                    if (letakRevision == null || !revisions.ContainsKey(letakRevision))
                    {
                        break;
                    }
                    // Stepping to the origin continues the chain. If no file produces that origin,
                    // the check above breaks on the next step with find still false.
                    nextLetakRevision = revisions[letakRevision];
                    retval.Add(newLetakList[letakRevision]);
                    if (nextLetakRevision == actualLetakRevision)
                    {
                        find = true;
                        break;
                    }
                    letakRevision = nextLetakRevision;
                }

            }

            // WriteIf without line ends prints the collected paths on one trace line.
            Trace.WriteIf(this.brevirupdater.Enabled, string.Format("[{0}|Reverzni plan aplikaci changedatabazi]", this.brevirupdater.DisplayName));
            foreach (string p in retval)
            {
                Trace.WriteIf(this.brevirupdater.Enabled, String.Format("[{0}|{1}]", this.brevirupdater.DisplayName, p));

            }
            Trace.WriteLineIf(this.brevirupdater.Enabled, string.Format("[{0}|konec vytvareni planu aplikaci changedb databazi]", this.brevirupdater.DisplayName));
            // invertovat pole a vratit
            if (!find)
            {
                String message = null;
                // If even the oldest change file starts from data created after the current
                // database, the update cannot apply and an exception is thrown. Otherwise an
                // unlinked chain just yields an empty plan.
                if (originActualDate.CompareTo(actualLetakDate) > 0)
                {

                    message = String.Format("Letak.db3 je datumu {0} tento hotfix vyžaduje, aby letak.db3 byl datumu {1}.", actualLetakDate.ToShortDateString(), originActualDate.ToShortDateString());
                    throw new InvalidOperationException(String.Format("Není možné aktualizaci brevíře: \r\n Důvod:  {0}", message));

                }
                retval.Clear();


            }
            else
            {
                // Paths were collected newest first. Reversing gives oldest first, which is the
                // order ApplyChangeCommands runs them, and leaves last the entry unpackbrevirdb3
                // reads.
                retval.Reverse();
            }
            return retval;
        }

        /// <summary>
        /// rozbali brevir.db3 z change databazi 
        /// </summary>
        private void unpackbrevirdb3()
        {
            // oderizni souboru brevir.db3part pokud existuje
            if (File.Exists(BREVIRDB3PARTFILENAME))
            {
                // A leftover part file from an earlier run is removed first, since
                // FileMode.CreateNew below throws if the file exists.
                File.SetAttributes(BREVIRDB3PARTFILENAME, FileAttributes.Normal);
                File.Delete(BREVIRDB3PARTFILENAME);
            }
            using (FileStream fs = new FileStream(BREVIRDB3PARTFILENAME, FileMode.CreateNew, FileAccess.Write))
            {

                // The last plan entry is the change file that produces the target revision, so its
                // resultbrevirdb3 table holds the brevir.db3 for that revision.
                using (SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source={0};Read Only=false", chdbPaths[chdbPaths.Count - 1])))
                {
                    connection.Open();
                    using (SQLiteCommand cmd = connection.CreateCommand())
                    {

                        cmd.CommandText = "select brevirdata from resultbrevirdb3; ";
                        using (SQLiteDataReader sqdr = cmd.ExecuteReader())
                        {
                            // All rows are appended in reader order, so content spread over
                            // several rows is joined into one file. With no rows the part file
                            // stays empty.
                            while (sqdr.Read())
                            {
                                byte[] data = (byte[])sqdr.GetValue(sqdr.GetOrdinal("brevirdata"));
                                fs.Write(data, 0, data.Length);
                            }
                        }
                    }
                }
            }
        }
    }

}
