/*
 * Data holder for one mailbox message. Every member except SetMailbox is an auto-property with no
 * checks, so DateTime values start at DateTime.MinValue and strings at null until set.
 */
using ECommunication.Mailboxes;
using System;

namespace ECommunicationFirebirdPersistor
{
    public class EMailboxMessageRecord : IMailboxMessageRecord
    {
        public DateTime Created
        {
            set;
            get;
        }

        public string Creator
        {
            get;
            set;
        }

        public DateTime Delivered
        {
            get;
            set;
        }

        public string HICCode
        {
            get;
            set;
        }

        public bool HasAttachments
        {
            get;
            set;
        }

        public bool IsDeleted
        {
            get;
            set;
        }

        public bool IsNew
        {
            get;
            set;
        }

        public bool IsRead
        {
            get;
            set;
        }

        public string MailboxID
        {
            get;
            set;
        }

        public string MailboxName
        {
            get;
            set;
        }

        public string MessageID
        {
            get;
            set;
        }

        public string Notice
        {
            get;
            set;
        }

        public byte[] RawBytes
        {
            get;
            set;
        }

        /// <summary>
        /// Copies the mailbox's HICCode, ID and name into this message and also overwrites the
        /// message's UniqueID with the mailbox's UniqueID, so after the call both share one id. A
        /// null mailbox throws NullReferenceException.
        /// </summary>
        public void SetMailbox(ECommunication.Mailboxes.IMailboxRecord mailbox)
        {
            HICCode = mailbox.HICCode;
            MailboxID = mailbox.MailboxID;
            MailboxName = mailbox.Name;
            UniqueID = mailbox.UniqueID;
        }

        public string SubmissionID
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public string UniqueID
        {
            get;
            set;
        }
    }
}
