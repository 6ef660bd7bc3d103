/*
 * Holds an ordered list of submission attachments and offers helpers that test for, or collect,
 * the ones not yet sent. Items come in either as ready objects or built from a name, bytes and a
 * sent flag. SortByOrder rearranges the list by each item's Order value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ECommunication.BookOfSubmissions;

namespace ECommunicationFirebirdPersistor
{
    public class EBookOfSubmissionAttachments : IBookOfSubmissionAttachments
    {
        #region Data

        private List<IBookOfSubmissionAttachment> _items = new List<IBookOfSubmissionAttachment>();

        #endregion

        #region IBookOfSubmissionAttachments Members
        public int Count
        {
            get
            {
                return _items.Count;
            }
        }


        public IBookOfSubmissionAttachment this[ int index ]
        {
            get
            {
                return _items[ index ];
            }
        }

        public void AddAttachment(
          string zipFileName, byte[] zipContent, bool hasAlreadyBeenSent, int? order )
        {
            // Without an explicit order the new item gets the current count, so after two items it
            // gets 2 and sorts after them. A null or blank name makes the attachment constructor
            // throw ArgumentNullException.
            BookOfSubmissionAttachment newAttachment = new BookOfSubmissionAttachment( zipFileName, zipContent, hasAlreadyBeenSent, (order.HasValue ? order.Value: _items.Count) );

            _items.Add( newAttachment );
        }

        public void AddAttachment( IBookOfSubmissionAttachment item )
        {
            _items.Add( item );
        }

        /// <summary>
        /// Stops at the first attachment whose HasAlreadyBeenSent is false; null or empty input
        /// gives false.
        /// </summary>
        internal static bool ExistsNotSentAttachment( IBookOfSubmissionAttachments attachments )
        {
            if ( attachments != null )
            {
                int count = attachments.Count;
                for ( int index = 0; index < count; index++ )
                {
                    if ( attachments[ index ].HasAlreadyBeenSent == false )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal static BookOfSubmissionAttachments GetUnsent( IBookOfSubmissionAttachments attachments )
        {
            // Null or empty input returns null, while a non-empty input whose items are all sent
            // returns an empty collection, so callers must handle both.
            BookOfSubmissionAttachments unsent = null;
            if ( attachments != null && attachments.Count > 0 )
            {
                unsent = new BookOfSubmissionAttachments();
                
                int count = attachments.Count;
                for ( int index = 0; index < count; index++ )
                {
                    if ( attachments[ index ].HasAlreadyBeenSent == false )
                    {
                        unsent.AddAttachment( attachments[ index ] );
                    }
                }
            }
            return unsent;
        }

        //Based on IBookOfSubmissionAttachments Order, will sort the element
        public void SortByOrder()
        {
            // List.Sort is not stable, so attachments with equal Order values may change their
            // relative position.
            _items.Sort((X, Y) => X.Order.CompareTo(Y.Order));
        }

        #endregion

    }
}
