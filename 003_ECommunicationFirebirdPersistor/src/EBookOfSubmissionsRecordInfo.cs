/*
 * A read-only summary of one submission entry. Each interface property returns a public field of
 * the same name, so values are filled by assigning the fields and read back through the
 * properties. Unlike the full record, it keeps only an attachment count and a messages collection,
 * not the attachments or the server response.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using ECommunication.BookOfSubmissions;

using ECommunication.Packages;

namespace ECommunicationFirebirdPersistor
{
    public class EBookOfSubmissionsRecordInfo : IBookOfSubmissionsRecordInfo
    {
        #region fields
        public DateTime created;
        public string creator;
        public string hCPCode;
        public string hCPPersonName;
        public string hICCode;
        public string invoiceNumber;
        /// <summary>
        /// Null until assigned, so readers of Messages must allow for that.
        /// </summary>
        public IBookOfSubmissionMessages messages;
        public DateTime periodFrom;
        public DateTime periodTo;
        public SubmissionTypeEnum requestType;
        /// <summary>
        /// Fields left unassigned keep their defaults: DateTime.MinValue for dates, zero for the
        /// sum and count, null for strings, and the zero value of each enum.
        /// </summary>
        public DateTime sentDate;
        public SubmissionStateEnum state;
        public string submissionID;
        public decimal totalSum;
        public string uniqueID;
        public string userDescription;
        /// <summary>
        /// Holds only how many attachments exist, so the attachments themselves are not needed for
        /// this summary.
        /// </summary>
        public int attachmentsCount;
        #endregion

        #region IBookOfSubmissionsRecordInfo Members

        public DateTime Created
        {
            get { return created; }
        }

        public string Creator
        {
            get { return creator; }
        }

        public string HCPCode
        {
            get { return hCPCode; }
        }

        public string HCPPersonName
        {
            get { return hCPPersonName; }
        }

        public string HICCode
        {
            get { return hICCode; }
        }

        public string InvoiceNumber
        {
            get { return invoiceNumber; }
        }

        public IBookOfSubmissionMessages Messages
        {
            get { return messages; }
        }

        public DateTime PeriodFrom
        {
            get { return periodFrom; }
        }

        public DateTime PeriodTo
        {
            get { return periodTo; }
        }

        public SubmissionTypeEnum RequestType
        {
            get { return requestType; }
        }

        public DateTime SentDate
        {
            get { return sentDate; }
        }

        public SubmissionStateEnum State
        {
            get { return state; }
        }

        public string SubmissionID
        {
            get { return submissionID; }
        }

        public decimal TotalSum
        {
            get { return totalSum; }
        }

        public string UniqueID
        {
            get { return uniqueID; }
        }

        public string UserDescription
        {
            get { return userDescription; }
        }

        public int AttachmentsCount
        {
            get { return attachmentsCount; }
        }
        #endregion
    
    }
}
