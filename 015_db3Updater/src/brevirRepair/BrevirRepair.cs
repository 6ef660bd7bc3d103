/*
 * Repairs a letak database by replaying a chain of SQLite change databases from a directory, then
 * swaps a brevir.db3 rebuilt from those change databases in beside it. The constructor fixes the
 * target letak revision in one of three ways: read from a given database file, taken as a literal
 * string, or taken from the change database with the newest NewLetakCreateDate.
 * IsNeedApplyChangeCommands must run first and return true, because only then is chdbPaths filled
 * with the apply order. ApplyChangeCommands then writes brevir.db3part from the last planned
 * change database and checks its revision against the target. It runs every command and letak
 * insert in one transaction and replaces brevir.db3 with brevir.db3part just before committing.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;

namespace brevirRepair
{
    /// <summary>
    /// Třída, která umožňuje opravu brevíře.
    /// </summary>
    public class BrevirRepair
    {    
        

        /// <summary>
        /// Compared with the change databases' create dates when the plan is built and when the
        /// error message about an out-of-date letak is produced.
        /// </summary>
        private DateTime actualLetakDate;

        private  string brevirPath;

        private  string changeDbDirPath;

        /// <summary>
        /// Change database paths in apply order, oldest first, set by IsNeedApplyChangeCommands;
        /// the last entry supplies brevir.db3part, and all entries are deleted after a successful
        /// apply.
        /// </summary>
        private  List<string> chdbPaths;

        private  string connectionStringBrevir;

        /// <summary>
        /// Target letakRevision: the plan walk starts from it, and brevir.db3part must carry
        /// exactly this value in its manifest.
        /// </summary>
        private  string resultRevision;

        /// <summary>
        /// The manifest letakRevision that, together with a missing MISSINGPIL row, marks the
        /// database as needing this repair.
        /// </summary>
        readonly string CORRUPTEDlETAKREVISION = "{2B9AE54A-5FFB-4F60-84B5-9054A795F8F9}";

        readonly string MISSINGPIL = "5f1115d97d6cd34df39ef899f83bfcaf1a2c3c6c.pdf";

        /// <summary>
        /// Set in the constructor because both paths depend on the directory of brevirPath.
        /// </summary>
        readonly string BREVIRDB3PARTFILENAME;

        readonly string  BREVIRDBFILENAME;



        /// <summary>
        /// The third argument is the default value, so tracing is on unless the application
        /// configuration turns the brevirUpdater switch off.
        /// </summary>
        System.Diagnostics.BooleanSwitch brevirupdater = new System.Diagnostics.BooleanSwitch("brevirUpdater", "trasovani aktualizace", "1");




        /// <summary>
        /// konstruktor třídy BrevirRepair
        /// načítá nejnovější result revision v případě, kdy neni zadaný. A chekuje existenci specifikach souborů,jako je brevir.db3part
        /// </summary>
        /// <param name="brevirPath"></param> = cesta k Brevíři 
        /// <param name="chDbPath"></param> = cesta k adresáři se změnovýmí skripty
        /// <param name="resRevision"></param> = používá se jako result letak revision v případe, kdy není určen reference typ - může obsahovat change db → pak trasuje results revesion z nich
        public BrevirRepair(string brevirPath, string chDbPath, string resRevision)
        {
           

            // Null paths are rejected before any file is touched; both cases raise
            // ArgumentException, not ArgumentNullException.
            if (brevirPath == null)
            {
                throw new ArgumentException("Nebyla zadána cesta k brevíři ");
            }
            if(chDbPath == null)
            {
                throw new ArgumentException(string.Format("Nebyla zadána cesta k adresáři se změnovými skripty."));
            }
            if (!File.Exists(brevirPath))
            {
                throw new ArgumentException(string.Format("brevíř s touto cestou cestou: {0} neexistuje", brevirPath));
            }
            FileInfo db3prop = new FileInfo(brevirPath);
            // A zero-length database is deleted before the throw, with read-only cleared first so
            // Delete can succeed; a later run then fails at the existence check instead.
            if (db3prop.Length == 0)
            {
                File.SetAttributes(brevirPath, FileAttributes.Normal);
                File.Delete(brevirPath);
                throw new ArgumentException(string.Format("soubor {0} má nulovou velikost", brevirPath));
            }
            this.brevirPath = brevirPath;

            // Shared by IsNeedApplyChangeCommands and ApplyChangeCommands, each of which opens its
            // own connection from it.
            this.connectionStringBrevir = string.Format("Data Source={0};Read Only=false", brevirPath);

            this.changeDbDirPath = chDbPath;

            // Only the directory of brevirPath is used, so a brevirPath in directory D gives
            // D\brevir.db3part and D\brevir.db3 whatever its own file name is.
            BREVIRDB3PARTFILENAME = Path.Combine(Path.GetDirectoryName(this.brevirPath), "brevir.db3part");
            BREVIRDBFILENAME = Path.Combine(Path.GetDirectoryName(this.brevirPath), "brevir.db3");

            // resRevision has three meanings: a path to an existing file means its manifest
            // letakRevision is read, any other non-null string is the revision itself, and null
            // lets the newest change database decide.
            if (resRevision != null)
            {
                if (File.Exists(resRevision) == true)
                {
                    FileInfo db3Resprop = new FileInfo(resRevision);
                    // An empty result file is rejected but, unlike brevirPath, not deleted.
                    if (db3Resprop.Length == 0)
                    {
                        throw new ArgumentException(string.Format(" brevir.db3 {0} má nulovou velikost", resRevision));
                    }
                    System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|nacitani result letak revision z: {1}]",brevirupdater.DisplayName,resRevision));
                   
                    using (var connection = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", resRevision)))
                    {
                        connection.Open();
                        using (var cmd = connection.CreateCommand())
                        {
                            var readstring = "select value from manifest where property='letakRevision'";
                            cmd.CommandText = readstring;
                            using (var read = cmd.ExecuteReader())
                            {

                                // If the manifest holds several letakRevision rows the last one
                                // read wins; with none, resultRevision stays null.
                                while (read.Read())
                                {
                                    this.resultRevision = read.GetString(read.GetOrdinal("value"));
                                }
                            };
                        }
                    }
                    System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|nactene letak revision je: {1}]", brevirupdater.Enabled, this.resultRevision));
                    // Returns early so the change database scan below is skipped.
                    return;
                }
                this.resultRevision = resRevision;
                return;
            }

            // Starts at the default DateTime, so the first change database with a parseable date
            // later than that becomes the current newest.
            DateTime GoodLetakDate = new DateTime();
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|Zacatek hledani nejnovejvsi changedb - nacteni result letakRevison]", brevirupdater.Enabled));
            /////// nacteni result letakRevision z nejnovejsi changedatabaze 
            foreach (var path in Directory.GetFiles(changeDbDirPath, "change*db3"))
            {
               
                using (var connection = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", path)))
                {
                    connection.Open();
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = "select value from manifest where property='NewLetakCreateDate'";

                        // A missing or unparseable value leaves the date at its default, which
                        // never wins the strict comparison below, so such change databases never
                        // set the revision.
                        System.DateTime.TryParse(cmd.ExecuteScalar() as string,out DateTime newletakCreateDate);
                        // Strictly later only: with dates A < B the file dated B supplies
                        // NewLetakRevision, and on a tie the file found first by GetFiles keeps
                        // it. With no change databases, resultRevision stays null.
                        if(GoodLetakDate.CompareTo(newletakCreateDate) < 0)
                        {
                            cmd.CommandText = "select value from manifest where property = 'NewLetakRevision'";
                            
                            this.resultRevision = cmd.ExecuteScalar() as string;
                            GoodLetakDate = newletakCreateDate;                      
                        }
                    
                    }
                   }
            }
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|nejnovejsi changedb ma datum: {1} a result letakRevision je: {2}]", brevirupdater.DisplayName, GoodLetakDate, resultRevision));
        }


        /// <summary>
        /// Opens the given file and returns the last letakRevision value in its manifest, or null
        /// when there is none.
        /// </summary>
        public static string GetLetakRevistion(string letakPath)
        {
            string returnValue = null;
            using (var connection = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", letakPath)))
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    var readstring = "select value from manifest where Property='letakRevision'";
                    cmd.CommandText = readstring;
                    using (var read = cmd.ExecuteReader())
                    {
                      
                       while(read.Read())
                        {
                            returnValue = read.GetString(read.GetOrdinal("value"));
                        }                     
                    };
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Aplikací jednotlivývh change scriptů databazím 
        /// </summary>
        /// <returns></returns>
        /// <exception cref="SQLiteException">Vzniklá při aplikování skriptů na Brevir Databázi </exception>
        public bool ApplyChangeCommands()
        {
            // Order matters: brevir.db3part must be written before checkbrevirpairdb reads its
            // revision, and both use chdbPaths, which only IsNeedApplyChangeCommands fills.
            this.unpackbrevirdb3();
            this.checkbrevirpairdb();
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|zacatek aplikace sql skriptu: {1}]",brevirupdater.DisplayName,DateTime.Now.ToString("s")));

            FileAttributes Fileatt = File.GetAttributes(this.brevirPath);
            bool success = false;
            // The read-only flag is cleared so SQLite can write; both the success and the failure
            // path set it back.
            if ((Fileatt & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(brevirPath, FileAttributes.Normal);
            }
            using (var connection = new SQLiteConnection(this.connectionStringBrevir))
            {
                connection.Open();            
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA synchronous=OFF;";
                    cmd.ExecuteNonQuery();                                     
                    using (var tr = connection.BeginTransaction())
                    {

                        try
                        {
                        
                            // Change databases are applied in plan order inside one transaction on
                            // the target, so any failing statement undoes the work of every
                            // earlier change database too.
                            foreach (var chpath in chdbPaths)
                            {
                               
                                using (var changeDbConnection = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", chpath)))
                                {
                                    changeDbConnection.Open();
                                    System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|Zacatek vykonani commandu z {2}:  {1}]", brevirupdater.DisplayName, DateTime.Now.ToString("s"),chpath));
                                    using (var changeCmd = changeDbConnection.CreateCommand())
                                    {
                                        // The same command object runs every statement, so it is
                                        // bound to the transaction before any of them execute.
                                        cmd.Transaction = tr;
                                        changeCmd.CommandText = "select command from commands";
                                        using (var commReader = changeCmd.ExecuteReader())
                                        {
                                           
                                            // Each row of the commands table is run as raw SQL in
                                            // read order; the first failure jumps to the outer
                                            // catch.
                                            while (commReader.Read())
                                            {
                                                var sqlCommand = commReader.GetString(0);
                                              
                                                cmd.CommandText = sqlCommand;
                                                cmd.ExecuteNonQuery();
                                               
                                            }
                                        }
                                         System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|Konec vykonani z tabulky command z {2}: {1}]", brevirupdater.DisplayName, DateTime.Now.ToString("s"),chpath));
                                       
                                      
                                        changeCmd.CommandText = "select letakId,obsah from letakInsert";
                                        using (var updReader = changeCmd.ExecuteReader())
                                        {
                                            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|zacatek vkladani novych letaku z {2}: {1}]", brevirupdater.DisplayName, DateTime.Now.ToString("s"),chpath));
                                            while (updReader.Read())
                                            {
                                                var letakId = updReader.GetString(0);
                                                // The blob is written as a SQLite hex literal, for
                                                // example bytes 0x0A and 0xFF become X'0AFF', while
                                                // letakId goes in as a parameter.
                                                byte[] value = (byte[])updReader.GetValue(1);
                                                StringBuilder hexbytstr = new StringBuilder();
                                                hexbytstr.Append("X'");
                                                foreach (byte b in value)
                                                {
                                                    hexbytstr.AppendFormat("{0:X2}", b);

                                                }
                                                hexbytstr.Append("'");
                                                // Parameters are cleared on both sides because the
                                                // shared command next runs parameterless statements
                                                // from the following change database.
                                                cmd.Parameters.Clear();
                                                cmd.Parameters.AddWithValue("@letakId", letakId);
                                                cmd.CommandText = string.Format("insert into letak (letakId, data) values(@letakId, {0})", hexbytstr.ToString());
                                              
                                                cmd.ExecuteNonQuery();
                                                cmd.Parameters.Clear();
                                                
                                            }
                                            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|konec vkladani novych letaku z {2}: {1}]", brevirupdater.DisplayName, DateTime.Now.ToString("s"),chpath));
                                        };
                                     
                                    }
                                }
                            }

                            // Runs after all statements succeed but before Commit. brevir.db3part
                            // takes the place of brevir.db3, and the old file is kept as
                            // brevir.db3.bak. Read-only flags are cleared first so Replace can
                            // move both files.
                            File.SetAttributes(BREVIRDB3PARTFILENAME, FileAttributes.Normal);
                            File.SetAttributes(BREVIRDBFILENAME, FileAttributes.Normal);
                            var brevirZaloha = BREVIRDBFILENAME + ".bak";
                            File.Replace(BREVIRDB3PARTFILENAME, BREVIRDBFILENAME, brevirZaloha);
                            try
                            {
                                // If Commit fails, the backup is put back as brevir.db3 and made
                                // read-only again, and the exception goes on to the outer catch
                                // for rollback.
                                tr.Commit();
                            }
                            catch
                            {
                                File.Replace(brevirZaloha, BREVIRDBFILENAME, null);
                                File.SetAttributes(BREVIRDBFILENAME, FileAttributes.ReadOnly);
                                throw;
                            }
                            // Set only after both the file swap and the commit succeed; then the
                            // backup is removed and the new brevir.db3 is made read-only.
                            success = true;
                            File.SetAttributes(brevirZaloha, FileAttributes.Normal);
                            File.Delete(brevirZaloha);
                            File.SetAttributes(BREVIRDBFILENAME, FileAttributes.ReadOnly);
                        }

                        catch (Exception exc)
                        {
                            // On any failure the transaction is rolled back, the target is made
                            // read-only again and a leftover brevir.db3part is removed; the
                            // exception is always rethrown, so the method either returns true or
                            // throws.
                            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|chyba pri aplikaci sql prikazu: {1}]",brevirupdater.DisplayName,exc.ToString()));
                            try
                            {
                                System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|zacatek rollbacku u letak.db3:  ]", brevirupdater.DisplayName, DateTime.Now.ToString("s")));
                                tr.Rollback();
                                File.SetAttributes(Path.GetFullPath(brevirPath), FileAttributes.ReadOnly);
                                if (File.Exists(BREVIRDB3PARTFILENAME))
                                {
                                    File.SetAttributes(BREVIRDB3PARTFILENAME, FileAttributes.Normal);
                                    File.Delete(BREVIRDB3PARTFILENAME);
                                }
                            }
                            catch (Exception Exc2)
                            {
                                System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}Chyba pri rollbacku letak.db3 {1}]",brevirupdater.DisplayName,Exc2.ToString()));
                                // A failure during rollback is traced and that second exception is
                                // the one rethrown.
                                throw;
                            }
                            throw ;
                        }
                       

                    

                    }
                    
                    
                    File.SetAttributes(Path.GetFullPath(brevirPath), FileAttributes.ReadOnly);
                    // Change databases are deleted only after success, so a failed run leaves them
                    // in place for another attempt.
                    if (success == true)
                    {
                        foreach (var chPath in chdbPaths)
                        {
                            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|mazani change db {1}]", brevirupdater.DisplayName, chPath));
                            File.SetAttributes(chPath, FileAttributes.Normal);
                            File.Delete(chPath);
                        }
                    }
                    System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|konec aplikace sql skriptu: {1}]", brevirupdater.DisplayName, DateTime.Now.ToString("s")));
                    return success;

                }
            }


        }

        /// <summary>
        /// zjištění zda je potřeba aplikovat patch
        /// </summary>
        /// <returns>true v případě že je potreba / false v případe že neni potřeba</returns>
        public bool IsNeedApplyChangeCommands()
        {
            // The result is true only when the manifest revision equals CORRUPTEDlETAKREVISION and
            // the MISSINGPIL letak row is absent; only then is the plan built and stored.
            string actualLetakRevision = null;
            var success = false;
            bool missPilExis = false;
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|zacatek zjistovani zda je potreba aplikovat patch brevire: {1}]", brevirupdater.DisplayName, DateTime.Now.ToString("s")));
            using (var connection = new SQLiteConnection(this.connectionStringBrevir))
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {

                    var letakRevisionstr = "select value from manifest where property='letakRevision'";
                    cmd.CommandText = letakRevisionstr;

                    using (var readerLetakRev = cmd.ExecuteReader())
                    {
                        // Only the first manifest row is read; with none, the revision stays null
                        // and no repair is reported.
                        if (readerLetakRev.Read())
                        {
                            // The cast throws if the stored value is not text.
                            actualLetakRevision = (string)readerLetakRev.GetValue(0);
                        }
                    }

                    cmd.CommandText = string.Format("select  letakId from letak where letakId = '{0}'", MISSINGPIL);

                    using (var letakread = cmd.ExecuteReader())
                    {
                        // missPilExis is set true when no row comes back or its letakId is null,
                        // that is when the MISSINGPIL row is absent.
                        if (!letakread.Read() || letakread.IsDBNull(0) == true)
                        {
                            missPilExis = true;

                        }
                        else
                        {
                            missPilExis = false;
                        }
                       
                    }
                    
                }
            }
            if (actualLetakRevision == CORRUPTEDlETAKREVISION && missPilExis == true)
            {
                // The plan can come back empty or throw InvalidOperationException; an empty plan
                // still makes this method return true.
                this.chdbPaths = getInstallChangeDbPlan(changeDbDirPath,actualLetakRevision,resultRevision);
                success = true;
            }
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|konec zjistovani zda je potreba aplikovat patch brevire: {2}|{1}| ]", brevirupdater.DisplayName, DateTime.Now.ToString("s"),success.ToString()));
            return success;
        }

        /// <summary>
        /// // zkontroluje existenci páru pátch.dbe3 a brevir
        /// </summary>
        /// <exception cref="ArgumentException">cestu k patch.db3 je chybná nebo patchbrevir.db3 není platná databaze</exception>
        private void checkbrevirpairdb()
        {
            string partDbRevision = null;
           
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|Nacitam letakrevisin z brevirpart.db3: {1}]",brevirupdater.Enabled,resultRevision));
            // Reads the revision of the brevir.db3part written by unpackbrevirdb3; a missing row
            // gives null.
            using (var connection = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", Path.Combine(Path.GetDirectoryName(brevirPath),BREVIRDB3PARTFILENAME))))
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "select value from manifest where property = 'letakRevision'";
                    partDbRevision = cmd.ExecuteScalar() as string;
                }
            }
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|Kontrola zda k resultLetakRevison {1} existuje odpovidajici brevir.db3 pro letak{2}:]", brevirupdater.Enabled, resultRevision, partDbRevision));
            // On mismatch the unpacked file is deleted and the method throws, so
            // ApplyChangeCommands stops before opening the target. Two null values count as a
            // match.
            if (resultRevision != partDbRevision)
            {
                if (File.Exists(BREVIRDB3PARTFILENAME))
                {
                    File.SetAttributes(BREVIRDB3PARTFILENAME, FileAttributes.Normal);
                    File.Delete(BREVIRDB3PARTFILENAME);
                }
                throw new ArgumentException("Není  možné aplikovat skripty na letak.db3 neexistuje odpovídající brevir.db3 - brevir.db3 obsahuje letakRevision: "+ partDbRevision +
                     " cesta k brevir.db3: "+ Path.Combine(Path.GetDirectoryName(this.brevirPath),"brevir.db3"));
            }
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|Kotrola zda novemu resultLetakRevision existuje odpovidajici brevir.db3 - uspech]", brevirupdater.Enabled));
        }

        /// <summary>
        /// vypis nutných change skriptu pro aktualizaci brevíře
        /// </summary>
        /// <param name="changeDbDirPath">adresář kde jsou umisteny change databáze</param>
        /// <param name="actualLetakRevision">revize letakRevision z breviře</param>
        /// <param name="resultLetakRevision">revize na které chceme dostat brevir</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">nejedna se o brevir s HotFix 21</exception>
        private List<string> getInstallChangeDbPlan(string changeDbDirPath, string actualLetakRevision, string resultLetakRevision)
        {
            // Each change database maps its NewLetakRevision to its OriginLetakRevision and its
            // path, and the walk goes backward from the target until an origin equals the actual
            // revision. Example: A moves R0 to R1 and B moves R1 to R2, with target R2 and actual
            // R0. R2 adds B with origin R1, which is not R0. R1 then adds A with origin R0, which
            // matches, so the reversed plan is A, B.
            List<string> path = new List<string>();

            Dictionary<string, string> ChangeLetakChainRevision = new Dictionary<string, string>();
            Dictionary<string, string> ChangeLetakChainPath = new Dictionary<string, string>();

            DateTime actualLetakCreateDate = new DateTime();
            DateTime maximalLetakCreateDate = new DateTime();

            var local_resLetakRevision = resultLetakRevision;
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}| Zacatek nacitani newLetakrevision z changedatabazi|{1}]",brevirupdater.DisplayName,DateTime.Now.ToString("s")));
            foreach (var dbPath in Directory.GetFiles(changeDbDirPath, "change*db3"))
            {

                using (var connection = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", dbPath)))
                {
                    connection.Open();

                    string innerNewLetakRevision = null;
                    string innerOriginLetakRevision = null;
                    using (var cmd = connection.CreateCommand())
                    {
                        var readstring = "select value from manifest where Property='NewLetakRevision'";
                        cmd.CommandText = readstring;
                        using (var readerInnerNewLetakRevision = cmd.ExecuteReader())
                        {

                            while (readerInnerNewLetakRevision.Read())
                            {
                                innerNewLetakRevision = readerInnerNewLetakRevision.GetString(readerInnerNewLetakRevision.GetOrdinal("value"));

                            }
                        };
                        readstring = "select value from manifest where Property='OriginLetakRevision'";
                        cmd.CommandText = readstring;
                        using (var readerInnerOriginLetakRevision = cmd.ExecuteReader())
                        {

                            while (readerInnerOriginLetakRevision.Read())
                            {
                                innerOriginLetakRevision = readerInnerOriginLetakRevision.GetString(readerInnerOriginLetakRevision.GetOrdinal("value"));
                            }
                        };
                       
                        cmd.CommandText = "select value from manifest where property='OriginLetakCreateDate'";
                        System.DateTime.TryParse(cmd.ExecuteScalar() as string,out var originLetakCreateDate);
                        // Year 1 is the default DateTime and means unset; otherwise the earlier
                        // date is kept, so this ends as the earliest OriginLetakCreateDate.
                        if (actualLetakCreateDate.Year == 1)
                        {
                            actualLetakCreateDate = originLetakCreateDate;
                        }
                        else if(actualLetakCreateDate.CompareTo(originLetakCreateDate) > 0)
                        {
                            actualLetakCreateDate = originLetakCreateDate;
                        }
                        cmd.CommandText = "select value from manifest where property='NewLetakCreateDate'";
                        System.DateTime.TryParse(cmd.ExecuteScalar() as string,out var newLetakCreateDate);
                        // Keeps the latest NewLetakCreateDate over all change databases.
                        if(maximalLetakCreateDate.CompareTo(newLetakCreateDate) < 0)
                        {
                            maximalLetakCreateDate = newLetakCreateDate;
                        }
                        // Add throws if two change databases share a NewLetakRevision or if the
                        // value is missing, because the key is then null.
                        ChangeLetakChainRevision.Add(innerNewLetakRevision, innerOriginLetakRevision);
                        ChangeLetakChainPath.Add(innerNewLetakRevision, dbPath);
                        continue;
                    }
                }
            }
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}| Konec nacitani newLetakrevision z changedatabazi|{1}]",brevirupdater.DisplayName , DateTime.Now.ToString("s")));

            string resultRevisionparsed = null;
            bool wasRevisionparsed = false;

            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled,string.Format("[{0}|zacatek vytvareni planu aplikaci changedb databazi]", brevirupdater.DisplayName));
            // A plan is built only if some change database is newer than actualLetakDate and the
            // target revision is produced by one of them.
            if (maximalLetakCreateDate.CompareTo(this.actualLetakDate) > 0 && ChangeLetakChainRevision.ContainsKey(local_resLetakRevision))
            {




                // The walk is bounded by the number of entries, so a cycle of revisions cannot
                // loop forever.
                for ( int i = 0; i != ChangeLetakChainRevision.Count; i++)
                {
                    // A broken chain stops the walk without marking success.
                    if (local_resLetakRevision == null || !ChangeLetakChainRevision.ContainsKey(local_resLetakRevision))
                    {
                        break;
                    }

                    resultRevisionparsed = ChangeLetakChainRevision[local_resLetakRevision];                 
                    path.Add(ChangeLetakChainPath[local_resLetakRevision]);
                    if (resultRevisionparsed == actualLetakRevision)
                    {
                        wasRevisionparsed = true;
                        break;

                    }
                    local_resLetakRevision = resultRevisionparsed;


                }





            }
            System.Diagnostics.Trace.WriteIf(brevirupdater.Enabled, string.Format("[{0}|Reverzni plan aplikaci changedatabazi]", brevirupdater.DisplayName));
            foreach(string s in path)
            {
                System.Diagnostics.Trace.WriteIf(brevirupdater.Enabled,string.Format("[{0}|{1}]",brevirupdater.DisplayName,s));
            }
            System.Diagnostics.Trace.WriteLineIf(brevirupdater.Enabled, string.Format("[{0}|konec vytvareni planu aplikaci changedb databazi]", brevirupdater.DisplayName));

            // If no chain reaches the actual revision, the method throws when even the earliest
            // origin date is later than actualLetakDate, and otherwise returns an empty list.
            if (wasRevisionparsed == false)
            {

                string errmesage = null;
                if (actualLetakCreateDate.CompareTo(this.actualLetakDate) > 0)
                {
                    errmesage = string.Format("Letak.db3 je datumu {0} tento hotfix vyžaduje, aby letak.db3 byl datumu {1}.",this.actualLetakDate.ToShortDateString(),actualLetakCreateDate.ToShortDateString());
                    throw new InvalidOperationException(string.Format("Není možné aktualizaci brevíře: \r\n Důvod:  {0}", errmesage));
                }
                path.Clear();
            }
            else
            {
                // The walk collected newest first, so reversing gives the apply order.
                path.Reverse();
            }
            return path;
        }

        /// <summary>
        /// vytvoreni file brevir.db3part z prvniho casu brevire.part do docasneho umisteni nazvu brevir.db3part
        /// </summary>
        /// <exception cref="SQLiteException">Vzniklá v celku tryCatch</exception>
        private void unpackbrevirdb3()
        {
            // A stale brevir.db3part is removed first because FileMode.CreateNew throws when the
            // file exists.
            if (File.Exists(BREVIRDB3PARTFILENAME) == true)
            {
                File.SetAttributes(BREVIRDB3PARTFILENAME, FileAttributes.Normal);
                File.Delete(BREVIRDB3PARTFILENAME);
            }

            using (var stm = new FileStream(BREVIRDB3PARTFILENAME, FileMode.CreateNew, FileAccess.Write))
            {
              
                // The last planned change database, the one applied last, holds the brevir.db3
                // image in its resultbrevirdb3 table.
                using (var connectionPart = new SQLiteConnection(string.Format("Data Source={0};Read Only=false",chdbPaths[chdbPaths.Count - 1])))
                {
                    connectionPart.Open();

                    using (var cmdPart = connectionPart.CreateCommand())
                    {
                        cmdPart.CommandText = "select brevirdata from resultbrevirdb3; ";

                        using (var updReader = cmdPart.ExecuteReader())
                        {

                            // Every row's blob is appended in read order, so a multi-row image is
                            // written as the concatenation of its rows.
                            while (updReader.Read())
                            {

                                byte[] value = (byte[])updReader.GetValue(updReader.GetOrdinal("brevirdata"));
                                stm.Write(value, 0, value.Length); // zapis bytů do souboru brevir.db3part
                            }

                        }




                    }
                  

                }
            }
        }
    }
}
