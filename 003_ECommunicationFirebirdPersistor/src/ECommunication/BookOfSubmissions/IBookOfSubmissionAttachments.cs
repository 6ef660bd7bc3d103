// The e-communication host's contract: the files (zipped batches) attached to a submission.
namespace ECommunication.BookOfSubmissions
{
    public interface IBookOfSubmissionAttachments
    {
        int Count { get; }

        IBookOfSubmissionAttachment this[int index] { get; }

        void AddAttachment(string zipFileName, byte[] zipContent, bool hasAlreadyBeenSent, int? order);
    }
}
