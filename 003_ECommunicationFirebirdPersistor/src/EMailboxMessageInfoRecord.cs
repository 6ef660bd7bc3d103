/*
 * Holds one mailbox message's data as plain settable properties: identifiers, mailbox, dates,
 * flags, text and notice, with no checks or logic.
 */
using System;
using ECommunication.Mailboxes;

namespace ECommunicationFirebirdPersistor
{
    public class EMailboxMessageInfoRecord : IMailboxMessageInfoRecord
    {
        #region IMailboxMessageInfoRecord Members

        public DateTime Created
        {
            get;
            set;
        }

        public string Creator
        {
            get;
            set;
        }

        /// <summary>
        /// Delivered and Created are separate times, and both stay DateTime.MinValue until set.
        /// </summary>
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

        /// <summary>
        /// IsNew, IsRead, IsDeleted and HasAttachments are independent flags, and nothing here
        /// keeps them consistent with one another.
        /// </summary>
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

        /// <summary>
        /// MailboxID and MailboxName are stored separately, so a change to one is not reflected in
        /// the other.
        /// </summary>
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

        #endregion

    }
}
