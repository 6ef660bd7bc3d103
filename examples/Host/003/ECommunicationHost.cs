// Plays the e-communication host (not in the repository) for examples/Host: it creates the storage plug-in by
// type name, initialises it with a connection string and calls it with records and filters read from text
// ("Name=value" lines, records separated by a blank line). Built and run by examples/Host/003/run.sh:
//   mono bin/Host.exe <dir>/ECommunicationHost.dll ECommunicationHost Initialize "<connection string>" -- SaveSubmission @file ...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ECommunication;
using ECommunication.BookOfSubmissions;
using ECommunication.Mailboxes;
using ECommunicationFirebirdPersistor;

public class ECommunicationHost
{
    const string PersistorType = "ECommunicationFirebirdPersistor.Persistor, ECommunicationFirebirdPersistor";
    IPersistor persistor;

    public void Initialize(string connectionString)
    {
        persistor = (IPersistor)Activator.CreateInstance(Type.GetType(PersistorType, true));
        persistor.Initialize(connectionString);
    }

    // UniqueID=<id> loads that submission and updates it; Attachment=<name>|<file>|<sent> adds a file;
    // SentDate, SubmissionID and ServerResponse go through SetServerResponse.
    public string SaveSubmission(string text)
    {
        var fields = Blocks(text).Single();
        var book = persistor.BookOfSubmissionsPersistor;
        string id;
        var record = fields.TryGetValue("UniqueID", out id) ? book.Load(id, null) : book.CreateBookOfSubmissionsRecord();
        string attachments;
        if (fields.TryGetValue("Attachment", out attachments))
            foreach (var a in attachments.Split('\n').Select(x => x.Split('|')))
                record.Attachments.AddAttachment(a[0], File.ReadAllBytes(a[1]), bool.Parse(a[2]), null);
        Fill(record, fields, "UniqueID", "Attachment", "SentDate", "SubmissionID", "ServerResponse");
        if (fields.ContainsKey("SentDate"))
            record.SetServerResponse(Parse<DateTime>(fields["SentDate"]), fields["SubmissionID"],
                Encoding.UTF8.GetBytes(fields["ServerResponse"]), record.State);
        book.Save(record, null);
        return record.UniqueID;
    }

    public string LoadSubmission(string uniqueId)
    {
        var record = persistor.BookOfSubmissionsPersistor.Load(uniqueId, null);
        var text = new StringBuilder(Dump(record, "Attachments", "ServerResponse", "FDavkaContent", "KDavkaContent", "Request", "Protocol"));
        text.Append(" ServerResponse=" + (record.ServerResponse == null ? "null" : Encoding.UTF8.GetString(record.ServerResponse)));
        for (int i = 0; i < record.Attachments.Count; i++)
        {
            var a = record.Attachments[i];
            text.AppendFormat("\n  attachment {0} {1} {2} bytes sent={3}", a.Order, a.Name, a.Content.Length, a.HasAlreadyBeenSent);
        }
        return text.ToString();
    }

    public string ListSubmissions(string filterText)
    {
        var filter = new EBookOfSubmissionsFilter();
        Fill(filter, Blocks(filterText).FirstOrDefault() ?? new Dictionary<string, string>());
        var lines = persistor.BookOfSubmissionsPersistor.LoadInfoRecords(filter, null).Select(r =>
        {
            var messages = Enumerable.Range(0, r.Messages.Count).Select(i => r.Messages[i].MessageID + (r.Messages[i].IsRead ? "(read)" : "(unread)"));
            return Dump(r, "Messages") + " Messages=" + r.Messages.Count + "[" + string.Join(",", messages) + "]";
        });
        return Lines(lines);
    }

    public string PickLists()
    {
        var book = persistor.BookOfSubmissionsPersistor;
        return Lines(new[]
        {
            "HCPCodes: " + string.Join(", ", book.LoadHCPCodes()),
            "HCPPeople: " + string.Join(", ", book.LoadHCPPeople()),
            "HICCodes: " + string.Join(", ", book.LoadHICCodes()),
            "Years: " + string.Join(", ", book.LoadYears()),
            "MessageYears: " + string.Join(", ", persistor.MailboxMessagePersistor.LoadYears()),
        });
    }

    // UniqueID=<id> updates that mailbox (the record keeps the id it was loaded with).
    public string SaveMailboxes(string text)
    {
        var mailboxes = persistor.MailboxMessagePersistor;
        var records = Blocks(text).Select(fields =>
        {
            string id;
            var record = fields.TryGetValue("UniqueID", out id)
                ? mailboxes.LoadMailboxes(new EMailboxFilter { IncludeEmptyMailboxes = true }, null).Single(m => m.UniqueID == id)
                : mailboxes.CreateMailboxRecord();
            Fill(record, fields, "UniqueID");
            return record;
        }).ToArray();
        mailboxes.SaveMailboxes(records, null);
        return string.Join(", ", records.Select(r => r.UniqueID));
    }

    public string LoadMailboxes(string filterText)
    {
        var filter = new EMailboxFilter();
        Fill(filter, Blocks(filterText).FirstOrDefault() ?? new Dictionary<string, string>());
        return Lines(persistor.MailboxMessagePersistor.LoadMailboxes(filter, null).Select(r => Dump(r)));
    }

