// The e-communication host's contract: a mailbox message with its raw content.
namespace ECommunication.Mailboxes
{
    public interface IMailboxMessageRecord : IMailboxMessageInfoRecord
    {
        byte[] RawBytes { get; set; }
    }
}
