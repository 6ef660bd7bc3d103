// The e-communication host's contract: a mailbox message without its raw content.
using System;

namespace ECommunication.Mailboxes
{
    public interface IMailboxMessageInfoRecord
    {
        DateTime Created { get; set; }
        string Creator { get; set; }
        DateTime Delivered { get; set; }
        string HICCode { get; set; }
        bool HasAttachments { get; set; }
        bool IsDeleted { get; set; }
        bool IsNew { get; set; }
        bool IsRead { get; set; }
        string MailboxID { get; set; }
        string MailboxName { get; set; }
        string MessageID { get; set; }
        string Notice { get; set; }
        string SubmissionID { get; set; }
        string Text { get; set; }
        string UniqueID { get; }
    }
}
