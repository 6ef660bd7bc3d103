/*
 * Data holder for a mailbox, whose UniqueID is read-only through the interface.
 */
using ECommunication.Mailboxes;

namespace ECommunicationFirebirdPersistor
{
    public class EMailboxRecord : IMailboxRecord
    {
        public string Description
        {
            set;
            get;
        }

        public string HICCode
        {
            get;
            set;
        }

        public string MailboxID
        {
            get;
            set;
        }

        public string Name
        {
            set;
            get;
        }

        /// <summary>
        /// This public backing field lets code holding the concrete type set the value that
        /// UniqueID returns.
        /// </summary>
        public string uniqueID;
        public string UniqueID
        {
            get
            {
                return uniqueID;
            }
        }
    }
}
