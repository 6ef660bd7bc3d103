/*
 * Carries mailbox search criteria as plain settable properties: a HIC code, a mailbox ID and the
 * IncludeEmptyMailboxes flag, with no checks or logic.
 */
using ECommunication.Mailboxes;

namespace ECommunicationFirebirdPersistor
{
    public class EMailboxFilter : IMailboxFilter
    {
        #region IMailboxFilter Members

        public string HICCode
        {
            get;
            set;
        }

        public bool IncludeEmptyMailboxes
        {
            get;
            set;
        }

        public string MailboxID
        {
            get;
            set;
        }

        #endregion

    }
}
