using System;
using System.IO;
using Xunit;

namespace db3Updater.Tests
{
    /// <summary>Checking brevir.db3 and patching letak.db3/brevir.db3 from a chain of change*.db3 files.</summary>
    public class BrevirTests : IDisposable
    {
        private const string BadRevision = "{8C48A7C3-CAAF-499B-BA40-9BB2315FAD6E}";
        private const string BadPil = @"http:\\www.emea.europa.eu\humandocs\pdfs\epar\fosavance\emea-combined-h619cs.pdf";

        private readonly string dir = Updater.NewFolder();
        private readonly string letak;
        private readonly string brevir;
        private readonly string changes;

        public BrevirTests()
        {
            letak = Path.Combine(dir, "letak.db3");
            brevir = Path.Combine(dir, "brevir.db3");
            changes = Path.Combine(dir, "changes");
            Directory.CreateDirectory(changes);
        }

        public void Dispose()
        {
            Updater.DeleteFolder(dir);
        }

        [Fact]
        public void BrevirCheck_KnownBadRevision_EndsWellAndLeavesTheFileReadOnly()
        {
            Updater.Exec(brevir, "create table manifest(property text primary key, value text);"
                + "create table kl(kod int, pilid text);"
                + "insert into manifest values ('revision', @p0);"
                + "insert into kl values (25413, @p1);", BadRevision, BadPil);

            var r = Updater.Run("-b", brevir);

            Assert.Equal(0, r.ExitCode);
            Assert.True(Updater.IsReadOnly(brevir));
        }

        [Fact]
        public void BrevirCheck_FileWithoutManifest_GivesMinusFour()
        {
            Updater.Exec(brevir, "create table kl(kod int, pilid text);");

            var r = Updater.Run("-b", brevir);

            Assert.Equal(-4, r.ExitCode);
            Assert.Contains("chyba pri fixu brevire", r.Error);
            Assert.True(Updater.IsReadOnly(brevir));
        }

        [Fact]
        public void LetakPatch_ChainOfTwoChanges_AppliedInOrder_BrevirSwapped_ChangesDeleted()
        {
            MakeLetak("R0", "2021-01-01T00:00:00");
            MakeBrevir(brevir, "R0");
            MakeChange("change1.db3", "R0", "R1", "2021-01-01T00:00:00", "2021-02-01T00:00:00", "L1",
                "insert into lek values (2, 'B')", "update manifest set value = 'R1' where property = 'letakRevision'");
            MakeChange("change2.db3", "R1", "R2", "2021-02-01T00:00:00", "2021-03-01T00:00:00", "L2",
                "update lek set nazev = 'B2' where kod = 2", "update manifest set value = 'R2' where property = 'letakRevision'");

            var r = Updater.Run("-b", letak + ";" + changes);

            Assert.Equal(0, r.ExitCode);
            Assert.Equal("B2", Updater.Scalar(letak, "select nazev from lek where kod = 2"));
            Assert.Equal("R2", Updater.Scalar(letak, "select value from manifest where property = 'letakRevision'"));
            Assert.Equal(new[] { "L1", "L2" }, Updater.Column(letak, "select letakId from letak order by letakId"));
            Assert.Equal("R2", Updater.Scalar(brevir, "select value from manifest where property = 'letakRevision'"));
            Assert.False(File.Exists(Path.Combine(dir, "brevir.db3part")));
            Assert.Empty(Directory.GetFiles(changes));
            Assert.True(Updater.IsReadOnly(letak));
        }

        [Fact]
        public void LetakPatch_ChangesOfTwoHotfixes_InstallTheNewestBrevir()
        {
            MakeLetak("R0", "2021-01-01T00:00:00");
            MakeBrevir(brevir, "R0");
            MakeChange("change1.db3", "R0", "R1", "2021-01-01T00:00:00", "2021-02-01T00:00:00", "L1",
                "update manifest set value = 'R1' where property = 'letakRevision'");
            MakeChange("change2.db3", "R1", "R2", "2021-02-01T00:00:00", "2021-03-01T00:00:00", "L2",
                "update manifest set value = 'R2' where property = 'letakRevision'");
            // the older hotfix's change db carries the brevir.db3 of its own revision
            var brevirR1 = Path.Combine(dir, "brevir-r1.db3");
            MakeBrevir(brevirR1, "R1");
            Updater.Exec(Path.Combine(changes, "change1.db3"), "update resultbrevirdb3 set brevirdata = @p0", File.ReadAllBytes(brevirR1));

            var r = Updater.Run("-b", letak + ";" + changes);

            Assert.Equal(0, r.ExitCode);
            Assert.Equal("R2", Updater.Scalar(letak, "select value from manifest where property = 'letakRevision'"));
            Assert.Equal("R2", Updater.Scalar(brevir, "select value from manifest where property = 'letakRevision'"));
        }

