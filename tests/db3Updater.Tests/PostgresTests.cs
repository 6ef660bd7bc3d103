using System;
using System.IO;
using Npgsql;
using Xunit;

namespace db3Updater.Tests
{
    /// <summary>
    /// Updating a PostgreSQL schema from a .pg command file against the PostgreSQL server on 127.0.0.1 that .ci/run
    /// starts (user valvivex with the code's password; port from DB3UPDATER_PG_PORT, default 5433).
    /// </summary>
    public class PostgresTests : IDisposable
    {
        private static readonly string Port = Environment.GetEnvironmentVariable("DB3UPDATER_PG_PORT") ?? "5433";

        private readonly string dir = Updater.NewFolder();
        private readonly string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string database;
        private readonly string schema;

        public PostgresTests()
        {
            database = "db3upd_" + suffix;
            schema = "ordinace_" + suffix;
        }

        public void Dispose()
        {
            using (var conn = Open("postgres"))
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "DROP DATABASE IF EXISTS \"" + database + "\" WITH (FORCE); DROP ROLE IF EXISTS \"" + schema + "\";";
                cmd.ExecuteNonQuery();
            }
            Updater.DeleteFolder(dir);
        }

        [Fact]
        public void PgFile_CreatesDatabaseSchemaAndRole_ThenRunsOnlyTheNewerCommands()
        {
            var pg = Path.Combine(dir, schema + ".pg");
            var conf = Path.Combine(dir, "cgmserver.conf");
            File.WriteAllText(conf, "port = " + Port + "\n");
            Updater.Exec(pg, "create table manifest(property text primary key, value text);"
                + "create table commands(version int, command text);"
                + "insert into manifest values ('version', '1');"
                + "insert into commands values (0, 'create table pacient(id int primary key, jmeno text);'),"
                + " (1, 'alter table pacient add column rc text;');");

            var first = Updater.Run("-b", database + ";" + pg, "-p", conf);

            Assert.Equal(0, first.ExitCode);
            Assert.Equal("1", SchemaVersion());
            Assert.Equal(1L, Count("select count(*) from information_schema.columns where table_schema = @s and table_name = 'pacient' and column_name = 'rc'"));

            Updater.Exec(pg, "update manifest set value = '2';"
                + "insert into commands values (2, 'create table navsteva(id int primary key, pacient int references pacient(id));');");

            var second = Updater.Run("-b", database + ";" + pg, "-p", conf);

            Assert.Equal(0, second.ExitCode);
            Assert.Equal("2", SchemaVersion());
            Assert.Equal(1L, Count("select count(*) from information_schema.tables where table_schema = @s and table_name = 'navsteva'"));
        }

        [Fact]
        public void PgFileMissing_GivesMinusOne()
        {
            var conf = Path.Combine(dir, "cgmserver.conf");
            File.WriteAllText(conf, "port = " + Port + "\n");

            var r = Updater.Run("-b", database + ";" + Path.Combine(dir, schema + ".pg"), "-p", conf);

            Assert.Equal(-1, r.ExitCode);
            Assert.Contains("neexistuje soubor", r.Error);
        }

        [Fact]
        public void Port_ComesFromCgmserverConf_ElseFromPostgresqlConf()
        {
            // PostgreSQL's own postgresql.conf ends its port line with a comment
            var pgconf = Path.Combine(dir, "postgresql.conf");
            File.WriteAllText(pgconf, "# settings\nlisten_addresses = '127.0.0.1'\nport = 5439\t\t\t\t# (change requires restart)\n");

            Assert.Equal("5439", PostgresConfig.ResolvePgPort(pgconf));

            File.WriteAllText(Path.Combine(dir, "cgmserver.conf"), "Port = 6543\n");

            Assert.Equal("6543", PostgresConfig.ResolvePgPort(pgconf));
        }

        private NpgsqlConnection Open(string db)
        {
            var conn = new NpgsqlConnection("Host=127.0.0.1;Port=" + Port + ";Username=valvivex;Password=DB_PASSWORD_PLACEHOLDER;Pooling=false;Database=" + db);
            conn.Open();
            return conn;
        }

        private string SchemaVersion()
        {
            using (var conn = Open(database))
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "select value from \"" + schema + "\".manifest where property = 'schemaVersion'";
                return (string)cmd.ExecuteScalar();
            }
        }

        private long Count(string sql)
        {
            using (var conn = Open(database))
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("s", schema);
                return (long)cmd.ExecuteScalar();
            }
        }
    }
}
