using System;
using ECommunication.BookOfSubmissions;

namespace ECommunicationFirebirdPersistor
{
    internal class BookOfSubmissionAttachment : IBookOfSubmissionAttachment
    {
        #region Data

        private string _name;
        private byte[] _content;

        #endregion

        #region Constructors

        public BookOfSubmissionAttachment( string name, byte[] content, bool hasAlreadyBeenSent, int order )
        {
            // Only the byte content might be null. The null value is accepted in this finction and converted to valid array with zero length.
            if ( name == null || ( name = name.Trim() ) == string.Empty )
            {
                throw new ArgumentNullException( "name" );
            }

            Name = name;
            Content = content;
            HasAlreadyBeenSent = hasAlreadyBeenSent;
            Order = order;
        }

        #endregion

        #region IBookOfSubmissionAttachment Members

        public int Order
        {
            get;
            set;
        }

        /// <summary>
        /// The file name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if ( value == null || ( value = value.Trim() ) == string.Empty )
                {
                    throw new ArgumentNullException( "value" );
                }

                _name = value;
            }
        }

        /// <summary>
        /// The file (byte) content
        /// </summary>
        public byte[] Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = ( ( value == null ) ? new byte[ 0 ] : value );
            }
        }

        /// <summary>
        /// True - this file has been already sent.
        /// False - the file has still not been sent.
        /// </summary>
        public bool HasAlreadyBeenSent
        {
            get;
            set;
        }

        #endregion

    }
}
