/*
 * Carries the search criteria for book of submissions queries as plain settable properties, with
 * no checks or logic.
 */
using ECommunication.BookOfSubmissions;

namespace ECommunicationFirebirdPersistor
{
    public class EBookOfSubmissionsFilter :  IBookOfSubmissionsFilter
    {
        #region IBookOfSubmissionsFilter Members

        /// <summary>
        /// String criteria start as null and are kept exactly as set, with no trimming or format
        /// check, including SubmissionID, UniqueID and Year.
        /// </summary>
        public string Creator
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

        /// <summary>
        /// The State flags are independent booleans, all false until set. Nothing here stops
        /// several being set at once, so how they combine is decided by the code that reads the
        /// filter.
        /// </summary>
        public bool StateCancelledByUser
        {
            get;
            set;
        }

        public bool StateDeleted
        {
            get;
            set;
        }

        public bool StateManuallyMarkedAsSent
        {
            get;
            set;
        }

        public bool StatePartiallySentOK
        {
            get;
            set;
        }

        public bool StateReadyToSend
        {
            get;
            set;
        }

        public bool StateSavedToDisk
        {
            get;
            set;
        }

        public bool StateSendingFailed
        {
            get;
            set;
        }

        public bool StateSentOK
        {
            get;
            set;
        }

        public bool StateServerReturnedError
        {
            get;
            set;
        }

        public string SubmissionID
        {
            get;
            set;
        }

        public string UniqueID
        {
            get;
            set;
        }

        public string Year
        {
            get;
            set;
        }
        #endregion
    }
}
