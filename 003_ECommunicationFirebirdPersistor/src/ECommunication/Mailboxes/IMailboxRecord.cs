// The e-communication host's contract: a mailbox of a health insurer.
namespace ECommunication.Mailboxes
{
    public interface IMailboxRecord
    {
        string Description { get; set; }
        string HICCode { get; set; }
        string MailboxID { get; set; }
        string Name { get; set; }
        string UniqueID { get; }
    }
}
