/*
 * Reads the distinct values of one column from a Firebird table into a string array, and builds
 * parenthesised parameter conditions for SQL WHERE text. The reader opens the shared Connector
 * connection when it is not connected and disconnects in a finally block once connected. The
 * condition builder only edits a string.
 */
using ECommunication.BookOfSubmissions;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ECommunicationFirebirdPersistor
{
    internal class CommonStaticMethods
    {
        /// <summary>
        /// Parameter tableName is needed, when reading list with distinct "CommunicationType", because there are no such field in ED_BOOKOFSUBMISSIONS
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static string[] CommonMethodForLoadSimpleList(string fieldName, string tableName = "ED_BOOKOFSUBMISSIONS")
        {
            Connector.Instance(null,Constants.CONNECTION_STRING);
            List<string> items = new List<string>();
            if (fieldName != string.Empty)
            {

                // Any failure, connecting included, is logged and swallowed. Callers get the
                // values collected before it, usually an empty array, and cannot tell an error
                // from no data.
                try
                {
                    //open connection
                    if (!Connector.Connected())
                        Connector.Connect();

                    try
                    {

                        System.Data.DataTable sqlTable = new System.Data.DataTable();
                        // Both names go straight into the SQL text, so they must be real column
                        // and table names.
                        FbDataAdapter sqlAdapt = new FbDataAdapter(string.Format("select distinct {0} from {1}", fieldName, tableName), Connector.Connection);

                        sqlAdapt.Fill(sqlTable);

                        if (sqlTable.Rows.Count > 0)
                        {

                            // Only the first column is read, and a database NULL becomes a null
                            // entry.
                            foreach (System.Data.DataRow dr in sqlTable.Rows)
                                items.Add(dr.Field<string>(0));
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
                }
            }

            return items.ToArray();
        }

        public static void AddParametrToSqlCmd(ref string cmd, string newParametr = "", string boolOp = "and", string orgFieldName = "")
        {
            if (cmd != string.Empty)
                cmd += string.Format(" {0} ", boolOp);

            if (newParametr != string.Empty)
                cmd = string.Format("{0}({1} = @{2})", cmd, (orgFieldName == string.Empty) ? newParametr : orgFieldName, newParametr);
        }
    }
}
