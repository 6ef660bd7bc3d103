/*
 * Brings a PostgreSQL schema, named after a SQLite .db3 file, up to the version recorded in that
 * file's manifest table. The file's commands table holds SQL scripts keyed by version number.
 * UpdateSchema first ensures that the target database and the schema, with its role and its
 * manifest table, exist. It then normalises the manifest, compares the schema's stored
 * schemaVersion with the file's version, and replays the missing scripts inside a single
 * transaction. Npgsql is loaded at runtime, and every PostgreSQL connection is created by
 * reflection and used only through IDbConnection and IDbCommand. Three connection strings are
 * built in the constructor: an administrative login to the master database, an administrative
 * login to the target database, and the schema's own role in the target database.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace db3Updater {
    internal class postgreUpdater {

        /// <summary>
        /// When the target database has this name, UpdateSchema skips the existence check and
        /// creation of the database.
        /// </summary>
        public static readonly string MASTER_DB_NAME = "postgres";

        /// <summary>
        /// Trace switch for this class; the default value "1" enables it unless configuration
        /// overrides it.
        /// </summary>
        private BooleanSwitch postgressdb = new BooleanSwitch("postgressdb", "aktualizace readwrite db3 napr. b2bdb.db3, ecommunication.db3", "1");
        /// <summary>
        /// Path of the SQLite file that supplies the manifest version and the per-version SQL
        /// scripts.
        /// </summary>
        private string pgdb3name;
        /// <summary>
        /// Derived from the file name without its extension, and used both as the schema name and
        /// as the login name and password of that schema's role.
        /// </summary>
        private string schemaName;
        private string port;
        /// <summary>
        /// Holds the runtime-loaded Npgsql assembly; each connection method instantiates
        /// Npgsql.NpgsqlConnection from it.
        /// </summary>
        private Assembly npgsqlAssembly;
        private string connectionstringSchemaUser;
        private string connectionStringValvivexUser;
        private string databaseName;
        private string connectionStringMasterDB;

        /// <summary>
        /// Error codes; NpgsqlAssemblyNotFound is passed as a short code when the connector cannot
        /// be loaded.
        /// </summary>
        public enum Errors : short {
            errNoError = 0,
            ArgumentException = 1,
            InvalidOperationException = 2,
            NpgsqlAssemblyNotFound = 3,
            NpgsqlException = 4,
            UnexpectedException = 5
        }

        /// <summary>
        /// Validates its inputs and prepares every connection string, but does not connect;
        /// database work begins with UpdateSchema or the public query methods.
        /// </summary>
        public postgreUpdater(string pgfileName, string pgport, string database) {
            if (pgfileName == null) {
                throw new ArgumentNullException("Nebylo zadan nazev pg souboru pro aktualizaci postgress db");
            }
            if (!File.Exists(pgfileName)) {
                throw new ArgumentException("neexistuje soubor na update schematu pro postgre nazev hledaneho souboru: " + pgfileName);
            }

            this.pgdb3name = pgfileName;
            try {
                // Tries the exact strong-named assembly first; only a FileNotFoundException
                // triggers the looser partial-name load below, and any other load error
                // propagates.
                npgsqlAssembly = Assembly.Load("Npgsql, Version=2.0.11.93, Culture=neutral, PublicKeyToken=5d8b90d52f46fda7, Custom=null");
            }
            catch (FileNotFoundException) {
                npgsqlAssembly = Assembly.LoadWithPartialName("Npgsql, PublicKeyToken=5d8b90d52f46fda7");
                if (npgsqlAssembly == null)
                    throw new Dialog.ApplicationErrNoException("Nepodařilo se zavést do pamněti .NET connector na PostgreSQL server.\nNainstalujte do tohoto počítače \"PostgreSQL .NET Data Provider 2.0\"\nInstalační balíček je možné získat například z \nhttp://ftp.cz.postgresql.org/projects/gborg/npgsql/stable/Npgsql-0.7-ms.net1.1-installer.zip", (short)Errors.NpgsqlAssemblyNotFound);
            }

            // The port is checked only after the assembly load, so a missing connector is reported
            // before a missing port.
            if (pgport == null) {
                throw new System.ArgumentException("nebyl zadan port pro connection string db postgres ");
            }
            this.port = pgport;

            // For example, "C:\data\b2bdb.db3" gives the schema name "b2bdb".
            this.schemaName = Path.GetFileNameWithoutExtension(pgdb3name);
            this.databaseName = database;
            this.connectionStringMasterDB = string.Format(@"Server=127.0.0.1;Port={2};Database={3};User ID={0};Password={1};Encoding=UTF8;CommandTimeout=180;", "valvivex", "DB_PASSWORD_PLACEHOLDER", port, MASTER_DB_NAME);
            // The schema role logs in with its own name as the password, matching the password
            // that createSchema sets when it creates the role.
            this.connectionstringSchemaUser = string.Format(@"Server=127.0.0.1;Port={2};Database={3};User ID={0};Password={1};Encoding=UTF8;CommandTimeout=180;", schemaName, schemaName, port, database);
            this.connectionStringValvivexUser = string.Format(@"Server=127.0.0.1;Port={2};Database={3};User ID={0};Password={1};Encoding=UTF8;CommandTimeout=180;", "valvivex", "DB_PASSWORD_PLACEHOLDER", port, database);
        }

        /// <summary>
        /// Ziskani verze aktualne pouzivaneho schematu
        /// </summary>
        /// <returns></returns>
        public int getSchemaVersion() {
            // Stays -1 when the schema or the manifest row is missing; TryParse sets it to 0 for
            // text that is not a number, so "abc" yields 0.
            int startVersion = -1;
            if (!existSchema()) {
                return -1;
            }
            using (IDbConnection conn = (IDbConnection)Activator.CreateInstance(npgsqlAssembly.GetType("Npgsql.NpgsqlConnection"))) {
                conn.ConnectionString = string.Format(connectionStringValvivexUser);
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand()) {
                    // The schema name is quoted into search_path, so the unqualified manifest
                    // table resolves inside this schema.
                    cmd.CommandText = string.Format(@"SET search_path TO {0};select value from manifest where property = 'schemaVersion'", quoteIdentifier(schemaName));
                    var schemaVersion = (string)cmd.ExecuteScalar();
                    if (string.IsNullOrEmpty(schemaVersion)) {
                        return -1;
                    }
                    Int32.TryParse(schemaVersion, out startVersion);
                }
            }
            Trace.WriteLineIf(postgressdb.Enabled, String.Format("[{0}|zjistovani verze schematu {1}]  verze {2}]", postgressdb.DisplayName, schemaName, startVersion));
            return startVersion;
        }

        /// <summary>
        /// Kontrola existence databaze
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public bool isDbExist(string dbname) {
            // Only a returned row with value 1 sets this to true; no rows means false.
            bool result = false;
            using (IDbConnection conn = (IDbConnection)Activator.CreateInstance(npgsqlAssembly.GetType("Npgsql.NpgsqlConnection"))) {
                // Connects to the master database because the target database may not exist yet.
                conn.ConnectionString = connectionStringMasterDB;
                conn.Open();
                try {
                    using (IDbCommand cmd = conn.CreateCommand()) {
                        cmd.CommandText = "SELECT 1 AS result FROM pg_database WHERE datname=:dbname";
                        addParameter(cmd, "dbname", dbname);
                        using (IDataReader dr = cmd.ExecuteReader()) {
                            while (dr.Read()) {
                                if (!dr.IsDBNull((0)) && dr.GetInt32(0) == 1) {
                                    result = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception e) {
                    Trace.WriteLine(e.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Hlavni metoda aktualizujici schemat
        /// Nejpre zavola metody pro doplneni připadne chybejiciho schematu nebo alespon tabulky manifest v odpovídajícím schematu
        /// Nasledne zjisti verzi aktualniho schematu a nasledne vola metodu executeCommand, ktera na zaklade verze spousti patricny sql kod
        /// pro upravu schematu na verzi aktualni dodavanou v db3 souboru
        /// </summary>
        public void UpdateSchema() {

            try {
                // Skipped for the master database, which is expected to exist; a false result from
                // createDb becomes an InvalidOperationException, caught and rethrown below.
                if (MASTER_DB_NAME != databaseName) {
                    System.Diagnostics.Trace.WriteLine(String.Format("Kontrola existence databaze {1}", DateTime.Now.ToString("o"), databaseName));
                    if (!isDbExist(this.databaseName)) {
                        System.Diagnostics.Trace.WriteLine(String.Format("Databaze {1} neexistuje", DateTime.Now.ToString("o"), databaseName));
                        if (!createDb(this.databaseName)) {
                            throw new InvalidOperationException(String.Format("Nepodařilo se vytvořit databázi: {0}", this.databaseName));
                        }
                    }
                }

                if (!existSchema()) {
                    createSchema();
                }

                // The manifest steps must run before getSchemaVersion, which reads only the
                // 'schemaVersion' row; a schema that still stores 'version' would otherwise look
                // unversioned and be rebuilt from version 0.
                addToPrimaryKeytoManifestTable(schemaName);
                convertVersionToSchemaVersion();

                var dbVersion = "";
                int currentSchemaVersion;
                using (SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", pgdb3name))) {
                    conn.Open();
                    using (SQLiteCommand cmd = conn.CreateCommand()) {
                        // Reads the target version from the SQLite file's own manifest, where it
                        // is stored under 'version', not 'schemaVersion'.
                        cmd.CommandText = "select value from manifest where property = 'version'";
                        dbVersion = (string)cmd.ExecuteScalar();
                        currentSchemaVersion = getSchemaVersion();
                    }
                }
                // Text that is not a number, or a missing value, leaves newestDbVersion at 0.
                Int32.TryParse(dbVersion, out var newestDbVersion);

                // An unversioned schema replays every script from 0 and inserts the manifest row;
                // for example, current 3 and newest 5 replays versions 4 and 5 and updates the
                // row; newest less than or equal to current does nothing.
                if (currentSchemaVersion == -1) {
                    executeSqliteCommand(0, newestDbVersion, true);
                } else if (newestDbVersion > currentSchemaVersion) {
                    executeSqliteCommand(currentSchemaVersion + 1, newestDbVersion, false);
                }
            }
            catch (Exception e) {
                // Every failure is traced here and rethrown unchanged to the caller.
                Trace.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Doplneni primarniho klice do manifestu pokud neexistuje
        /// </summary>
        /// <param name="schemaName"></param>
        private void addToPrimaryKeytoManifestTable(string schemaName) {
            using (IDbConnection conn = (IDbConnection)Activator.CreateInstance(npgsqlAssembly.GetType("Npgsql.NpgsqlConnection"))) {
                conn.ConnectionString = connectionStringValvivexUser;
                conn.Open();
                try {
                    System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|zjistovani zda je potreba pridat primarni klic do tabulky manifest schematu {schemaName}]  ]");
                    using (IDbCommand cmd = conn.CreateCommand()) {
                        // Counts primary-key constraints on manifest in the given schema; the
                        // joins can repeat rows, but only zero versus non-zero matters.
                        var cmdText = string.Format(@"SELECT count(*)FROM information_schema.table_constraints AS tc "
                                                  + $" JOIN information_schema.key_column_usage AS kcu ON tc.constraint_name = kcu.constraint_name "
                                                  + $" JOIN information_schema.constraint_column_usage AS ccu ON ccu.constraint_name = tc.constraint_name "
                                                  + " WHERE constraint_type = 'PRIMARY KEY' AND tc.table_name='manifest' and tc.constraint_schema = :schemaName;");
                        cmd.CommandText = cmdText;
                        addParameter(cmd, "schemaName", schemaName);
                        var result = cmd.ExecuteScalar();
                        // count(*) returns bigint, hence the cast to long; when a key already
                        // exists, nothing is altered, so repeated runs leave the table unchanged.
                        if ((long)result == 0) {
                            System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|Pridani primarniho klice do tabulky manifest  schematu{schemaName}]  ]");
                            cmdText = string.Format(@"SET search_path TO {0};ALTER TABLE manifest ADD PRIMARY KEY(property);", quoteIdentifier(schemaName));
                            // The ALTER statement has no parameters, so the schemaName parameter
                            // from the count query is removed before reuse.
                            cmd.Parameters.Clear();
                            cmd.CommandText = cmdText;
                            cmd.ExecuteReader();
                        }
                    }
                }
                catch (Exception npgsqlEx) {

                    // Writes the exception to standard error using code page 852 and to the trace,
                    // then rethrows it.
                    using (StreamWriter errout = new StreamWriter(Console.OpenStandardError(), Encoding.GetEncoding(852))) {
                        errout.WriteLine(npgsqlEx.ToString());
                        System.Diagnostics.Trace.WriteLine(npgsqlEx.ToString());
                        throw;
                    }
                }

            }
        }

        /// <summary>
        /// Prepsani ukladani verze do manifestu z property version na property schemaVersion 
        /// </summary>
        private void convertVersionToSchemaVersion() {
            using (IDbConnection conn = (IDbConnection)Activator.CreateInstance(npgsqlAssembly.GetType("Npgsql.NpgsqlConnection"))) {
                // Runs as the schema's own role in the target database.
                conn.ConnectionString = connectionstringSchemaUser;
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand()) {
                    // Renames the row in place; if no 'version' row exists, the update matches
                    // nothing and leaves the manifest as it is.
                    cmd.CommandText = string.Format(@"SET search_path TO {0}; update manifest set property = 'schemaVersion' where property = 'version'", quoteIdentifier(schemaName));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Vytvoreni databaze;
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        private bool createDb(string dbname) {
            bool result = false;
            using (IDbConnection conn = (IDbConnection)Activator.CreateInstance(npgsqlAssembly.GetType("Npgsql.NpgsqlConnection"))) {
                // The database is owned by the fixed administrative role, with UTF8 encoding and
                // Czech collation; the name is quoted because identifiers cannot be sent as
                // parameters.
                string sql = $@"CREATE DATABASE {quoteIdentifier(dbname)} WITH OWNER = valvivex ENCODING = 'UTF8' TABLESPACE = pg_default LC_COLLATE = 'Czech, Czech Republic' LC_CTYPE = 'Czech, Czech Republic' CONNECTION LIMIT = -1;";
                // CREATE DATABASE runs through the master-database connection with no transaction
                // around it.
                conn.ConnectionString = connectionStringMasterDB;
                conn.Open();
                try {
                    using (IDbCommand cmd = conn.CreateCommand()) {
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                    result = true;
                }
                catch (Exception e) {
                    // Failures are only traced; the caller sees false and decides whether to
                    // throw.
                    Trace.WriteLine(e.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Vytvoreni schematu a uzivatel s prislusnymi pravy
        /// </summary>
        private void createSchema() {
            // Uses the administrative login on the target database, and does all role and schema
            // work in one transaction so that a failure rolls everything back.
            using (IDbConnection conn = (IDbConnection)Activator.CreateInstance(npgsqlAssembly.GetType("Npgsql.NpgsqlConnection"))) {
                conn.ConnectionString = connectionStringValvivexUser;
                conn.Open();

                // begin transaction 
                using (IDbTransaction tr = conn.BeginTransaction()) {
                    try {
                        System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}]|Zacatek Zjistovani poctu roli");
                        long numUserRows;
                        using (IDbCommand checkDuplicate = conn.CreateCommand()) {
                            // Checks whether a login role with the schema's name already exists;
                            // that decides between reusing the role and creating it.
                            checkDuplicate.CommandText = @"SELECT COUNT(*) FROM pg_catalog.pg_user u WHERE u.usename = :userName";
                            addParameter(checkDuplicate, "userName", schemaName);
                            numUserRows = Convert.ToInt64(checkDuplicate.ExecuteScalar());
                        }
                        System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}]|Konec zjistuji poctu roli");

                        if (numUserRows > 0) {
                            long numCreatedSchemes = 0;
                            using (IDbCommand checkDuplicate = conn.CreateCommand()) {
                                //duplicita schema
                                System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}]|Zacatek Zjistovani poctu schemat");
                                // The catalog-qualified information_schema must name the connected
                                // database, which is why databaseName is quoted in front of it.
                                checkDuplicate.CommandText = String.Format(@"SELECT count(*) FROM {0}.information_schema.schemata WHERE schema_name = :schemaName;", quoteIdentifier(databaseName));
                                addParameter(checkDuplicate, "schemaName", schemaName);
                                numCreatedSchemes = Convert.ToInt64(checkDuplicate.ExecuteScalar());
                                System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}]|Konec zjistuji poctu schemat");
                            }

                            if (numCreatedSchemes == 0) {
                                System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|zacatek vytvareni schematu {schemaName}]  ]");
                                using (IDbCommand cmd = conn.CreateCommand()) {
                                    // AUTHORIZATION makes the role named after the schema its
                                    // owner, and the manifest table is created inside the new
                                    // schema with property as its primary key.
                                    cmd.CommandText = string.Format("CREATE SCHEMA {0} AUTHORIZATION {0} CREATE TABLE manifest(property name PRIMARY KEY, value text) WITH (OIDS = FALSE);", quoteIdentifier(schemaName));
                                    cmd.ExecuteNonQuery();
                                    Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|vytvoreni schematu {schemaName}] ]");
                                }
                            }

                            Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}]|Role je již vytvořena");
                            tr.Commit();
                        } else {
                            System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|zacatek vytvareni schematu {schemaName}]  ]");
                            using (IDbCommand cmd = conn.CreateCommand()) {
                                // Creates the role with its own name as the password, which
                                // connectionstringSchemaUser relies on; quoteLiteral escapes
                                // quotes and backslashes in that password.
                                cmd.CommandText = $@"DROP ROLE IF EXISTS {quoteIdentifier(schemaName)};CREATE ROLE {quoteIdentifier(schemaName)} LOGIN PASSWORD {quoteLiteral(schemaName)} NOINHERIT VALID UNTIL 'infinity';";
                                cmd.ExecuteNonQuery();
                                Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|vytvoreni role {schemaName}] ]");

                                cmd.CommandText = string.Format("CREATE SCHEMA {0} AUTHORIZATION {0} CREATE TABLE manifest(property name PRIMARY KEY, value text) WITH (OIDS = FALSE);", quoteIdentifier(schemaName));
                                cmd.ExecuteNonQuery();
                                Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|vytvoreni schematu {schemaName}] ]");

                                tr.Commit();
                            }
                        }
                    }
                    catch (Exception npgsqlEx) {
                        // The rethrow from the first block is caught again by the inner catch,
                        // which logs it a second time and rethrows it, as it does for a failed
                        // rollback.
                        using (StreamWriter errout = new StreamWriter(Console.OpenStandardError(), Encoding.GetEncoding(852))) {
                            try {
                                errout.WriteLine(npgsqlEx.ToString());
                                System.Diagnostics.Trace.WriteLine(npgsqlEx.ToString());
                                tr.Rollback();
                                throw;
                            }
                            catch (Exception ex) {
                                errout.WriteLine(ex.ToString());
                                System.Diagnostics.Trace.WriteLine(ex.ToString());
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Metoda postupne vypise a spousti sql prikazy pro vytvareni/update schematu a uzol odpovidajiciho startVersion a endVersion
        /// v pripade vytvareni noveho schematu dopisuje jeste verzi schematu do manifestu
        /// </summary>
        /// <param name="startVersion"></param>
        /// <param name="endVersion"></param>
        /// <param name="newCreated"></param>
        private void executeSqliteCommand(int startVersion, int endVersion, bool newCreated) {
            System.Diagnostics.Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|zacatek update schematu {schemaName}] z verze {startVersion} na verzi {endVersion} nove vytvareno {newCreated.ToString()}]");
            using (SQLiteConnection connSqlite = new SQLiteConnection(string.Format("Data Source={0};Read Only=false", pgdb3name))) {
                connSqlite.Open();
                using (IDbConnection connPostgres = (IDbConnection)Activator.CreateInstance(npgsqlAssembly.GetType("Npgsql.NpgsqlConnection"))) {
                    // Scripts run as the schema's role, so the objects they create are owned by
                    // that role.
                    connPostgres.ConnectionString = connectionstringSchemaUser;
                    connPostgres.Open();
                    using (IDbCommand updatesProvider = connPostgres.CreateCommand())
                    using (SQLiteCommand commandsProvider = connSqlite.CreateCommand())
                    using (IDbTransaction tr = connPostgres.BeginTransaction()) {
                        // Keeps the last command fragment that was read, so the failure trace
                        // shows which script text was involved.
                        string sqlCommand = null;
                        try {
                            string referenceVersion = null;
                            // Runs from startVersion to endVersion inclusive; for example, 4 to 5
                            // runs exactly two passes.
                            for (int i = startVersion; i != endVersion + 1; i++) {
                                commandsProvider.CommandText = $"select command from commands where version=@Version";
                                var version = new SQLiteParameter("Version");
                                version.DbType = DbType.Int32;
                                version.Value = i;
                                commandsProvider.Parameters.Add(version);
                                Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|update schematu {schemaName}] na verze {i.ToString()} ]");
                                using (var d = commandsProvider.ExecuteReader()) {
                                    StringBuilder sb = new StringBuilder();
                                    // All command rows for one version are joined in reader order,
                                    // with no separator, and executed as a single script.
                                    while (d.Read()) {
                                        sqlCommand = d.GetString(d.GetOrdinal("command")); 
                                        sb.Append(sqlCommand);
                                    }
                                    updatesProvider.CommandText = sb.ToString();

                                    Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|pred vykonani sql skriptu {schemaName}] verze schematu{i.ToString()}]");
                                    updatesProvider.ExecuteNonQuery();
                                    Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|po vykonani sql skriptu {schemaName}] verze schematu{i.ToString()}]");
                                }
                                Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|konec update schematu {schemaName}] na verzi {i.ToString()} ]");
                                // After the loop, this holds the last applied version, which
                                // equals endVersion.
                                referenceVersion = i.ToString();
                            }

                            // A newly created schema has no 'schemaVersion' row yet and needs an
                            // insert; an existing one has the row updated.
                            if (newCreated) {
                                Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|před insert do manifestu] ]");
                                updatesProvider.CommandText = string.Format("SET search_path TO {0};insert into manifest values('schemaVersion','{1}');", quoteIdentifier(schemaName), referenceVersion.ToString());
                                Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|po insert do manifestu] ]");
                            } else {
                                Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|před update  manifestu] ]");
                                updatesProvider.CommandText = string.Format("SET search_path TO {0};update manifest set value = '{1}' where property = 'schemaVersion';", quoteIdentifier(this.schemaName), referenceVersion.ToString());
                                Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|po update  manifestu] ]");
                            }
                            // Executes whichever manifest statement was chosen above, inside the
                            // same transaction as the scripts.
                            updatesProvider.ExecuteNonQuery();
                            tr.Commit();
                            Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|konec update schematu {schemaName}] z verze {startVersion} na verzi {endVersion} nove vytvařeno {newCreated.ToString()}]");

                        }
                        catch (Exception e) {
                            try {
                                Trace.WriteLine("rollback nastala vyjímka" + e.ToString());
                                Trace.WriteLine("sql command " + sqlCommand);
                                tr.Rollback();
                            }
                            catch (Exception ex) {
                                Trace.WriteLine("nastala vyjímka při rolbacku "+ ex.ToString());
                                // A failed rollback rethrows the rollback error; otherwise the
                                // original exception is rethrown below.
                                throw;
                            }
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Testuje zda v databazi existuje schema s prislusnym jmenem
        /// </summary>
        /// <returns></returns>
        private bool existSchema() {
            bool result = false;

            using (IDbConnection conn = (IDbConnection)Activator.CreateInstance(npgsqlAssembly.GetType("Npgsql.NpgsqlConnection"))) {
                conn.ConnectionString = string.Format(connectionStringValvivexUser);
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand()) {
                    // Matches by name only, within the database that connectionStringValvivexUser
                    // opens.
                    cmd.CommandText = @"select count(*) from information_schema.schemata where schema_name = :schemaName";
                    addParameter(cmd, "schemaName", schemaName);
                    if ((long)cmd.ExecuteScalar() > 0) {
                        result = true;
                    }
                }
            }
            Trace.WriteLineIf(postgressdb.Enabled, $"[{postgressdb.DisplayName}|zjistovani existence schematu {schemaName}]  vysledek {result}]");
            return result;
        }

        private static string quoteIdentifier(string name) {
            // Wraps the name in double quotes and doubles embedded quotes, so my"db becomes
            // "my""db"; null becomes an empty quoted identifier.
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        private static string quoteLiteral(string value) {
            // Builds an E'' escape-string literal, doubling backslashes and single quotes: a'b\c
            // becomes E'a''b\\c'.
            return "E'" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        /// <summary>
        /// The name is given without the ':' prefix used in the SQL text; a null value is sent as
        /// DBNull.
        /// </summary>
        private static void addParameter(IDbCommand cmd, string name, object value) {
            IDbDataParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(parameter);
        }
    }
}
