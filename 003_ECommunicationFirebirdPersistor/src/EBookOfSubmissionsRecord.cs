/*
 * Represents one book of submissions entry: request data set through auto-properties, plus send
 * results that the interface exposes read-only. Those results are written either through
 * SetServerResponse, which sets the sent date, submission ID, server response and state together,
 * or directly through the public fields behind the getters. Attachments are created on first read,
 * so that property never returns null.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using ECommunication.BookOfSubmissions;

using ECommunication.Packages;

using ECommunication;

namespace ECommunicationFirebirdPersistor
{
    public class EBookOfSubmissionsRecord : IBookOfSubmissionsRecord
    {
        #region fields
        /// <summary>
        /// These public fields back the read-only SentDate, Attachments, ServerResponse,
        /// SubmissionID and UniqueID properties. Any code holding the class type can change those
        /// values directly.
        /// </summary>
        public DateTime sentDate;
        public IBookOfSubmissionAttachments attachments;
        public byte[] serverResponse;
        public string submissionID;
        /// <summary>
        /// No method here assigns uniqueID; it is set only through this field.
        /// </summary>
        public string uniqueID;
        #endregion

        #region IBookOfSubmissionsRecord Members

        public DateTime Created
        {
            get;
            set;
        }

        public string Creator
        {
            get;
            set;
        }

        public string FDavkaContent
        {
            get;
            set;
        }

        public string HCPCode
        {
            get;
            set;
        }

        public string HCPPersonName
        {
            get;
            set;
        }

        public string HICCode
        {
            get;
            set;
        }

        public string InvoiceNumber
        {
            get;
            set;
        }

        public string KDavkaContent
        {
            get;
            set;
        }

        public DateTime PeriodFrom
        {
            get;
            set;
        }

        public DateTime PeriodTo
        {
            get;
            set;
        }

        public string Protocol
        {
            get;
            set;
        }

        public string Request
        {
            get;
            set;
        }

        public SubmissionTypeEnum RequestType
        {
            get;
            set;
        }

        public DateTime SentDate
        {
            get { return sentDate; }
        }

        public IBookOfSubmissionAttachments Attachments
        {
            get
            {
                // On the first read a new empty collection is stored in the field, so later reads
                // and the field share that same instance.
                if ( attachments == null )
                {
                    attachments = new BookOfSubmissionAttachments();
                }
                return attachments;
            }
            private set
            {
                attachments = value;
            }
        }

        public byte[] ServerResponse
        {
            get { return serverResponse; }
        }

        /// <summary>
        /// Keeps the four send results in step in one call and leaves UniqueID unchanged. The
        /// trailing underscores keep the parameters apart from the fields.
        /// </summary>
        public void SetServerResponse( DateTime sentDate_, string submissionID_, byte[] serverResponse_, SubmissionStateEnum state )
        {
            sentDate = sentDate_;
            submissionID = submissionID_;
            serverResponse = serverResponse_;
            State = state;
        }

        public SubmissionStateEnum State
        {
            get;
            set;
        }

        public string SubmissionID
        {
            get { return submissionID; }
        }

        public decimal TotalSum
        {
            get;
            set;
        }

        public string UniqueID
        {
            get { return uniqueID; }
        }

        public string UserDescription
        {
            get;
            set;
        }

        #endregion
    }
}
