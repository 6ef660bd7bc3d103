/*
 * Loads the message IDs and read flags linked to one submission from ED_MAILBOXMESSAGE, once, in
 * the constructor. It then serves them through a count and an indexer. After construction the
 * object only reads its in-memory array.
 */
using ECommunication.BookOfSubmissions;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;
using System.Linq;

namespace ECommunicationFirebirdPersistor
{
    internal class EBookOfSubmissionMessages : IBookOfSubmissionMessages
    {
        /// <summary>
        /// Stays null when the query returns no rows, and Count and the indexer check for that.
        /// </summary>
        private EMessageInfo[] messageInfo;

        #region IBookOfSubmissionMessages Members

        public EBookOfSubmissionMessages(string submissionID)
        {
            Connector.Instance(null, Constants.CONNECTION_STRING);
            try
            {
                //open connection
                if (!Connector.Connected())
                    Connector.Connect();

                try
                {
                    System.Data.DataTable sqlTable = new System.Data.DataTable();
                    FbCommand sqlCmd = new FbCommand("select MessageID, IsRead from ED_MAILBOXMESSAGE where ID > 0 and SubmissionID = @SubmissionID", Connector.Connection, Connector.Transaction);
                    // A null submissionID is sent as an empty string and matched against
                    // SubmissionID.
                    sqlCmd.Parameters.Add(new FbParameter("@SubmissionID", submissionID ?? string.Empty));
                    FbDataAdapter sqlAdapt = new FbDataAdapter(sqlCmd);

                    sqlAdapt.Fill(sqlTable);

                    if (sqlTable.Rows.Count > 0)
                    {
                        // The array is sized exactly to the row count, so n ends equal to its
                        // length.
                        messageInfo = new EMessageInfo[sqlTable.Rows.Count];
                        int n = 0;

                        foreach (System.Data.DataRow dr in sqlTable.Rows)
                        {
                            messageInfo[n] = new EMessageInfo();
                            messageInfo[n].messageID = dr.Field<string>("MessageID");
                            // IsRead is stored as an integer, and only 1 counts as read; any other
                            // value means unread.
                            messageInfo[n].isRead = dr.Field<int>("IsRead") == 1;

                            n++;
                        }
                    }
                }
                finally
                {
                    //sql connection
                    Connector.Disconnect();
                }
            }
            catch (Exception ex)
            {
                //sql connection
                Debug.Log(ex.Message);
                // Unlike the simple list loader, failures are logged and then rethrown, so a
                // failed load yields no object. The finally block has already disconnected by
                // then.
                throw;
            }
        }


        public int Count
        {
            get
            {
                if (messageInfo != null)
                    return messageInfo.Length;
                else
                    return 0;
            }
        }


        public IMessageInfo this[ int index ]
        {
            get
            {
                // With no rows, any index returns null instead of throwing. With rows, an
                // out-of-range index throws.
                if (messageInfo != null)
                    return messageInfo[index];
                else 
                    return null;
            }
        }

        #endregion

    }
}
