using System;
using System.IO;
using Xunit;

namespace db3Updater.Tests
{
    /// <summary>Updating emessage.db3, b2bdb.db3 and ecommunication.db3 to the current schema version; the command line.</summary>
    public class LocalDatabaseTests : IDisposable
    {
        private readonly string dir = Updater.NewFolder();

        public void Dispose()
        {
            Updater.DeleteFolder(dir);
        }

        [Fact]
        public void Emessage_NewFile_IsCreatedAtCurrentSchemaVersion()
        {
            var db = Path.Combine(dir, "emessage.db3");

            var r = Updater.Run("-b", db);

            Assert.Equal(0, r.ExitCode);
            Assert.Equal("10", Updater.SchemaVersion(db));
            Assert.Contains("deleted", Updater.Column(db, "select name from pragma_table_info('dosle')"));
            Assert.Contains("smscontext", Updater.Column(db, "select name from pragma_table_info('archiv')"));
        }

        [Fact]
        public void B2bdb_AtVersionOne_RunsOnlyTheLaterScriptAndLogs()
        {
            var db = Path.Combine(dir, "b2bdb.db3");
            var log = Path.Combine(dir, "update.log");
            Updater.Exec(db, "create table b2b (typpozadavku INT, PRIMARY KEY (typpozadavku));"
                + "create table manifest(property varchar(100) not null primary key, value varchar(200));"
                + "insert into manifest (property, value) values ('schemaVersion', '1');"
                + "insert into b2b values (7);");

            var r = Updater.Run("-l", log, "-b", db);

            Assert.Equal(0, r.ExitCode);
            Assert.Equal("2", Updater.SchemaVersion(db));
            Assert.Equal(7, Convert.ToInt32(Updater.Scalar(db, "select typpozadavku from b2b")));
            Assert.Contains("b2bdb.db3", File.ReadAllText(log));
        }

        [Fact]
        public void Ecommunication_NewFile_AllScriptsApplyInOrder()
        {
            var db = Path.Combine(dir, "ecommunication.db3");

            var r = Updater.Run("-b", db);

            Assert.Equal(0, r.ExitCode);
            Assert.Equal("11", Updater.SchemaVersion(db));
            Assert.DoesNotContain("rollback", r.Error);
            Assert.Equal(1, Convert.ToInt32(Updater.Scalar(db, "select count(*) from sqlite_master where name = 'BookOfSubmissionAttachment'")));
            Assert.Contains("UserDescription", Updater.Column(db, "select name from pragma_table_info('BookOfSubmissions')"));
        }

        [Fact]
        public void Ecommunication_AtVersionOne_RunsOnlyTheLaterScripts()
        {
            var db = Path.Combine(dir, "ecommunication.db3");
            Updater.Exec(db, "create table manifest(property varchar(100) not null primary key, value varchar(200));"
                + "insert into manifest (property, value) values ('schemaVersion', '1');"
                + "create table BookOfSubmissions(GUID uniqueidentifier not null primary key, Created datetime not null);");

            var r = Updater.Run("-b", db);

            Assert.Equal(0, r.ExitCode);
            Assert.Equal("11", Updater.SchemaVersion(db));
            Assert.DoesNotContain("rollback", r.Error);
            Assert.Contains("PeriodTo", Updater.Column(db, "select name from pragma_table_info('BookOfSubmissions')"));
        }

        [Fact]
        public void BrokenB2bdb_GivesMinusTwo_AndTheNextDatabaseIsStillUpdated()
        {
            var bad = Path.Combine(dir, "b2bdb.db3");
            File.WriteAllText(bad, "this is no sqlite database, just some text of sufficient length to be read");
            var good = Path.Combine(dir, "emessage.db3");

            var r = Updater.Run("-b", bad, "-b", good);

            Assert.Equal(-2, r.ExitCode);
            Assert.Contains("eKontrolu", r.Error);
            Assert.Equal("10", Updater.SchemaVersion(good));
        }

        [Fact]
        public void BrokenEmessage_StopsWithMinusSix()
        {
            var bad = Path.Combine(dir, "emessage.db3");
            File.WriteAllText(bad, "this is no sqlite database, just some text of sufficient length to be read");
            var next = Path.Combine(dir, "b2bdb.db3");

            var r = Updater.Run("-b", bad, "-b", next);

            Assert.Equal(-6, r.ExitCode);
            Assert.False(File.Exists(next));
        }

        [Theory]
        [InlineData(new string[0], "alespoň jeden parametr -b")]
        [InlineData(new[] { "-x", "-b", "emessage.db3" }, "neznamý parametr \"x\"")]
        public void BadCommandLine_GivesMinusOne(string[] args, string message)
        {
            var r = Updater.Run(args);

            Assert.Equal(-1, r.ExitCode);
            Assert.Contains(message, r.Error);
        }
    }
}
