// The e-communication host's contract: storage of the book of submissions (batches sent to health insurers).
namespace ECommunication.BookOfSubmissions
{
    public interface IBookOfSubmissionsPersistor
    {
        IBookOfSubmissionsRecord CreateBookOfSubmissionsRecord();

        IBookOfSubmissionsRecord Load(string uniqueId, object dbTransactionContext);

        string[] LoadHCPCodes();

        string[] LoadHCPPeople();

        string[] LoadHICCodes();

        IBookOfSubmissionsRecordInfo[] LoadInfoRecords(IBookOfSubmissionsFilter filter, object dbTransactionContext);

        string[] LoadYears();

        void Save(IBookOfSubmissionsRecord record, object dbTransactionContext);
    }
}
