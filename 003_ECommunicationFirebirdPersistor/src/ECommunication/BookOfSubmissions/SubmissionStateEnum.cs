// The e-communication host's contract: state of a submission (stored as its number in ED_BOOKOFSUBMISSIONS.STATE).
namespace ECommunication.BookOfSubmissions
{
    public enum SubmissionStateEnum
    {
        ReadyToSend,
        SentOK,
        PartiallySentOK,
        SendingFailed,
        ServerReturnedError,
        CancelledByUser,
        ManuallyMarkedAsSent,
        SavedToDisk,
        Deleted
    }
}
