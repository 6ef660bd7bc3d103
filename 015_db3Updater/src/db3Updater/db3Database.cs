/*
 * Upgrades a read-write SQLite database by running, in list order, each SQL script whose index is
 * at or above the schemaVersion stored in the file's manifest table. getVersion reports 0 for a
 * missing or empty file, so every script is run in that case. UpdateDatabase then opens a fresh
 * connection and transaction per script, so each script commits or rolls back on its own.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace db3Updater
{
    class db3Database
    {
        string connectionString;
        string databaseFilePath;
        /// <summary>
        /// Ordered upgrade scripts. Index i is run when the stored version is i or lower, so the
        /// list length is the schema version the database is brought to.
        /// </summary>
        List<string> versionscripts;
        /// <summary>
        /// Gates the Trace output of this class. The default value "1" switches it on unless
        /// configuration overrides it.
        /// </summary>
        private BooleanSwitch db3database = new BooleanSwitch("db3database", "aktualizace readwrite db3 napr. b2bdb.db3, ecommunication.db3", "1");
        /// <summary>
        /// konstruktor tridy 
        /// </summary>
        /// <param name="db3Path">cesta k souboru s databazi</param>
        /// <param name="versionScripts">podle indexu lisu SQLscriptu vi na ktere verzi scriptu je databaze</param>
        public db3Database(string db3Path, List<String> versionScripts)
        {
            if (db3Path == null)
            {
                throw new ArgumentException("Nebyla zadana cesta k souboru s databazi");
            }
            if (versionScripts == null)
            {
                throw new ArgumentException("Nebyl zadan seznam s sqlscripty ");
            }
            this.databaseFilePath = db3Path;
            this.connectionString = String.Format("Data Source={0};Read Only=false", this.databaseFilePath);
            this.versionscripts = versionScripts;
        }
        /// <summary>
        /// zpusti aktualizaci databaze tak aby byla ve stavu v dany aktualizacnim baliku
        /// </summary>
        public void UpdateDatabase()
        {
            // vytvor soubory a skripty tolik kolik neni neni aplikovano tak pokud 
            // index scriptu je mensi nez sritptu tak je potreba upgradovat data

            int version = this.getVersion();


            // Nothing runs when the stored version already equals or exceeds the script count.
            // Example: with version 2 and five scripts, indices 2, 3 and 4 run, and the trace
            // reports versions 3, 4 and 5.
            if (this.versionscripts.Count > version)
            {
                for (int i = version; i != this.versionscripts.Count; i++)
                {
                    // A separate connection and transaction per script means the scripts before a
                    // failing one stay committed.
                    using (SQLiteConnection connection = new SQLiteConnection(this.connectionString))
                    {
                        connection.Open();
                        using (SQLiteTransaction trans = connection.BeginTransaction())
                        {
                            try
                            {
                                using (SQLiteCommand cmd = connection.CreateCommand())
                                {
                                    // The whole script text, which may hold several statements, is
                                    // executed as one command inside the transaction.
                                    cmd.CommandText += versionscripts[i];
                                    cmd.Transaction = trans;
                                    cmd.ExecuteScalar();
                                    trans.Commit();
                                    Trace.WriteLineIf(this.db3database.Enabled, String.Format("[{0}|vykonani transakce u {1}]  povyseno na verzi schematu {2}]", this.db3database.DisplayName, this.databaseFilePath, i + 1));
                                }
                            }
                            catch (Exception)
                            {
                                // Rollback progress goes to standard error in code page 852 as
                                // well as to Trace, so it shows even with the switch off.
                                using (StreamWriter sw = new StreamWriter(Console.OpenStandardError(), System.Text.Encoding.GetEncoding(852)))
                                {
                                    try
                                    {
                                        sw.WriteLine(String.Format("[{0}|zacetek rollbacku databaze: {1}| na verzi: {2}]", db3database.DisplayName, DateTime.Now.ToString("s"), version));
                                        Trace.WriteLineIf(this.db3database.Enabled, String.Format("[{0}|zacetek rollbacku databaze: {1}| na verzi: {2}]", this.db3database.DisplayName, DateTime.Now.ToString("s"), version));

                                        trans.Rollback();
                                        sw.WriteLine(String.Format("[{0}| konec rollbacku uspesny: {1}]", this.db3database.DisplayName, DateTime.Now.ToString("s")));

                                        Trace.WriteLineIf(this.db3database.Enabled, String.Format("[{0}| konec rollbacku uspesny: {1}]", this.db3database.DisplayName, DateTime.Now.ToString("s")));
                                    }
                                    catch (Exception ex1)
                                    {
                                        sw.WriteLine(String.Format("[{0}|Chyba pri rollbacku databaze: {1} chybova hlaska {2}]", this.db3database.DisplayName, Path.GetFileName(this.databaseFilePath), ex1.ToString()));
                                        Trace.WriteLineIf(this.db3database.Enabled, String.Format("[{0}|Chyba pri rollbacku databaze: {1} chybova hlaska {2}]", this.db3database.DisplayName, Path.GetFileName(this.databaseFilePath), ex1.ToString()));

                                        // A failed rollback is rethrown to the caller.
                                        throw;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the version stored as text under schemaVersion in the manifest table. A missing
        /// or zero-length file counts as version 0 and is not opened. A missing or non-integer
        /// value throws InvalidOperationException, because TryParse fails on null as well.
        /// </summary>
        protected int getVersion()
        {
            int retval = 0;
            string sqlScript = null;
            if (!File.Exists(this.databaseFilePath))
            {
                retval = 0;
                Trace.WriteLineIf(this.db3database.Enabled, "verze databazoveho schema " + Path.GetFileName(this.databaseFilePath) + " verze " + retval);
                return retval;
            }
            FileInfo fileL = new FileInfo(this.databaseFilePath);
            if (fileL.Length == 0)
            {
                retval = 0;
                Trace.WriteLineIf(this.db3database.Enabled, String.Format("[{0}|{1}|]", "aktualni verze db schema " + Path.GetFileName(this.databaseFilePath) + " - soubor existuje ma 0 delku verzi dam " + retval, "pozadovana verze db schema " + this.versionscripts.Count.ToString()));
                return retval;
            }
            using (SQLiteConnection connection = new SQLiteConnection(this.connectionString))
            {
                connection.Open();

                sqlScript = "select value from manifest where property = 'schemaVersion';";
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sqlScript;
                    String val = (String)cmd.ExecuteScalar();
                    if (!Int32.TryParse(val, out retval))
                    {
                        throw new InvalidOperationException("nepodarilo se zkonvertovat verzi databaze na int verze z databaze: :" + val);
                    }
                }
                Trace.WriteLineIf(this.db3database.Enabled, String.Format("[{0}|{1}|]", "aktualni verze db schema " + Path.GetFileName(this.databaseFilePath) + " je: " + retval, " pozadovana verze db schema: " + this.versionscripts.Count.ToString()));

            }

            return retval;
        }

    }
}
