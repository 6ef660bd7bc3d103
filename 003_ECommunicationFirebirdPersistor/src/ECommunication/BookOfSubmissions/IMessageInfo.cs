// The e-communication host's contract: one message that answers a submission.
namespace ECommunication.BookOfSubmissions
{
    public interface IMessageInfo
    {
        bool IsRead { get; }

        string MessageID { get; }
    }
}
