// The e-communication host's contract: what the book's list is filtered by (empty strings and false states filter nothing).
namespace ECommunication.BookOfSubmissions
{
    public interface IBookOfSubmissionsFilter
    {
        string Creator { get; }
        string HCPCode { get; }
        string HCPPersonName { get; }
        string HICCode { get; }
        bool StateCancelledByUser { get; }
        bool StateDeleted { get; }
        bool StateManuallyMarkedAsSent { get; }
        bool StatePartiallySentOK { get; }
        bool StateReadyToSend { get; }
        bool StateSavedToDisk { get; }
        bool StateSendingFailed { get; }
        bool StateSentOK { get; }
        bool StateServerReturnedError { get; }
        string SubmissionID { get; }
        string UniqueID { get; }
        string Year { get; }
    }
}
