// The e-communication host's contract: the mailbox messages that answer one submission.
namespace ECommunication.BookOfSubmissions
{
    public interface IBookOfSubmissionMessages
    {
        int Count { get; }

        IMessageInfo this[int index] { get; }
    }
}
