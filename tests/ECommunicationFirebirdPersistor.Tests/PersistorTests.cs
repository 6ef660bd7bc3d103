using System;
using System.Linq;
using System.Text;
using ECommunication;
using ECommunication.BookOfSubmissions;
using ECommunication.Mailboxes;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

// The plug-in keeps one static connection: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ECommunicationFirebirdPersistor.Tests
{
    // Runs against the Firebird database that .ci/run creates from 003's sql/ecommunication.sql;
    // ECOMMUNICATION_FB_CONNECTION overrides the connection string. Each test starts from empty tables.
    public class PersistorTests
    {
        static readonly string ConnectionString =
            Environment.GetEnvironmentVariable("ECOMMUNICATION_FB_CONNECTION")
            ?? "User=ECOMM;Password=ecomm;Database=/var/lib/firebird/3.0/data/ecommunication.fdb;DataSource=localhost;Port=3050;Dialect=3;Charset=WIN1250";

        readonly IPersistor persistor;
        readonly IBookOfSubmissionsPersistor book;
        readonly IMailboxMessagePersistor mail;

        public PersistorTests()
        {
            using (var conn = new FbConnection(ConnectionString))
            {
                conn.Open();
                foreach (var table in new[] { "ED_BOOKOFSUBMISSIONATTACH", "ED_BOOKOFSUBMISSIONS", "ED_MAILBOXMESSAGE", "ED_MAILBOX", "ED_STORAGE" })
                    new FbCommand("delete from " + table, conn).ExecuteNonQuery();
            }
            // as the host does it: the plug-in by type name, then its connection string
            persistor = (IPersistor)Activator.CreateInstance(Type.GetType("ECommunicationFirebirdPersistor.Persistor, ECommunicationFirebirdPersistor", true));
            persistor.Initialize(ConnectionString);
            book = persistor.BookOfSubmissionsPersistor;
            mail = persistor.MailboxMessagePersistor;
        }

        IBookOfSubmissionsRecord Submission(string creator, string hic, SubmissionStateEnum state, DateTime sent, string submissionId)
        {
            var r = book.CreateBookOfSubmissionsRecord();
            r.Creator = creator;
            r.HCPCode = "H-" + creator;
            r.HCPPersonName = "Dr. " + creator;
            r.HICCode = hic;
            r.InvoiceNumber = "INV-" + creator;
            r.KDavkaContent = "K " + creator;
            r.FDavkaContent = "F " + creator;
            r.PeriodFrom = new DateTime(sent.Year, 1, 1);
            r.PeriodTo = new DateTime(sent.Year, 1, 31);
            r.Request = "<request/>";
            r.Protocol = "";
            r.TotalSum = 10.25m;
            r.UserDescription = "batch of " + creator;
            r.SetServerResponse(sent, submissionId, Encoding.UTF8.GetBytes("<ok/>"), state);
            return r;
        }

        IMailboxMessageRecord Message(string hic, string mailboxId, string messageId, string submissionId, bool read, bool isNew, bool attachments, bool deleted, DateTime delivered)
        {
            var m = mail.CreateMailboxMessageRecord();
            m.HICCode = hic;
            m.MailboxID = mailboxId;
            m.MessageID = messageId;
            m.SubmissionID = submissionId;
            m.IsRead = read;
            m.IsNew = isNew;
            m.HasAttachments = attachments;
            m.IsDeleted = deleted;
            m.Delivered = delivered;
            m.Creator = "insurer";
            m.Text = "text of " + messageId;
            m.Notice = "";
            m.RawBytes = Encoding.UTF8.GetBytes("raw " + messageId);
            return m;
        }

        IMailboxRecord Mailbox(string hic, string mailboxId)
        {
            var m = mail.CreateMailboxRecord();
            m.HICCode = hic;
            m.MailboxID = mailboxId;
            m.Name = "box " + hic;
            m.Description = "mailbox of " + hic;
            return m;
        }

        static string[] Ids(IBookOfSubmissionsRecordInfo[] rows)
        {
            return rows.Select(r => r.Creator).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void Initialize_ConnectsThePersistorsTheHostGets()
        {
            Assert.IsType<EBookOfSubmissionsPersistor>(book);
            Assert.IsType<EMailboxMessagePersistor>(mail);
            Assert.Empty(book.LoadInfoRecords(new EBookOfSubmissionsFilter(), null));
            Assert.Equal(DateTime.MinValue, mail.LoadLastMessageDownloadTime(null));
        }

        [Fact]
        public void Save_InsertsWithNewUniqueId_ThenUpdatesTheSameRowByUniqueId()
        {
            var record = Submission("novak", "111", SubmissionStateEnum.ReadyToSend, new DateTime(2026, 12, 2), null);
            record.Attachments.AddAttachment("k.zip", new byte[] { 1, 2, 3 }, false, null);
            record.Attachments.AddAttachment("f.zip", new byte[] { 4 }, false, null);
            Assert.Null(record.UniqueID);

            book.Save(record, null);
            string id = record.UniqueID;
            Assert.True(Guid.TryParse(id, out _));

            var loaded = book.Load(id, null);
            loaded.SetServerResponse(new DateTime(2026, 12, 3), "KO1", Encoding.UTF8.GetBytes("<accepted/>"), SubmissionStateEnum.SentOK);
            book.Save(loaded, null);

            Assert.Equal(id, loaded.UniqueID);
            var rows = book.LoadInfoRecords(new EBookOfSubmissionsFilter(), null);
            var row = Assert.Single(rows);
            Assert.Equal(SubmissionStateEnum.SentOK, row.State);
            Assert.Equal("KO1", row.SubmissionID);
            Assert.Equal(2, row.AttachmentsCount);
        }

        [Fact]
        public void Load_ReturnsTheSavedRecordWithItsAttachments()
        {
            var record = Submission("novak", "111", SubmissionStateEnum.SentOK, new DateTime(2026, 12, 2, 10, 15, 0), "KO1");
            record.Attachments.AddAttachment("k.zip", new byte[] { 1, 2, 3 }, true, 5);
            book.Save(record, null);

            var loaded = book.Load(record.UniqueID, null);

            Assert.Equal("novak", loaded.Creator);
            Assert.Equal("111", loaded.HICCode);
            Assert.Equal("K novak", loaded.KDavkaContent);
            Assert.Equal(new DateTime(2026, 12, 2, 10, 15, 0), loaded.SentDate);
            Assert.Equal(SubmissionStateEnum.SentOK, loaded.State);
            Assert.Equal(10.25m, loaded.TotalSum);
            Assert.Equal("<ok/>", Encoding.UTF8.GetString(loaded.ServerResponse));
            var attachment = Assert.Single(Enumerable.Range(0, loaded.Attachments.Count).Select(i => loaded.Attachments[i]));
            Assert.Equal("k.zip", attachment.Name);
            Assert.Equal(new byte[] { 1, 2, 3 }, attachment.Content);
            Assert.True(attachment.HasAlreadyBeenSent);
            Assert.Equal(5, attachment.Order);
        }

        [Fact]
        public void LoadInfoRecords_FiltersByStatesCodesYearAndCreator_AndCountsAttachmentsAndMessages()
        {
            var a = Submission("a", "111", SubmissionStateEnum.SentOK, new DateTime(2026, 5, 1), "KO-A");
            a.Attachments.AddAttachment("a.zip", new byte[] { 1 }, true, null);
            a.Attachments.AddAttachment("b.zip", new byte[] { 2 }, true, null);
            book.Save(a, null);
            book.Save(Submission("b", "111", SubmissionStateEnum.SendingFailed, new DateTime(2026, 6, 1), "KO-B"), null);
            book.Save(Submission("c", "201", SubmissionStateEnum.Deleted, new DateTime(2025, 6, 1), "KO-C"), null);
            mail.SaveMessages(new[]
            {
                Message("111", "ZZ", "M1", "KO-A", true, false, false, false, new DateTime(2026, 5, 2)),
                Message("111", "ZZ", "M2", "KO-A", false, true, false, false, new DateTime(2026, 5, 3)),
            }, null);

            // the checked states are or-ed, the other fields and-ed
            Assert.Equal(new[] { "a", "b" }, Ids(book.LoadInfoRecords(new EBookOfSubmissionsFilter { StateSentOK = true, StateSendingFailed = true }, null)));
            Assert.Equal(new[] { "b" }, Ids(book.LoadInfoRecords(new EBookOfSubmissionsFilter { StateSendingFailed = true, StateDeleted = true, HICCode = "111" }, null)));
            Assert.Equal(new[] { "c" }, Ids(book.LoadInfoRecords(new EBookOfSubmissionsFilter { Year = "2025" }, null)));
            Assert.Equal(new[] { "a" }, Ids(book.LoadInfoRecords(new EBookOfSubmissionsFilter { Creator = "a", HCPCode = "H-a", HCPPersonName = "Dr. a", Year = "2026" }, null)));
            Assert.Equal(new[] { "b" }, Ids(book.LoadInfoRecords(new EBookOfSubmissionsFilter { SubmissionID = "KO-B" }, null)));
            Assert.Empty(book.LoadInfoRecords(new EBookOfSubmissionsFilter { Creator = "a", StateDeleted = true }, null));

            var row = book.LoadInfoRecords(new EBookOfSubmissionsFilter { UniqueID = a.UniqueID }, null).Single();
            Assert.Equal(2, row.AttachmentsCount);
            Assert.Equal(2, row.Messages.Count);
            Assert.Equal(new[] { "M1:True", "M2:False" },
                Enumerable.Range(0, 2).Select(i => row.Messages[i].MessageID + ":" + row.Messages[i].IsRead).OrderBy(x => x).ToArray());
        }

        [Fact]
        public void PickLists_GiveTheDistinctValues()
        {
            book.Save(Submission("a", "111", SubmissionStateEnum.SentOK, new DateTime(2026, 5, 1), "KO-A"), null);
            book.Save(Submission("a", "111", SubmissionStateEnum.SentOK, new DateTime(2026, 7, 1), "KO-A2"), null);
            book.Save(Submission("b", "201", SubmissionStateEnum.SentOK, new DateTime(2025, 5, 1), "KO-B"), null);
            mail.SaveMessages(new[] { Message("111", "ZZ", "M1", null, false, true, false, false, new DateTime(2024, 1, 2)) }, null);

            Assert.Equal(new[] { "H-a", "H-b" }, book.LoadHCPCodes().OrderBy(x => x));
            Assert.Equal(new[] { "Dr. a", "Dr. b" }, book.LoadHCPPeople().OrderBy(x => x));
            Assert.Equal(new[] { "111", "201" }, book.LoadHICCodes().OrderBy(x => x));
            Assert.Equal(new[] { "2025", "2026" }, book.LoadYears().OrderBy(x => x));
            Assert.Equal(new[] { "2024" }, mail.LoadYears());
        }

        [Fact]
        public void Mailboxes_SaveUpsertsByUniqueId_AndLoadHidesEmptyOnes()
        {
            var full = Mailbox("111", "ZZ");
            var empty = Mailbox("205", "EMPTY");
            mail.SaveMailboxes(new[] { full, empty }, null);
            mail.SaveMessages(new[] { Message("111", "ZZ", "M1", null, false, true, false, false, new DateTime(2026, 1, 2)) }, null);

            full.Name = "renamed";
            mail.SaveMailboxes(new[] { full }, null);

            var all = mail.LoadMailboxes(new EMailboxFilter { IncludeEmptyMailboxes = true }, null);
            Assert.Equal(new[] { "111", "205" }, all.Select(m => m.HICCode).OrderBy(x => x));
            Assert.Equal("renamed", all.Single(m => m.UniqueID == full.UniqueID).Name);
            Assert.Equal("111", Assert.Single(mail.LoadMailboxes(new EMailboxFilter(), null)).HICCode);
            Assert.Equal("EMPTY", Assert.Single(mail.LoadMailboxes(new EMailboxFilter { IncludeEmptyMailboxes = true, HICCode = "205", MailboxID = "EMPTY" }, null)).MailboxID);
        }

        [Fact]
        public void Messages_SaveAndLoadWithTheirFilters()
        {
            mail.SaveMailboxes(new[] { Mailbox("111", "ZZ"), Mailbox("201", "ZZ") }, null);
            var m1 = Message("111", "ZZ", "M1", "KO-A", false, true, true, false, new DateTime(2026, 1, 2));
            mail.SaveMessages(new[]
            {
                m1,
                Message("111", "ZZ", "M2", "KO-A", true, false, false, false, new DateTime(2026, 1, 3)),
                Message("201", "ZZ", "M3", "KO-B", false, true, false, true, new DateTime(2025, 1, 3)),
            }, null);

            Func<EMailboxMessageFilter, string[]> ids = f => mail.LoadMessages(f, null).Select(m => m.MessageID).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { "M1", "M2" }, ids(new EMailboxMessageFilter()));
            Assert.Equal(new[] { "M1", "M2", "M3" }, ids(new EMailboxMessageFilter { IncludeDeleted = true }));
            Assert.Equal(new[] { "M1" }, ids(new EMailboxMessageFilter { Read = ReadFilteringEnum.Absent }));
            Assert.Equal(new[] { "M2" }, ids(new EMailboxMessageFilter { New = NewFilteringEnum.Absent, Attachments = AttachmentFilteringEnum.Absent }));
            Assert.Equal(new[] { "M1" }, ids(new EMailboxMessageFilter { Attachments = AttachmentFilteringEnum.Present }));
            Assert.Equal(new[] { "M3" }, ids(new EMailboxMessageFilter { IncludeDeleted = true, Year = "2025", SubmissionID = "KO-B" }));
            Assert.Equal(new[] { "M2" }, ids(new EMailboxMessageFilter { MessageID = "M2" }));
            var mailbox201 = new IMailboxFilter[] { new EMailboxFilter { HICCode = "201", MailboxID = "ZZ", IncludeEmptyMailboxes = true } };
            Assert.Equal(new[] { "M3" }, ids(new EMailboxMessageFilter { IncludeDeleted = true, MailboxFilters = mailbox201 }));
            // several mailbox filters are or-ed
            var both = new IMailboxFilter[] { new EMailboxFilter { HICCode = "201", MailboxID = "ZZ" }, new EMailboxFilter { HICCode = "111", MailboxID = "ZZ" } };
            Assert.Equal(new[] { "M1", "M2", "M3" }, ids(new EMailboxMessageFilter { IncludeDeleted = true, MailboxFilters = both }));

            var loaded = mail.LoadMessages(new EMailboxMessageFilter { UniqueID = m1.UniqueID }, null).Single();
            Assert.Equal("box 111", loaded.MailboxName);
            Assert.True(loaded.IsNew && loaded.HasAttachments && !loaded.IsRead && !loaded.IsDeleted);
            Assert.Equal("raw M1", Encoding.UTF8.GetString(loaded.RawBytes));
        }

        [Fact]
        public void MessageInfos_SaveUpdatesByUniqueId_AndLoadFiltersByMailbox()
        {
            mail.SaveMailboxes(new[] { Mailbox("111", "ZZ"), Mailbox("201", "ZZ") }, null);
            mail.SaveMessages(new[]
            {
                Message("111", "ZZ", "M1", "KO-A", false, true, true, false, new DateTime(2026, 1, 2)),
                Message("201", "ZZ", "M3", "KO-B", false, true, false, false, new DateTime(2025, 1, 3)),
            }, null);

            var only111 = new EMailboxMessageFilter { MailboxFilters = new IMailboxFilter[] { new EMailboxFilter { HICCode = "111", MailboxID = "ZZ" } } };
            var info = Assert.Single(mail.LoadMessageInfos(only111, null));
            Assert.Equal("M1", info.MessageID);
            info.IsRead = true;
            info.IsNew = false;
            mail.SaveMessageInfos(new[] { info }, null);

            var fresh = new EMailboxMessageInfoRecord { HICCode = "111", MailboxID = "ZZ", MessageID = "M4", Delivered = new DateTime(2026, 2, 1) };
            mail.SaveMessageInfos(new IMailboxMessageInfoRecord[] { fresh }, null);
            Assert.NotNull(fresh.UniqueID);

            var infos = mail.LoadMessageInfos(only111, null).OrderBy(m => m.MessageID).ToArray();
            Assert.Equal(new[] { "M1", "M4" }, infos.Select(m => m.MessageID));
            Assert.True(infos[0].IsRead);
            Assert.False(infos[0].IsNew);
            Assert.Equal("box 111", infos[0].MailboxName);
            // an info save leaves the raw content as it was
            Assert.Equal("raw M1", Encoding.UTF8.GetString(mail.LoadMessages(new EMailboxMessageFilter { MessageID = "M1" }, null).Single().RawBytes));
            // several mailbox filters are or-ed
            var both = new IMailboxFilter[] { new EMailboxFilter { HICCode = "201", MailboxID = "ZZ" }, new EMailboxFilter { HICCode = "111", MailboxID = "ZZ" } };
            Assert.Equal(new[] { "M3", "M4" }, mail.LoadMessageInfos(new EMailboxMessageFilter { Read = ReadFilteringEnum.Absent, MailboxFilters = both }, null)
                .Select(m => m.MessageID).OrderBy(x => x));
        }

        [Fact]
        public void Resave_KeepsTheCreationTime()
        {
            var record = Submission("novak", "111", SubmissionStateEnum.ReadyToSend, new DateTime(2026, 12, 2), null);
            book.Save(record, null);
            mail.SaveMailboxes(new[] { Mailbox("111", "ZZ") }, null);
            mail.SaveMessages(new[] { Message("111", "ZZ", "M1", null, false, true, false, false, new DateTime(2026, 1, 2)) }, null);
            var only = new EMailboxMessageFilter { MessageID = "M1" };
            var bookCreated = book.Load(record.UniqueID, null).Created;
            var messageCreated = mail.LoadMessages(only, null).Single().Created;
            System.Threading.Thread.Sleep(50);

            book.Save(book.Load(record.UniqueID, null), null);
            Assert.Equal(bookCreated, book.Load(record.UniqueID, null).Created);
            mail.SaveMessages(mail.LoadMessages(only, null), null);
            Assert.Equal(messageCreated, mail.LoadMessages(only, null).Single().Created);
            mail.SaveMessageInfos(mail.LoadMessageInfos(only, null), null);
            Assert.Equal(messageCreated, mail.LoadMessages(only, null).Single().Created);
        }

        [Fact]
        public void Calls_WorkInTheTransactionTheHostOpenedOnTheConnection()
        {
            var conn = Connector.Instance();
            conn.Open();
            mail.SaveMailboxes(new[] { Mailbox("111", "ZZ") }, conn.BeginTransaction());
            conn.Open();
            book.Save(Submission("novak", "111", SubmissionStateEnum.ReadyToSend, new DateTime(2026, 12, 2), null), conn.BeginTransaction());
            conn.Open();
            Assert.Equal("novak", Assert.Single(book.LoadInfoRecords(new EBookOfSubmissionsFilter(), conn.BeginTransaction())).Creator);

            Assert.Equal("111", Assert.Single(mail.LoadMailboxes(new EMailboxFilter { IncludeEmptyMailboxes = true }, null)).HICCode);
        }

        [Fact]
        public void LastMessagesDownloadTime_SaveLoadDelete()
        {
            mail.SaveLastMessagesDownloadTime(new DateTime(2026, 12, 18, 14, 30, 0), null);
            Assert.Equal(new DateTime(2026, 12, 18, 14, 30, 0), mail.LoadLastMessageDownloadTime(null));

            mail.SaveLastMessagesDownloadTime(new DateTime(2026, 12, 19), null);
            Assert.Equal(new DateTime(2026, 12, 19), mail.LoadLastMessageDownloadTime(null));

            mail.DeleteLastMessagesDownloadTime(null);
            Assert.Equal(DateTime.MinValue, mail.LoadLastMessageDownloadTime(null));
        }
    }
}
