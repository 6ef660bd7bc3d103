// The e-communication host's contract: the attachment list a new record starts with; the storage's own list does the work.
namespace ECommunication.BookOfSubmissions
{
    public class BookOfSubmissionAttachments : ECommunicationFirebirdPersistor.EBookOfSubmissionAttachments
    {
    }
}
