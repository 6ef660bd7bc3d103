/*
 * Stores submission book records and their attachments in Firebird tables and reads them back,
 * either as full records or as filtered summary rows. Every public method follows the same
 * sequence on the shared Connector: register the caller's transaction, open the connection if it
 * is closed, rebind the transaction argument to Connector.Transaction, run parameterised commands,
 * and call Disconnect in a finally block. Disconnect commits and clears that transaction and
 * closes the connection. Load and Save finish by calling LoadAttachments and SaveAttachment with
 * the same transaction, so those nested calls perform the commit and close. Errors are passed to
 * Debug.Log and rethrown.
 */
using ECommunication;
using ECommunication.BookOfSubmissions;
using System;
using System.Linq;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace ECommunicationFirebirdPersistor
{
    public class EBookOfSubmissionsPersistor : IBookOfSubmissionsPersistor
    {

        /// <summary>
        /// Returns a new, empty concrete record; Save's insert path needs this concrete type
        /// because it writes the generated id through a cast.
        /// </summary>
        public IBookOfSubmissionsRecord CreateBookOfSubmissionsRecord()
        {
            return new EBookOfSubmissionsRecord();
        }

        /// <summary>
        /// Reads every attachment row of the book whose UNIQUEID matches, through a join on the
        /// book's internal ID, and returns them in a new collection; an unknown id yields an empty
        /// collection.
        /// </summary>
        IBookOfSubmissionAttachments LoadAttachments(string bookOfSubmissionId, object dbTransactionContext)
        {
            // The as cast turns a null or non-Firebird context into null, which leaves the stored
            // transaction unchanged.
            Connector.Instance(dbTransactionContext as FbTransaction);
            try {
                if (!Connector.Connected())
                    Connector.Connect();
                dbTransactionContext = Connector.Transaction;
                try {
                    EBookOfSubmissionAttachments attachments = new EBookOfSubmissionAttachments();
                    DataTable table = new DataTable();
                    // ORDER is a reserved word in SQL, so the column is quoted and read back under
                    // the alias XORDER.
                    FbDataAdapter adapter = new FbDataAdapter(new FbCommand
                        ("select att.\"ORDER\" as XORDER, att.HAS_ALREADY_BEEN_SENT, att.NAME, att.CONTENT from ED_BOOKOFSUBMISSIONATTACH att " +
                        "inner join ED_BOOKOFSUBMISSIONS book on (att.BOOK_OF_SUBMISSION_ID = book.ID and book.UNIQUEID = @id)", Connector.Connection, Connector.Transaction));
                    adapter.SelectCommand.Parameters.Add("@id", bookOfSubmissionId);                    
                    adapter.Fill(table);
                    if (table.Rows.Count > 0)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            // The sent flag is stored as a one-character string: "T" becomes true,
                            // and any other value, including null, becomes false. XORDER supplies
                            // the attachment's position.
                            attachments.AddAttachment(new BookOfSubmissionAttachment(row.Field<String>("NAME"), row["CONTENT"] as byte[],
                                row.Field<String>("HAS_ALREADY_BEEN_SENT") == "T", row.Field<int>("XORDER")));
                        }
                    }
                    return attachments;
                }
                finally
                {
                    // When reached from Load, this closes the connection and commits the shared
                    // transaction before Load's own finally runs.
                    Connector.Disconnect();
                }
            }
            catch (Exception e)
            {
                // The finally above has already closed the connection by the time this runs; the
                // bare throw keeps the original stack trace.
                Debug.Log(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the first book row whose UNIQUEID matches, together with its attachments; when
        /// no row matches, it returns a new record with default values rather than null.
        /// </summary>
        public IBookOfSubmissionsRecord Load(string uniqueId, object dbTransactionContext)
        {
            Connector.Instance(dbTransactionContext as FbTransaction);
            try {
                if (!Connector.Connected())
                    Connector.Connect();
                // The argument now holds the shared transaction, which is passed on to
                // LoadAttachments so both queries run in the same one.
                dbTransactionContext = Connector.Transaction;
                try
                {
                    EBookOfSubmissionsRecord record = new EBookOfSubmissionsRecord();
                    DataTable table = new DataTable();
                    FbDataAdapter adapter = new FbDataAdapter(new FbCommand("select * from ED_BOOKOFSUBMISSIONS where UNIQUEID = @id", Connector.Connection, Connector.Transaction));
                    if (adapter.SelectCommand.Parameters.Contains("@id"))
                        adapter.SelectCommand.Parameters["@id"].Value = uniqueId;
                    else
                        adapter.SelectCommand.Parameters.Add("@id", uniqueId);
                    adapter.Fill(table);

                    if (table.Rows.Count > 0)
                    {
                        // Firebird reports unquoted column names in upper case; DataRow lookup by
                        // name falls back to a case-insensitive match, so the mixed-case names
                        // below resolve.
                        foreach (DataRow row in table.Rows)
                        {
                            record.Creator = row.Field<String>("Creator");
                            record.Created = row.Field<DateTime>("Created");
                            record.FDavkaContent = row.Field<String>("FDavkaContent");
                            record.HCPCode = row.Field<String>("HCPCode");
                            record.HCPPersonName = row.Field<String>("HCPPersonName");
                            record.HICCode = row.Field<String>("HICCode");
                            record.InvoiceNumber = row.Field<String>("InvoiceNumber");
                            record.KDavkaContent = row.Field<String>("KDavkaContent");
							record.PeriodFrom = row.Field<DateTime>("PeriodFrom");
							record.PeriodTo = row.Field<DateTime>("PeriodTo");
                            record.Protocol = row.Field<String>("Protocol");
                            record.Request = row.Field<String>("Request");
                            // Field<T> unboxes the stored value straight into the enum, so the
                            // column's value type must match the enum's underlying type.
                            record.RequestType = row.Field<SubmissionTypeEnum>("RequestType");
                            record.sentDate = row.Field<DateTime>("SentDate");
                            record.State = row.Field<SubmissionStateEnum>("State");
                            record.submissionID = row.Field<String>("SubmissionID");
                            record.TotalSum = row.Field<decimal>("TotalSum");
                            record.UserDescription = row.Field<String>("UserDescription");
                            // The as cast yields null for a DBNull value instead of throwing.
                            record.serverResponse = row["ServerResponse"] as byte[];
                            record.uniqueID = row.Field<String>("UniqueID");

                            // LoadAttachments disconnects in its own finally, so nothing after
                            // this call may use the connection. The break keeps only the first
                            // matching row.
                            record.attachments = LoadAttachments(uniqueId, dbTransactionContext);
                            break;
                        }
                    }
                    return record;
                }
                finally
                {
                    Connector.Disconnect();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Delegates to the shared helper with a column and the table name; the HCP code, HCP
        /// person and HIC code lists differ only in the column.
        /// </summary>
        public string[] LoadHCPCodes()
        {
            return CommonStaticMethods.CommonMethodForLoadSimpleList("HCPCode", "ED_BOOKOFSUBMISSIONS");
        }

        public string[] LoadHCPPeople()
        {
            return CommonStaticMethods.CommonMethodForLoadSimpleList("HCPPersonName", "ED_BOOKOFSUBMISSIONS");
        }

        public string[] LoadHICCodes()
        {
            return CommonStaticMethods.CommonMethodForLoadSimpleList("HICCode", "ED_BOOKOFSUBMISSIONS");
        }

        /// <summary>
        /// Builds a select over the book table plus a per-book attachment count, adds a condition
        /// for each filter field that is set, and binds the matching parameters. Every resulting
        /// row is mapped to a summary record; zero rows give an empty array.
        /// </summary>
        public IBookOfSubmissionsRecordInfo[] LoadInfoRecords(IBookOfSubmissionsFilter filter, object dbTransactionContext)
        {
            Connector.Instance(dbTransactionContext as FbTransaction);
            EBookOfSubmissionsRecordInfo[] list = null;
            try
            {
                if (!Connector.Connected())
                    Connector.Connect();
                dbTransactionContext = Connector.Transaction;

                try {
                    DataTable table = new DataTable();

                    // In dialect 3, count() returns a 64-bit BIGINT, so it is cast to integer to
                    // match the Field<int> read of AttachmentsCount below.
                    string sqlCommand = "select book.*, (select cast(count(id) as integer) from ED_BOOKOFSUBMISSIONATTACH att where att.BOOK_OF_SUBMISSION_ID = book.id) as AttachmentsCount from ED_BOOKOFSUBMISSIONS book ";
                    string sqlCommandWhereClause = "";

                    // Conditions are joined with "and". Each name added here has a parameter of
                    // the same name bound further down under the same test, so both places must
                    // change together.
                    if (!string.IsNullOrEmpty(filter.Creator))
                        CommonStaticMethods.AddParametrToSqlCmd(ref sqlCommandWhereClause, "Creator", "and");

                    if (!string.IsNullOrEmpty(filter.HCPCode))
                        CommonStaticMethods.AddParametrToSqlCmd(ref sqlCommandWhereClause, "HCPCode", "and");

                    if (!string.IsNullOrEmpty(filter.HCPPersonName))
                        CommonStaticMethods.AddParametrToSqlCmd(ref sqlCommandWhereClause, "HCPPersonName", "and");

                    if (!string.IsNullOrEmpty(filter.HICCode))
                        CommonStaticMethods.AddParametrToSqlCmd(ref sqlCommandWhereClause, "HICCode", "and");

                    // The state flags form one or-group: each set flag adds a term through the
                    // helper with the "or" joiner and State as the column. Example: with HCPCode,
                    // StateDeleted and StateSentOK set, the clause is the HCPCode condition, then
                    // " and (", the two state terms joined by or, then ")".
                    if (filter.StateCancelledByUser || filter.StateDeleted || filter.StateManuallyMarkedAsSent || filter.StatePartiallySentOK ||
                        filter.StateReadyToSend || filter.StateSavedToDisk || filter.StateSendingFailed || filter.StateSentOK || filter.StateServerReturnedError)
                    {
                        string state = "";

                        if (filter.StateCancelledByUser)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StateCancelledByUser", "or", "State");
                        if (filter.StateDeleted)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StateDeleted", "or", "State");
                        if (filter.StateManuallyMarkedAsSent)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StateManuallyMarkedAsSent", "or", "State");
                        if (filter.StatePartiallySentOK)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StatePartiallySentOK", "or", "State");
                        if (filter.StateReadyToSend)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StateReadyToSend", "or", "State");
                        if (filter.StateSavedToDisk)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StateSavedToDisk", "or", "State");
                        if (filter.StateSendingFailed)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StateSendingFailed", "or", "State");
                        if (filter.StateSentOK)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StateSentOK", "or", "State");
                        if (filter.StateServerReturnedError)
                            CommonStaticMethods.AddParametrToSqlCmd(ref state, "StateServerReturnedError", "or", "State");

                        // A leading space replaces the "and" when no earlier condition exists, so
                        // the state group can open the clause.
                        sqlCommandWhereClause += (sqlCommandWhereClause == String.Empty ? " " : " and ") +
                            (state != String.Empty ? string.Format("({0})", state) : String.Empty);
                    }

                    if (!string.IsNullOrEmpty(filter.SubmissionID))
                        CommonStaticMethods.AddParametrToSqlCmd(ref sqlCommandWhereClause, "SubmissionID", "and");
                    
                    if (!string.IsNullOrEmpty(filter.UniqueID))
                        CommonStaticMethods.AddParametrToSqlCmd(ref sqlCommandWhereClause, "UniqueID", "and");

                    if (!string.IsNullOrEmpty(filter.Year)) {
                        // The helper is called with an empty field name and the "and" joiner; the
                        // year test on SentDate is then appended by hand against @Year.
                        CommonStaticMethods.AddParametrToSqlCmd(ref sqlCommandWhereClause, "", "and");
                        sqlCommandWhereClause += "(extract(year from SentDate) = @Year)";
                    }

                    // The where keyword is added only when some condition was built, so an empty
                    // filter lists every book.
                    FbDataAdapter adapter = new FbDataAdapter(new FbCommand(sqlCommand + (sqlCommandWhereClause == String.Empty ? "" : " where ") +
                        sqlCommandWhereClause, Connector.Connection, Connector.Transaction));

                    if (!string.IsNullOrEmpty(filter.Creator))
                        adapter.SelectCommand.Parameters.Add("@Creator", filter.Creator);
                    if (!string.IsNullOrEmpty(filter.HCPCode))
                        adapter.SelectCommand.Parameters.Add("@HCPCode", filter.HCPCode);

                    if (!string.IsNullOrEmpty(filter.HCPPersonName))
                        adapter.SelectCommand.Parameters.Add("@HCPPersonName", filter.HCPPersonName);

                    if (!string.IsNullOrEmpty(filter.HICCode))
                        adapter.SelectCommand.Parameters.Add("@HICCode", filter.HICCode);

                    // Each state parameter carries the enum's integer value as a string, under the
                    // same name that was given to the helper above.
                    if (filter.StateCancelledByUser)
                        adapter.SelectCommand.Parameters.Add("@StateCancelledByUser", ((int)SubmissionStateEnum.CancelledByUser).ToString());
                    if (filter.StateDeleted)
                        adapter.SelectCommand.Parameters.Add("@StateDeleted", ((int)SubmissionStateEnum.Deleted).ToString());
                    if (filter.StateManuallyMarkedAsSent)
                        adapter.SelectCommand.Parameters.Add("@StateManuallyMarkedAsSent", ((int)SubmissionStateEnum.ManuallyMarkedAsSent).ToString());
                    if (filter.StatePartiallySentOK)
                        adapter.SelectCommand.Parameters.Add("@StatePartiallySentOK", ((int)SubmissionStateEnum.PartiallySentOK).ToString());
                    if (filter.StateReadyToSend)
                        adapter.SelectCommand.Parameters.Add("@StateReadyToSend", ((int)SubmissionStateEnum.ReadyToSend).ToString());
                    if (filter.StateSavedToDisk)
                        adapter.SelectCommand.Parameters.Add("@StateSavedToDisk", ((int)SubmissionStateEnum.SavedToDisk).ToString());
                    if (filter.StateSendingFailed)
                        adapter.SelectCommand.Parameters.Add("@StateSendingFailed", ((int)SubmissionStateEnum.SendingFailed).ToString());
                    if (filter.StateSentOK)
                        adapter.SelectCommand.Parameters.Add("@StateSentOK", ((int)SubmissionStateEnum.SentOK).ToString());
                    if (filter.StateServerReturnedError)
                        adapter.SelectCommand.Parameters.Add("@StateServerReturnedError", ((int)SubmissionStateEnum.ServerReturnedError).ToString());

                    if (!string.IsNullOrEmpty(filter.SubmissionID))
                        adapter.SelectCommand.Parameters.Add("@SubmissionID", filter.SubmissionID);
                    
                    if (!string.IsNullOrEmpty(filter.UniqueID))
                        adapter.SelectCommand.Parameters.Add("@UniqueID", filter.UniqueID);
                    
                    if (!string.IsNullOrEmpty(filter.Year))
                        adapter.SelectCommand.Parameters.Add("@Year", filter.Year);

                    adapter.Fill(table);

                    // The array is sized from the row count, so zero rows produce an empty array;
                    // i tracks the slot for each row in table order.
                    list = new EBookOfSubmissionsRecordInfo[table.Rows.Count];
                    if (table.Rows.Count > 0)
                    {
                        int i = 0;
                        foreach (DataRow row in table.Rows)
                        {
                            list[i] = new EBookOfSubmissionsRecordInfo();
                            list[i].created = row.Field<DateTime>("Created");
                            list[i].creator = row.Field<String>("Creator");
                            list[i].hCPCode = row.Field<String>("HCPCode");
                            list[i].hCPPersonName = row.Field<String>("HCPPersonName");
                            list[i].hICCode = row.Field<String>("HICCode");
                            list[i].invoiceNumber = row.Field<String>("InvoiceNumber");
                            // The messages object is built from the submission ID alone; no
                            // message rows are read here.
                            list[i].messages = new EBookOfSubmissionMessages(row.Field<String>("SubmissionID"));
							list[i].periodFrom = row.Field<DateTime>("PeriodFrom");
							list[i].periodTo = row.Field<DateTime>("PeriodTo");
                            list[i].requestType = row.Field<SubmissionTypeEnum>("RequestType");
                            list[i].sentDate = row.Field<DateTime>("SentDate");
                            list[i].state = row.Field<SubmissionStateEnum>("State");
                            list[i].submissionID = row.Field<String>("SubmissionID");
                            list[i].totalSum = row.Field<decimal>("TotalSum");
                            list[i].uniqueID = row.Field<String>("UniqueID");
                            list[i].userDescription = row.Field<String>("UserDescription");
                            // This reads as int because of the integer cast in the select.
                            list[i].attachmentsCount = row.Field<int>("AttachmentsCount");
                            i++;
                        }
                    }
                }
                finally
                {
                    Connector.Disconnect();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                throw;
            }
            return list == null ? new EBookOfSubmissionsRecordInfo[0] : list;
        }

        /// <summary>
        /// Returns the year of SentDate as a four-character string, the same form that filter.Year
        /// is compared against in LoadInfoRecords.
        /// </summary>
        public string[] LoadYears()
        {
            return CommonStaticMethods.CommonMethodForLoadSimpleList("cast(extract(year from SENTDATE) as varchar(4))", "ED_BOOKOFSUBMISSIONS");
        }

        /// <summary>
        /// Replaces all attachments of the book: it deletes every existing attachment row, then
        /// inserts each item in collection order. The book row must already exist, since both
        /// statements find its internal ID by UNIQUEID; an empty collection just clears the
        /// attachments.
        /// </summary>
        void SaveAttachment(IBookOfSubmissionAttachments attachments, string uniqueId, object dbTransactionContext)
        {
            Connector.Instance(dbTransactionContext as FbTransaction);
            try
            {
                if (!Connector.Connected())
                    Connector.Connect();
                dbTransactionContext = Connector.Transaction;
                try {

                    FbDataAdapter adapter = new FbDataAdapter();
                    adapter.InsertCommand = new FbCommand("insert into ED_BOOKOFSUBMISSIONATTACH (BOOK_OF_SUBMISSION_ID,\"ORDER\",HAS_ALREADY_BEEN_SENT,NAME,CONTENT) VALUES " +
                        "((select ID from ED_BOOKOFSUBMISSIONS where UNIQUEID = @UNIQUEID), @ORDER, @HAS_ALREADY_BEEN_SENT, @NAME,@CONTENT)", Connector.Connection, Connector.Transaction);

                    DataTable table = new DataTable();
                    FbCommand command = adapter.InsertCommand;
                    FbCommand delete = new FbCommand("delete from ED_BOOKOFSUBMISSIONATTACH where BOOK_OF_SUBMISSION_ID = (select ID from ED_BOOKOFSUBMISSIONS where UNIQUEID = @UNIQUEID)", Connector.Connection, Connector.Transaction);
                    delete.Parameters.Add("@UNIQUEID", uniqueId);
                    delete.ExecuteNonQuery();
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        // Parameters accumulate on Add, so they are cleared before each item is
                        // bound.
                        command.Parameters.Clear();
                        command.Parameters.Add("@UNIQUEID", uniqueId);
                        command.Parameters.Add("@ORDER", attachments[i].Order);
                        // The flag is stored as "T" or "F", the form LoadAttachments reads back.
                        command.Parameters.Add("@HAS_ALREADY_BEEN_SENT", (attachments[i].HasAlreadyBeenSent ? "T" : "F"));
                        command.Parameters.Add("@NAME", attachments[i].Name);
                        command.Parameters.Add("@CONTENT", attachments[i].Content);
                        // Only the statement text, not the bound values, reaches Debug.Log.
                        Debug.Log(command.CommandText);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    // This commits the shared transaction and closes the connection; when called
                    // from Save, this is where the whole save is committed.
                    Connector.Disconnect();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Upserts one book record keyed by UniqueID, then rewrites its attachments. Example: a
        /// record whose UniqueID is absent from the table is inserted with Created set to now, and
        /// a freshly generated GUID is written back into the record, so the caller sees a new
        /// UniqueID afterwards. A record that already exists is updated in place and keeps its
        /// stored Created.
        /// </summary>
        public void Save(IBookOfSubmissionsRecord record, object dbTransactionContext)
        {
            Connector.Instance(dbTransactionContext as FbTransaction);
            try
            {
                if (!Connector.Connected())
                    Connector.Connect();
                dbTransactionContext = Connector.Transaction;

                try {
                    FbDataAdapter adapter = new FbDataAdapter();
                    // Reads at most one existing row, which both decides between insert and update
                    // and supplies the stored Created value.
                    adapter.SelectCommand = new FbCommand("select first 1 * from ED_BOOKOFSUBMISSIONS where UniqueID = @UniqueID",
                        Connector.Connection, Connector.Transaction);
                    adapter.UpdateCommand = new FbCommand("update ED_BOOKOFSUBMISSIONS set Created = @Created, Creator = @Creator, FDavkaContent = @FDavkaContent, HCPCode = @HCPCode, HCPPersonName = @HCPPersonName, " +
                        "HICCode = @HICCode, InvoiceNumber = @InvoiceNumber, KDavkaContent = @KDavkaContent, PeriodFrom = @PeriodFrom, " +
                        "PeriodTo = @PeriodTo, Protocol = @Protocol, Request = @Request, RequestType = @RequestType, SentDate = @SentDate, " +
                        "ServerResponse = @ServerResponse, State = @State, SubmissionID = @SubmissionID, TotalSum = @TotalSum, UserDescription = @UserDescription where UniqueID = @UniqueID",
                        Connector.Connection, Connector.Transaction);
                    adapter.InsertCommand = new FbCommand("insert into ED_BOOKOFSUBMISSIONS (Created, Creator, FDavkaContent, HCPCode, HCPPersonName, " +
                        "HICCode, InvoiceNumber, KDavkaContent, PeriodFrom, PeriodTo, Protocol, Request, RequestType, SentDate, " +
                        "ServerResponse, State, SubmissionID, TotalSum, UniqueID, UserDescription) values (@Created, @Creator, @FDavkaContent, @HCPCode, @HCPPersonName, @HICCode, " +
                        "@InvoiceNumber, @KDavkaContent, @PeriodFrom, @PeriodTo, @Protocol, @Request, @RequestType, @SentDate, @ServerResponse, " +
                        "@State, @SubmissionID, @TotalSum, @UniqueID, @UserDescription)", Connector.Connection, Connector.Transaction);

                    DataTable table = new DataTable();
                    adapter.SelectCommand.Parameters.Clear();
                    adapter.SelectCommand.Parameters.Add("@UniqueID", record.UniqueID);
                    adapter.Fill(table);

                    // The insert and update commands use the same parameter names, so one binding
                    // sequence serves both; only the SQL text differs.
                    FbCommand command = table.Rows.Count == 0 ? adapter.InsertCommand : adapter.UpdateCommand;
                    command.Parameters.Clear();
                    command.Parameters.Add("@Created", table.Rows.Count == 0 ? DateTime.Now : table.Rows[0].Field<DateTime>("Created"));
                    command.Parameters.Add("@Creator", record.Creator);
                    command.Parameters.Add("@FDavkaContent", record.FDavkaContent);
                    command.Parameters.Add("@HCPCode", record.HCPCode);
                    command.Parameters.Add("@HCPPersonName", record.HCPPersonName);
                    command.Parameters.Add("@HICCode", record.HICCode);
                    command.Parameters.Add("@InvoiceNumber", record.InvoiceNumber);
                    command.Parameters.Add("@KDavkaContent", record.KDavkaContent);
                    command.Parameters.Add("@PeriodFrom", record.PeriodFrom);
                    command.Parameters.Add("@PeriodTo", record.PeriodTo);
                    command.Parameters.Add("@Protocol", record.Protocol);
                    command.Parameters.Add("@Request", record.Request);
                    command.Parameters.Add("@RequestType", record.RequestType);
                    command.Parameters.Add("@SentDate", record.SentDate);
                    command.Parameters.Add("@ServerResponse", record.ServerResponse);
                    command.Parameters.Add("@State", record.State);
                    command.Parameters.Add("@SubmissionID", record.SubmissionID);
                    command.Parameters.Add("@TotalSum", record.TotalSum);
                    if (table.Rows.Count == 0) {
                        ((EBookOfSubmissionsRecord)record).uniqueID = Guid.NewGuid().ToString();
                        command.Parameters.Add("@UniqueID", record.UniqueID);
                    }
                    else
                        command.Parameters.Add("@UniqueID", record.UniqueID);
                    command.Parameters.Add("@UserDescription", record.UserDescription);

                    // The book row must be written before SaveAttachment runs, because its
                    // statements locate the row by UniqueID.
                    command.ExecuteNonQuery();

                    // Passes the possibly new UniqueID and the same transaction. SaveAttachment's
                    // finally commits and closes, so this must stay the last database step.
                    SaveAttachment(record.Attachments, record.UniqueID, dbTransactionContext);
                }
                finally
                {
                    Connector.Disconnect();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                throw;
            }
        }
    }
}
