/*
 * Carries mailbox message search criteria as plain settable properties, with no checks or logic.
 */
using ECommunication.Mailboxes;

namespace ECommunicationFirebirdPersistor
{
    public class EMailboxMessageFilter : IMailboxMessageFilter
    {
        #region IMailboxMessageFilter Members

        /// <summary>
        /// Attachments, New and Read take enum values, so each defaults to its enum's zero value.
        /// </summary>
        public AttachmentFilteringEnum Attachments
        {
            get;
            set;
        }

        public bool IncludeDeleted
        {
            get;
            set;
        }

        /// <summary>
        /// An array, so one message filter can carry several mailbox filters, such as
        /// EMailboxFilter instances. It is null until set.
        /// </summary>
        public IMailboxFilter[] MailboxFilters
        {
            get;
            set;
        }

        public string MessageID
        {
            get;
            set;
        }

        public NewFilteringEnum New
        {
            get;
            set;
        }

        public ReadFilteringEnum Read
        {
            get;
            set;
        }

        public string SubmissionID
        {
            get;
            set;
        }

        public string UniqueID
        {
            get;
            set;
        }

        public string Year
        {
            get;
            set;
        }

        #endregion

    }
}
