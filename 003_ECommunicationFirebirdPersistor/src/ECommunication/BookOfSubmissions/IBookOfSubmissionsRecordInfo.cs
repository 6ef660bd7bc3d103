// The e-communication host's contract: a row of the book's list (without the batch contents).
using System;

namespace ECommunication.BookOfSubmissions
{
    public interface IBookOfSubmissionsRecordInfo
    {
        DateTime Created { get; }
        string Creator { get; }
        string HCPCode { get; }
        string HCPPersonName { get; }
        string HICCode { get; }
        string InvoiceNumber { get; }
        IBookOfSubmissionMessages Messages { get; }
        DateTime PeriodFrom { get; }
        DateTime PeriodTo { get; }
        SubmissionTypeEnum RequestType { get; }
        DateTime SentDate { get; }
        SubmissionStateEnum State { get; }
        string SubmissionID { get; }
        decimal TotalSum { get; }
        string UniqueID { get; }
        string UserDescription { get; }
        int AttachmentsCount { get; }
    }
}