        [Fact]
        public void LetakPatch_FailingCommandInTheChain_RollsBackEverything()
        {
            MakeLetak("R0", "2021-01-01T00:00:00");
            MakeBrevir(brevir, "R0");
            MakeChange("change1.db3", "R0", "R1", "2021-01-01T00:00:00", "2021-02-01T00:00:00", "L1",
                "insert into lek values (2, 'B')");
            MakeChange("change2.db3", "R1", "R2", "2021-02-01T00:00:00", "2021-03-01T00:00:00", "L2",
                "update no_such_table set x = 1");

            var r = Updater.Run("-b", letak + ";" + changes);

            Assert.Equal(-5, r.ExitCode);
            Assert.Contains("no_such_table", r.Error);
            Assert.Equal(0, Convert.ToInt32(Updater.Scalar(letak, "select count(*) from lek where kod = 2")));
            Assert.Equal(0, Convert.ToInt32(Updater.Scalar(letak, "select count(*) from letak")));
            Assert.Equal("R0", Updater.Scalar(brevir, "select value from manifest where property = 'letakRevision'"));
            Assert.False(File.Exists(Path.Combine(dir, "brevir.db3part")));
            Assert.Empty(Directory.GetFiles(changes));
        }

        [Fact]
        public void LetakPatch_LetakOlderThanTheHotfixNeeds_GivesMinusFive()
        {
            MakeLetak("R-old", "2020-06-01T00:00:00");
            MakeBrevir(brevir, "R-old");
            MakeChange("change1.db3", "R0", "R1", "2021-01-01T00:00:00", "2021-02-01T00:00:00", "L1",
                "insert into lek values (2, 'B')");

            var r = Updater.Run("-b", letak + ";" + changes);

            Assert.Equal(-5, r.ExitCode);
            Assert.Contains("vyžaduje", r.Error);
            Assert.Equal(0, Convert.ToInt32(Updater.Scalar(letak, "select count(*) from lek where kod = 2")));
        }

        private void MakeLetak(string revision, string createDate)
        {
            Updater.Exec(letak, "create table manifest(property text primary key, value text);"
                + "create table letak(letakId text primary key, data blob);"
                + "create table lek(kod int primary key, nazev text);"
                + "insert into lek values (1, 'A');"
                + "insert into manifest values ('letakRevision', @p0), ('createDate', @p1);", revision, createDate);
        }

        private static void MakeBrevir(string file, string letakRevision)
        {
            Updater.Exec(file, "create table manifest(property text primary key, value text);"
                + "insert into manifest values ('letakRevision', @p0);", letakRevision);
        }

        // every change db of a hotfix carries the brevir.db3 that pairs with the hotfix's newest letak revision (R2)
        private void MakeChange(string name, string origin, string target, string originDate, string targetDate, string letakId, params string[] commands)
        {
            var newBrevir = Path.Combine(dir, "new-brevir-" + name);
            MakeBrevir(newBrevir, "R2");
            var file = Path.Combine(changes, name);
            Updater.Exec(file, "create table manifest(property text primary key, value text);"
                + "create table commands(command text);"
                + "create table letakInsert(letakId text, obsah blob);"
                + "create table resultbrevirdb3(brevirdata blob);"
                + "insert into manifest values ('OriginLetakRevision', @p0), ('NewLetakRevision', @p1),"
                + " ('OriginLetakCreateDate', @p2), ('NewLetakCreateDate', @p3);"
                + "insert into letakInsert values (@p4, @p5);"
                + "insert into resultbrevirdb3 values (@p6);",
                origin, target, originDate, targetDate, letakId, new byte[] { 1, 2, 3 }, File.ReadAllBytes(newBrevir));
            foreach (var command in commands)
            {
                Updater.Exec(file, "insert into commands values (@p0)", command);
            }
        }
    }
}
