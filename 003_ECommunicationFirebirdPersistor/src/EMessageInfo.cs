/*
 * Exposes a message's read flag and ID read-only through IMessageInfo, backed by public fields
 * that code in this assembly sets directly.
 */
namespace ECommunicationFirebirdPersistor
{
    class EMessageInfo : ECommunication.BookOfSubmissions.IMessageInfo
    {
        public bool isRead;
        public bool IsRead
        {
            get { return isRead; }
        }

        public string messageID;
        public string MessageID
        {
            get { return messageID; }
        }
    }
}
