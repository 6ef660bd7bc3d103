/*
 * Recognises one particular brevir.db3 and patches it with an SQL script embedded in the assembly.
 * IsWrongBrevir needs two exact matches: one manifest row with a fixed revision value and one kl
 * row with a fixed kod and pilid. FixBrevir reads the resource "zaplatabrevir.update.sql" and runs
 * it as a single command in one transaction. Each method opens its own connection from the path
 * checked in the constructor.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace db3Updater
{

    internal class brevirdatabase
    {
        readonly string connectionString;
        public brevirdatabase(string db3FilePath)
        {
            if (db3FilePath == null)
            {
                throw new ArgumentNullException("nebyla zadana cesta k souboru brevir.db3");
            }
            if (!File.Exists(db3FilePath))
            {
                throw new ArgumentException("zadany soubor brevir.db3 neexistuje");
            }

            // The file must exist at construction; each later call opens a fresh connection from
            // this string.
            this.connectionString = string.Format("Data Source={0};Read Only=false", db3FilePath);
        }
        /// <summary>
        /// Spraxny sql skript pro opravu
        /// </summary>
        public void FixBrevir()
        {

            using (var conn = new SQLiteConnection(this.connectionString))
            {
                conn.Open();
                string setDbSyncToOff = "PRAGMA synchronous=OFF;";
                string update;
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = setDbSyncToOff;
                    cmd.ExecuteScalar();
                }
                using (var tr = conn.BeginTransaction())
                {
                    using (Stream updrdr = Assembly.GetExecutingAssembly().GetManifestResourceStream("zaplatabrevir.update.sql"))
                    {
                        update = new StreamReader(updrdr).ReadToEnd();
                    }
                    using (var cmd = conn.CreateCommand())
                    {
                        // The whole script is one command text, and System.Data.SQLite runs each
                        // of its statements in turn. Commit happens only after all of them finish;
                        // if one throws, the transaction is disposed uncommitted and its changes
                        // are rolled back.
                        cmd.CommandText = update;
                        cmd.Transaction = tr;
                        cmd.ExecuteNonQuery();
                        tr.Commit();
                    }

                }
            }
        }

        /// <summary>
        /// kontrola zda vámi zadaný soubor brevir.db3 je brevíř kterej je potřeba opravit.
        /// </summary>
        /// <returns></returns>
        public bool IsWrongBrevir()
        {
            bool yes = false;

            using (var conn = new SQLiteConnection(this.connectionString))
            {
                conn.Open();

                string revisionValCheck = "select count(*) from manifest where property = 'revision' and value = '{8C48A7C3-CAAF-499B-BA40-9BB2315FAD6E}';";

                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = revisionValCheck;
                   var obj = cmd.ExecuteScalar();
                     // SQLite returns count(*) as a 64-bit integer, hence the cast to long; a
                     // count other than exactly one means this is not the database to fix.
                     if((long)obj == 1L)
                        { 
                            var revisionCheckCountVal = "select count(kl.kod) from kl where kl.kod = 25413 and kl.pilid = 'http:\\\\www.emea.europa.eu\\humandocs\\pdfs\\epar\\fosavance\\emea-combined-h619cs.pdf'";
                            cmd.CommandText = revisionCheckCountVal;
                            
                          


                            var value2 = cmd.ExecuteScalar();

                         // Both counts must be exactly one for the file to be reported as needing
                         // the fix.
                         if ((long)value2 == 1L)
                                {
                                    yes = true;
                                }   
                        } 
                }
                return yes;
            };
          

        }
    }
}