    // UniqueID=<id> updates that message; RawBytes=<file>.
    public string SaveMessages(string text)
    {
        var mailboxes = persistor.MailboxMessagePersistor;
        var records = Blocks(text).Select(fields =>
        {
            string id;
            var record = fields.TryGetValue("UniqueID", out id)
                ? mailboxes.LoadMessages(new EMailboxMessageFilter { UniqueID = id, IncludeDeleted = true }, null).Single()
                : mailboxes.CreateMailboxMessageRecord();
            Fill(record, fields, "UniqueID", "RawBytes");
            if (fields.ContainsKey("RawBytes"))
                record.RawBytes = File.ReadAllBytes(fields["RawBytes"]);
            return record;
        }).ToArray();
        mailboxes.SaveMessages(records, null);
        return string.Join(", ", records.Select(r => r.UniqueID));
    }

    // The same without the raw content: the messages are loaded as infos and saved as infos.
    public string SaveMessageInfos(string text)
    {
        var mailboxes = persistor.MailboxMessagePersistor;
        var records = Blocks(text).Select(fields =>
        {
            string id;
            IMailboxMessageInfoRecord record = fields.TryGetValue("UniqueID", out id)
                ? mailboxes.LoadMessageInfos(new EMailboxMessageFilter { UniqueID = id, IncludeDeleted = true }, null).Single()
                : new EMailboxMessageInfoRecord();
            Fill(record, fields, "UniqueID");
            return record;
        }).ToArray();
        mailboxes.SaveMessageInfos(records, null);
        return string.Join(", ", records.Select(r => r.UniqueID));
    }

    // MailboxFilter=<HICCode>|<MailboxID>|<IncludeEmptyMailboxes> lines give the mailbox filters.
    public string LoadMessages(string filterText)
    {
        var filter = MessageFilter(filterText);
        return Lines(persistor.MailboxMessagePersistor.LoadMessages(filter, null).Select(r =>
            Dump(r, "RawBytes") + " RawBytes=" + (r.RawBytes == null ? "null" : r.RawBytes.Length + " bytes")));
    }

    public string LoadMessageInfos(string filterText)
    {
        return Lines(persistor.MailboxMessagePersistor.LoadMessageInfos(MessageFilter(filterText), null).Select(r => Dump(r)));
    }

    public void SaveLastMessagesDownloadTime(string time)
    {
        persistor.MailboxMessagePersistor.SaveLastMessagesDownloadTime(Parse<DateTime>(time), null);
    }

    public string LoadLastMessageDownloadTime()
    {
        return persistor.MailboxMessagePersistor.LoadLastMessageDownloadTime(null).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    public void DeleteLastMessagesDownloadTime()
    {
        persistor.MailboxMessagePersistor.DeleteLastMessagesDownloadTime(null);
    }

    static EMailboxMessageFilter MessageFilter(string filterText)
    {
        var fields = Blocks(filterText).FirstOrDefault() ?? new Dictionary<string, string>();
        var filter = new EMailboxMessageFilter();
        Fill(filter, fields, "MailboxFilter");
        string mailboxFilters;
        if (fields.TryGetValue("MailboxFilter", out mailboxFilters))
            filter.MailboxFilters = mailboxFilters.Split('\n').Select(x => x.Split('|')).Select(m =>
                (IMailboxFilter)new EMailboxFilter { HICCode = m[0], MailboxID = m[1], IncludeEmptyMailboxes = bool.Parse(m[2]) }).ToArray();
        return filter;
    }

    // Records separated by blank lines; a name given twice collects its values on separate lines.
    static List<Dictionary<string, string>> Blocks(string text)
    {
        var blocks = new List<Dictionary<string, string>>();
        Dictionary<string, string> current = null;
        foreach (var raw in (text ?? "").Replace("\r", "").Split('\n'))
        {
            var line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                if (line.Length == 0) current = null;
                continue;
            }
            if (current == null) blocks.Add(current = new Dictionary<string, string>());
            int eq = line.IndexOf('=');
            string name = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
            current[name] = current.ContainsKey(name) ? current[name] + "\n" + value : value;
        }
        return blocks;
    }

    static void Fill(object target, Dictionary<string, string> fields, params string[] skip)
    {
        foreach (var field in fields.Where(f => !skip.Contains(f.Key)))
        {
            var property = Properties(target.GetType()).First(p => p.Name == field.Key && p.CanWrite);
            property.SetValue(target, Convert(field.Value, property.PropertyType));
        }
    }

    static IEnumerable<PropertyInfo> Properties(Type type)
    {
        return type.GetProperties().Concat(type.GetInterfaces().SelectMany(i => i.GetProperties()));
    }

    static object Convert(string value, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, value, true);
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    static T Parse<T>(string value)
    {
        return (T)Convert(value, typeof(T));
    }

    static string Dump(object record, params string[] skip)
    {
        var values = record.GetType().GetProperties().Where(p => !skip.Contains(p.Name) && p.GetIndexParameters().Length == 0)
            .Select(p => p.Name + "=" + Format(p.GetValue(record)));
        return string.Join(" ", values);
    }

    static string Format(object value)
    {
        if (value == null) return "null";
        if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
        return value.ToString();
    }

    static string Lines(IEnumerable<string> lines)
    {
        return Environment.NewLine + string.Join(Environment.NewLine, lines);
    }
}
