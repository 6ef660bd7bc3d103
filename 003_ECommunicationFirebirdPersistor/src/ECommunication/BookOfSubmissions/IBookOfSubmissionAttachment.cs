// The e-communication host's contract: one file attached to a submission.
namespace ECommunication.BookOfSubmissions
{
    public interface IBookOfSubmissionAttachment
    {
        int Order { get; }

        string Name { get; }

        byte[] Content { get; }

        bool HasAlreadyBeenSent { get; }
    }
}
