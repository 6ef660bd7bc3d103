/*
 * Entry point of the Firebird persistence layer. It passes a connection string to Connector and
 * hands out persistor objects for submissions and mailbox messages.
 */
using ECommunication;

using ECommunication.BookOfSubmissions;
using ECommunication.Mailboxes;
using ECommunication.Packages;


namespace ECommunicationFirebirdPersistor
{
    public class Persistor : IPersistor
    {
        public IBookOfSubmissionsPersistor BookOfSubmissionsPersistor
        {
            // Each read builds a new persistor instance, so repeated reads do not share one
            // object.
            get{ return new EBookOfSubmissionsPersistor(); }
        }

        public void Initialize(string connectionString)
        {
            Connector.Instance(null, connectionString);
        }

        public IMailboxMessagePersistor MailboxMessagePersistor
        {
            get{return new ECommunicationFirebirdPersistor.EMailboxMessagePersistor();}
        }
    }//END OF PERSISTOR CLASS
}//END OF FILE
