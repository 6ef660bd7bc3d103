// The e-communication host's contract: which mailboxes to load (empty strings filter nothing).
namespace ECommunication.Mailboxes
{
    public interface IMailboxFilter
    {
        string HICCode { get; }
        string MailboxID { get; }
        bool IncludeEmptyMailboxes { get; }
    }
}
