// The e-communication host's contract: kind of request a submission is (stored as its number in
// ED_BOOKOFSUBMISSIONS.REQUESTTYPE). The plug-in names no member; the host's values are not known here.
namespace ECommunication.BookOfSubmissions
{
    public enum SubmissionTypeEnum
    {
    }
}
