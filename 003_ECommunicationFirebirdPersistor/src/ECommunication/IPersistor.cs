// The e-communication host's contract (written from what this part implements and calls): the storage plug-in
// that the host creates by type name and initialises with its connection string.
using ECommunication.BookOfSubmissions;
using ECommunication.Mailboxes;

namespace ECommunication
{
    public interface IPersistor
    {
        IBookOfSubmissionsPersistor BookOfSubmissionsPersistor { get; }

        IMailboxMessagePersistor MailboxMessagePersistor { get; }

        void Initialize(string connectionString);
    }
}
