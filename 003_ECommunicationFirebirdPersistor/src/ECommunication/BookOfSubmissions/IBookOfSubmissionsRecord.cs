// The e-communication host's contract: one submission of the book, as the host fills it and the storage saves it.
using System;

namespace ECommunication.BookOfSubmissions
{
    public interface IBookOfSubmissionsRecord
    {
        DateTime Created { get; set; }
        string Creator { get; set; }
        string FDavkaContent { get; set; }
        string HCPCode { get; set; }
        string HCPPersonName { get; set; }
        string HICCode { get; set; }
        string InvoiceNumber { get; set; }
        string KDavkaContent { get; set; }
        DateTime PeriodFrom { get; set; }
        DateTime PeriodTo { get; set; }
        string Protocol { get; set; }
        string Request { get; set; }
        SubmissionTypeEnum RequestType { get; set; }
        DateTime SentDate { get; }
        IBookOfSubmissionAttachments Attachments { get; }
        byte[] ServerResponse { get; }
        SubmissionStateEnum State { get; set; }
        string SubmissionID { get; }
        decimal TotalSum { get; set; }
        string UniqueID { get; }
        string UserDescription { get; set; }

        void SetServerResponse(DateTime sentDate_, string submissionID_, byte[] serverResponse_, SubmissionStateEnum state);
    }
}
