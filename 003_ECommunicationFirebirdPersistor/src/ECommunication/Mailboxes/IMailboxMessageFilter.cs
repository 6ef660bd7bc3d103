// The e-communication host's contract: which mailbox messages to load (empty strings and None filter nothing).
namespace ECommunication.Mailboxes
{
    public interface IMailboxMessageFilter
    {
        AttachmentFilteringEnum Attachments { get; }
        bool IncludeDeleted { get; }
        IMailboxFilter[] MailboxFilters { get; }
        string MessageID { get; }
        NewFilteringEnum New { get; }
        ReadFilteringEnum Read { get; }
        string SubmissionID { get; }
        string UniqueID { get; }
        string Year { get; }
    }
}
