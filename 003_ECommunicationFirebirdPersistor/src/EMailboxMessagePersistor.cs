/*
 * Stores mailboxes, mailbox messages and one saved download time in the Firebird tables
 * ED_MAILBOX, ED_MAILBOXMESSAGE and ED_STORAGE. Every method that takes a transaction context
 * works the same way: it hands the context to Connector, connects if not already connected, runs
 * commands on Connector.Connection and Connector.Transaction, and disconnects in a finally block.
 * The load methods work in two passes. The first builds WHERE text from the filter, and the second
 * binds the parameters under the same tests, so the two passes must stay in step. The save methods
 * upsert by UniqueID: they look the row up with select first 1, then insert under a fresh GUID or
 * update in place.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using ECommunication.Mailboxes;

namespace ECommunicationFirebirdPersistor
{
	/// <summary>
	/// Инкапсулирует механизм сохранения / загрузки почтовых ящиков и сообщений, которые требуется отправить
	/// или получить из системы электронной коммуникации.
	/// </summary>
	public class EMailboxMessagePersistor	: IMailboxMessagePersistor
	{
		#region Public Methods

		/// <summary>
		/// Создает новую запись почтового сообщения
		/// </summary>
		/// <returns>Запись почтового сообщения</returns>
		public IMailboxMessageRecord CreateMailboxMessageRecord()
		{
			// Returns the concrete record type. SaveMessages casts to EMailboxMessageRecord when
			// it inserts a new row, so records meant for saving should be created here.
			return new EMailboxMessageRecord();
		}

		/// <summary>
		/// Создает новый почтовый ящик
		/// </summary>
		/// <returns>Почтовый ящик</returns>
		public IMailboxRecord CreateMailboxRecord()
		{
			// Returns the concrete EMailboxRecord. SaveMailboxes casts every element of its array
			// to this type, so any other IMailboxRecord implementation fails there with
			// InvalidCastException.
			return new EMailboxRecord();
		}

		/// <summary>
		/// Удаляет время загрузки сообщений
		/// </summary>
		/// <param name="dbTransactionContext">Контекст транзакции</param>
		public void DeleteLastMessagesDownloadTime(object dbTransactionContext)
		{
			// The context reaches Connector through an as-cast, so anything that is not an
			// FbTransaction, null included, arrives as null. The commands below run on Connector's
			// connection and transaction, not on the argument itself.
			Connector.Instance(dbTransactionContext as FbTransaction);

			try
			{
				// Connects only when Connector is not already connected, so a call made while a
				// connection is open reuses that connection.
				if (!Connector.Connected())
				{
					Connector.Connect();
				}
				dbTransactionContext = Connector.Transaction;

				try
				{
					// Removes the single key that SaveLastMessagesDownloadTime writes and
					// LoadLastMessageDownloadTime reads. Deleting when no row exists affects zero
					// rows and is not an error.
					FbCommand cmd = new FbCommand("delete from ED_STORAGE where NAME = 'LastMessagesDownloadTime'", Connector.Connection, Connector.Transaction);
					cmd.ExecuteNonQuery();
				}
				finally
				{
					// Runs whether the delete succeeds or throws, so every successful connect
					// check is paired with a Disconnect.
					Connector.Disconnect();
				}
			}
			catch (Exception ex)
			{
				// Only the message text is logged. The bare throw rethrows the original exception
				// with its stack trace intact, so callers still see the failure.
				Debug.Log(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Загружает последнее время получения сообщений
		/// </summary>
		/// <param name="dbTransactionContext">Контекст транзакции</param>
		public DateTime LoadLastMessageDownloadTime(object dbTransactionContext)
		{
			Connector.Instance(dbTransactionContext as FbTransaction);

			try
			{
				if (!Connector.Connected())
				{
					Connector.Connect();
				}
				dbTransactionContext = Connector.Transaction;

				try
				{
					DataTable dataTable = new DataTable();
					// Reads the text that SaveLastMessagesDownloadTime stores in VALUEB in the
					// sortable "s" format.
					FbDataAdapter da = new FbDataAdapter(new FbCommand("select VALUEB from ED_STORAGE where NAME = 'LastMessagesDownloadTime'", Connector.Connection, Connector.Transaction));
					da.Fill(dataTable);

					if (dataTable.Rows.Count == 0)
					{
						// When no row exists, for example before the first save or after
						// DeleteLastMessagesDownloadTime, the method returns DateTime.MinValue
						// instead of an error.
						return DateTime.MinValue;
					}
					else
					{
						// Parses the first row's text back into a DateTime. Because the save
						// writes yyyy-MM-ddTHH:mm:ss, the result has whole seconds and no time
						// zone kind. A NULL VALUEB gives a null string, DateTime.Parse then
						// throws, and the catch logs and rethrows.
						return DateTime.Parse(dataTable.Rows[0].Field<string>(0));
					}
				}
				finally
				{
					Connector.Disconnect();
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Загружает почтовые ящики
		/// </summary>
		/// <param name="filter">Фильтр для загрузки почтовых ящиков</param>
		/// <param name="dbTransactionContext">Контекст транзакции</param>
		/// <returns>Загруженные почтовые ящики, если ничего не найдено - пустой массив</returns>
		public IMailboxRecord[] LoadMailboxes(IMailboxFilter filter, object dbTransactionContext)
		{
			Connector.Instance(dbTransactionContext as FbTransaction);

			EMailboxRecord[] records = null;

			// Unlike the other methods, the connect check here sits outside the try and there is
			// no catch. Errors from this method therefore propagate without being passed to
			// Debug.Log.
			if (!Connector.Connected())
			{
				Connector.Connect();
			}
			dbTransactionContext = Connector.Transaction;

			try
			{
				DataTable dataTable = new DataTable();

				string sqlString = "select * from ED_MAILBOX";
				string whereString = "";

				// Each filter field that is set adds a condition named after its parameter. The
				// same tests are repeated after the command is built to bind @HICCode and
				// @MailboxID, so the two places must change together.
				if (!string.IsNullOrEmpty(filter.HICCode))
				{
					CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "HICCode");
				}

				if (!string.IsNullOrEmpty(filter.MailboxID))
				{
					CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "MailboxID");
				}

				// Brackets the field conditions so that the empty-mailbox test appended next
				// combines with them as one group. With both fields set and empty mailboxes
				// excluded, the WHERE text is the bracketed field conditions followed by the count
				// subquery.
				whereString = whereString != string.Empty ? string.Format("({0})", whereString) : string.Empty;

				if (!filter.IncludeEmptyMailboxes)
				{
					CommonStaticMethods.AddParametrToSqlCmd(ref whereString);
					// Keeps only mailboxes that have at least one message with ID > 0. Messages
					// are matched on both MAILBOXID and HICCODE, because that pair links the two
					// tables.
					whereString += "(" +
						"(select count(*) from ED_MAILBOXMESSAGE " +
						"where ID > 0 and " +
						"ED_MAILBOXMESSAGE.MAILBOXID = ED_MAILBOX.MAILBOXID and ED_MAILBOXMESSAGE.HICCODE = ED_MAILBOX.HICCODE" +
						")" +
						" > 0" +
						")";
				}

				// Adds " where " only when some condition exists. An empty filter with
				// IncludeEmptyMailboxes true therefore selects every row of ED_MAILBOX.
				FbDataAdapter da = new FbDataAdapter(new FbCommand(sqlString + (whereString == string.Empty ? "" : " where ") + whereString, Connector.Connection, Connector.Transaction));

				if (!string.IsNullOrEmpty(filter.HICCode))
				{
					da.SelectCommand.Parameters.Add("@HICCode", filter.HICCode);
				}

				if (!string.IsNullOrEmpty(filter.MailboxID))
				{
					da.SelectCommand.Parameters.Add("@MailboxID", filter.MailboxID);
				}

				da.Fill(dataTable);

				// The array is sized to the row count, so zero matching rows give an empty array
				// rather than null.
				records = new EMailboxRecord[dataTable.Rows.Count];

				if (dataTable.Rows.Count > 0)
				{
                    int i = 0;
                    foreach (DataRow row in dataTable.Rows)
					{
						records[i] = new EMailboxRecord();
						records[i].Description = row.Field<string>("Description");
						records[i].HICCode = row.Field<string>("HICCode");
						// Field<string> yields null for a NULL column, and calling ToString on
						// that null throws NullReferenceException. A mailbox row without MailboxID
						// therefore aborts the whole load.
						records[i].MailboxID = row.Field<string>("MailboxID").ToString();
						records[i].Name = row.Field<string>("Name");
						// Sets the lowercase uniqueID member, the same member SaveMailboxes fills
						// with a fresh GUID when it inserts.
						records[i].uniqueID = row.Field<string>("UniqueID");
						i++;
					}
				}
			}
			finally
			{
				Connector.Disconnect();
			}

			return records ?? new EMailboxRecord[0];
		}

        /// <summary>
        /// Загружает свойства почтовых сообщений
        /// </summary>
        /// <param name="filter">фильтр для загрузки свойств сообщений</param>
        /// <param name="dbTransactionContext">Контекст базы данных для загрузки</param>
        /// <returns>Найденные свойства почтовых сообщений, если ничего не найдено - пустой массив</returns>
        public IMailboxMessageInfoRecord[] LoadMessageInfos(IMailboxMessageFilter filter, object dbTransactionContext)
		{
			Connector.Instance(dbTransactionContext as FbTransaction);

			EMailboxMessageInfoRecord[] records = null;
			try
			{
				if (!Connector.Connected())
				{
					Connector.Connect();
				}
				dbTransactionContext = Connector.Transaction;

				try
				{
					DataTable dataTable = new DataTable();
					// The left join adds mailbox columns, such as Name for MailboxName, to each
					// message, and messages without a matching mailbox still appear with NULL
					// mailbox columns. Both tables have MailboxID, HICCode and UniqueID. When the
					// adapter fills the table, the later duplicates get a numeric suffix, so the
					// plain names read below come from ED_MAILBOXMESSAGE.
					string sqlString = "select * from ED_MAILBOXMESSAGE left join ED_MAILBOX on (ED_MAILBOX.MailboxID = ED_MAILBOXMESSAGE.MailboxID and ED_MAILBOX.HICCODE = ED_MAILBOXMESSAGE.HICCODE)";
					string whereString = "";

					// Each active filter adds one condition here. Every condition added in this
					// pass needs its matching parameter bound in the second block below.
					if (filter.Attachments != AttachmentFilteringEnum.None)
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "HASATTACHMENTS");
					}

					// When IncludeDeleted is false, an ISDELETED condition is added. When it is
					// true, no condition is added, so deleted and live messages both come back.
					if (!filter.IncludeDeleted)
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "ISDELETED");
					}

					if (!String.IsNullOrEmpty(filter.MessageID))
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "MessageID");
					}

					if (filter.New != NewFilteringEnum.None)
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "ISNEW");
					}

					if (filter.Read != ReadFilteringEnum.None)
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "ISREAD");
					}

					if (!String.IsNullOrEmpty(filter.SubmissionID))
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "SubmissionID");
                    }

                    if (!String.IsNullOrEmpty(filter.UniqueID))
                    {
                        // Qualified with the table name because ED_MAILBOX also has a UniqueID
                        // column after the join, and a bare UniqueID would be ambiguous.
                        CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "UniqueID", "and", "ED_MAILBOXMESSAGE.UniqueID");
                    }

					if (!string.IsNullOrEmpty(filter.Year))
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString);
						// Compares the filter year with the year part of Delivered. LoadYears
						// produces year text for the same column.
						whereString += "(extract(year from Delivered) = @Year)";
					}

					// Each mailbox filter becomes its own group, with parameters suffixed by its
					// 1-based position, and the groups are joined with " or ". A message matches
					// if it satisfies any one group. For example, two filters with HICCode set
					// bind @HICCode_1 and @HICCode_2.
					if (filter.MailboxFilters != null && filter.MailboxFilters.Length > 0)
					{
						string mainCondition = "";
						int num = 1;

						foreach (IMailboxFilter mailboxFilter in filter.MailboxFilters)
						{
							string mailboxStr = "";
							// The separator goes before every group except the first, so N filters
							// produce N-1 " or " joins.
							if (num > 1)
							{
								mainCondition += " or ";
							}

							if (!string.IsNullOrEmpty(mailboxFilter.HICCode))
							{
								// Qualified with ED_MAILBOX because both joined tables have
								// HICCode and MailboxID columns.
								CommonStaticMethods.AddParametrToSqlCmd(ref mailboxStr, string.Format("HICCode_{0}", num), "and", "ED_MAILBOX.HICCode");
							}

							if (!string.IsNullOrEmpty(mailboxFilter.MailboxID))
							{
								CommonStaticMethods.AddParametrToSqlCmd(ref mailboxStr, string.Format("MailboxID_{0}", num), "and", "ED_MAILBOX.MailboxID");
							}

							if (!mailboxFilter.IncludeEmptyMailboxes)
							{
								CommonStaticMethods.AddParametrToSqlCmd(ref mailboxStr, string.Format(""));
								// The subquery uses the alias m so its columns stay apart from the
								// outer ED_MAILBOXMESSAGE in the join. It keeps mailboxes that
								// hold at least one message with ID > 0.
								mailboxStr += "((select count(*) from ED_MAILBOXMESSAGE m where m.ID > 0 and m.MAILBOXID = ED_MAILBOX.MAILBOXID and m.HICCODE = ED_MAILBOX.HICCODE) > 0)";
							}
							num++;

							mainCondition += mailboxStr;
						}

						CommonStaticMethods.AddParametrToSqlCmd(ref whereString);
						// Brackets the whole or-chain so it combines with the other filter
						// conditions as a single term.
						whereString = string.Format("{0} ({1})", whereString, mainCondition);
					}

					sqlString += (whereString == string.Empty ? "" : " where ") + whereString;

					FbDataAdapter da = new FbDataAdapter(new FbCommand(sqlString, Connector.Connection, Connector.Transaction));

					if (filter.Attachments != AttachmentFilteringEnum.None)
					{
						// Present binds 1 and any other non-None value binds 0. This matches the
						// integer flags that the row mapping below reads, where 1 means true.
						da.SelectCommand.Parameters.Add("@HASATTACHMENTS", filter.Attachments == AttachmentFilteringEnum.Present ? 1 : 0);
					}

					if (!filter.IncludeDeleted)
					{
						// Inside this branch IncludeDeleted is false, so the bound value is always
						// 0.
						da.SelectCommand.Parameters.Add("@ISDELETED", filter.IncludeDeleted == true ? 1 : 0);
					}

					if (!String.IsNullOrEmpty(filter.MessageID))
					{
						da.SelectCommand.Parameters.Add("@MessageID", filter.MessageID);
					}

					if (filter.New != NewFilteringEnum.None)
					{
						da.SelectCommand.Parameters.Add("@ISNEW", filter.New == NewFilteringEnum.Present ? 1 : 0);
					}

					if (filter.Read != ReadFilteringEnum.None)
					{
						da.SelectCommand.Parameters.Add("@ISREAD", filter.Read == ReadFilteringEnum.Present ? 1 : 0);
					}

					if (!String.IsNullOrEmpty(filter.SubmissionID))
					{
						da.SelectCommand.Parameters.Add("@SubmissionID", filter.SubmissionID);
					}

                    if (!String.IsNullOrEmpty(filter.UniqueID))
                    {
                        da.SelectCommand.Parameters.Add("@UniqueID", filter.UniqueID);
                    }

					if (!string.IsNullOrEmpty(filter.Year))
					{
						da.SelectCommand.Parameters.Add("@Year", filter.Year);
					}

					if (filter.MailboxFilters != null && filter.MailboxFilters.Length > 0)
					{
						// num restarts at 1 and advances once per filter, exactly as in the loop
						// that built the text, so @HICCode_n and @MailboxID_n line up with the
						// names used there. A filter with neither field set still uses up a
						// number.
						int num = 1;
						foreach (IMailboxFilter mailboxFilter in filter.MailboxFilters)
						{
							if (!String.IsNullOrEmpty(mailboxFilter.HICCode))
							{
								da.SelectCommand.Parameters.Add(string.Format("@HICCode_{0}", num), mailboxFilter.HICCode);
							}

							if (!String.IsNullOrEmpty(mailboxFilter.MailboxID))
							{
								da.SelectCommand.Parameters.Add(string.Format("@MailboxID_{0}", num), mailboxFilter.MailboxID);
							}
							num++;
						}
					}
					da.Fill(dataTable);

					// Sized to the row count, so zero matching rows give an empty array.
					records = new EMailboxMessageInfoRecord[dataTable.Rows.Count];

					if (dataTable.Rows.Count > 0)
					{
                        int i = 0;
                        foreach (DataRow row in dataTable.Rows)
						{
							records[i] = new EMailboxMessageInfoRecord();
							// Field<DateTime> and Field<int> throw InvalidCastException on a NULL
							// column. A row missing Created, Delivered or any flag column
							// therefore aborts the whole load.
							records[i].Created = row.Field<DateTime>("Created");
							records[i].Creator = row.Field<string>("Creator");
							records[i].Delivered = row.Field<DateTime>("Delivered");
							// Flags are stored as integers, and only the value 1 reads as true.
							records[i].HasAttachments = row.Field<int>("HasAttachments") == 1;
							records[i].HICCode = row.Field<string>("HICCode");
							records[i].IsDeleted = row.Field<int>("IsDeleted") == 1;
							records[i].IsNew = row.Field<int>("IsNew") == 1;
							records[i].IsRead = row.Field<int>("IsRead") == 1;
							records[i].MailboxID = row.Field<string>("MailboxID");
							// MailboxName comes from ED_MAILBOX.Name through the join and is null
							// when the message has no matching mailbox.
							records[i].MailboxName = row.Field<string>("Name");
							records[i].MessageID = row.Field<string>("MessageID");
							records[i].Notice = row.Field<string>("Notice");
							records[i].SubmissionID = row.Field<string>("SubmissionID");
							records[i].Text = row.Field<string>("Text");
							records[i].UniqueID = row.Field<string>("UniqueID");
							i++;
						}
					}
				}
				finally
				{
					Connector.Disconnect();
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				throw;
			}

            return records ?? new EMailboxMessageInfoRecord[0];
		}

		/// <summary>
		/// Загружает почтовые сообщения
		/// </summary>
		/// <param name="filter">Фильтр для загрузки почтовых сообщений</param>
		/// <param name="dbTransactionContext">Контекст базы данных</param>
		/// <returns>Почтовые сообщения, либо пустой массив, если ничего не найдено</returns>
		public IMailboxMessageRecord[] LoadMessages(IMailboxMessageFilter filter, object dbTransactionContext)
		{
			Connector.Instance(dbTransactionContext as FbTransaction);

			EMailboxMessageRecord[] records = null;
			try
			{
				if (!Connector.Connected())
				{
					Connector.Connect();
				}
				dbTransactionContext = Connector.Transaction;

				try
				{
					DataTable dataTable = new DataTable();
					// Uses the same join and duplicate-column naming as LoadMessageInfos. This
					// method also reads RawBytes for each message.
					string sqlString = "select * from ED_MAILBOXMESSAGE left join ED_MAILBOX on (ED_MAILBOX.MailboxID = ED_MAILBOXMESSAGE.MailboxID and ED_MAILBOX.HICCODE = ED_MAILBOXMESSAGE.HICCODE)";
					string whereString = "";

					if (filter.Attachments != AttachmentFilteringEnum.None)
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "HASATTACHMENTS");
					}

					if (!filter.IncludeDeleted)
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "ISDELETED");
					}

					if (!String.IsNullOrEmpty(filter.MessageID))
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "MessageID");
					}

					if (filter.New != NewFilteringEnum.None)
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "ISNEW");
					}

					if (filter.Read != ReadFilteringEnum.None)
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "ISREAD");
					}

					if (!String.IsNullOrEmpty(filter.SubmissionID))
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "SubmissionID");
					}

					if (!String.IsNullOrEmpty(filter.UniqueID))
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString, "UniqueID", "and", "ED_MAILBOXMESSAGE.UniqueID");
					}

					if (!string.IsNullOrEmpty(filter.Year))
					{
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString);
						whereString += "(extract(year from Delivered) = @Year)";
					}

					// Groups mailbox filters differently from LoadMessageInfos. Each filter's
					// field conditions are bracketed, and IncludeEmptyMailboxes true adds an
					// or-alternative instead of excluding empty mailboxes.
					if (filter.MailboxFilters != null && filter.MailboxFilters.Length > 0)
					{
						int num = 1;
						string mailboxCondition = "";
						foreach (IMailboxFilter mailboxFilter in filter.MailboxFilters)
						{
							string whereStr = "";
							if (!string.IsNullOrEmpty(mailboxFilter.HICCode))
							{
								CommonStaticMethods.AddParametrToSqlCmd(ref whereStr, string.Format("HICCode_{0}", num), "and", "ED_MAILBOX.HICCode");
							}
							if (!string.IsNullOrEmpty(mailboxFilter.MailboxID))
							{
								CommonStaticMethods.AddParametrToSqlCmd(ref whereStr, string.Format("MailboxID_{0}", num), "and", "ED_MAILBOX.MailboxID");
							}
							// Brackets the field conditions before the optional or-branch is
							// appended, so the "or" cannot attach to only the last field
							// condition.
							whereStr = string.Format("({0})", whereStr);
							if (mailboxFilter.IncludeEmptyMailboxes)
							{
								// Passing "or" as the joiner makes the empty-mailbox test an
								// alternative to the field conditions rather than an extra
								// requirement.
								CommonStaticMethods.AddParametrToSqlCmd(ref whereStr, "", "or", "");
								// Matches rows whose mailbox has no message with ID > 0, the
								// inverse of the count > 0 test used in the other loaders.
								whereStr += "(" +
									"(select count(*) from ED_MAILBOXMESSAGE " +
									"where ID > 0 and " +
									"ED_MAILBOXMESSAGE.MAILBOXID = ED_MAILBOX.MAILBOXID and ED_MAILBOXMESSAGE.HICCODE = ED_MAILBOX.HICCODE" +
									") = 0" +
								")";
							}
							num++;
							// Brackets each group and joins it to the previous ones with " or ",
							// so a row passes when any mailbox filter matches.
							mailboxCondition += (mailboxCondition == string.Empty ? "" : " or ") + string.Format("({0})", whereStr);
						}
						CommonStaticMethods.AddParametrToSqlCmd(ref whereString);
						whereString = string.Format("{0} ({1})", whereString, mailboxCondition);
					}

					sqlString += (whereString == string.Empty ? "" : " where ") + whereString;

					FbDataAdapter da = new FbDataAdapter(new FbCommand(sqlString, Connector.Connection, Connector.Transaction));

					if (filter.Attachments != AttachmentFilteringEnum.None)
					{
						da.SelectCommand.Parameters.Add("@HASATTACHMENTS", filter.Attachments == AttachmentFilteringEnum.Present ? 1 : 0);
					}

					if (!filter.IncludeDeleted)
					{
						da.SelectCommand.Parameters.Add("@ISDELETED", filter.IncludeDeleted == true ? 1 : 0);
					}

					if (!String.IsNullOrEmpty(filter.MessageID))
					{
						da.SelectCommand.Parameters.Add("@MessageID", filter.MessageID);
					}

					if (filter.New != NewFilteringEnum.None)
					{
						da.SelectCommand.Parameters.Add("@ISNEW", filter.New == NewFilteringEnum.Present ? 1 : 0);
					}

					if (filter.Read != ReadFilteringEnum.None)
					{
						da.SelectCommand.Parameters.Add("@ISREAD", filter.Read == ReadFilteringEnum.Present ? 1 : 0);
					}

					if (!String.IsNullOrEmpty(filter.SubmissionID))
					{
						da.SelectCommand.Parameters.Add("@SubmissionID", filter.SubmissionID);
					}

					if (!String.IsNullOrEmpty(filter.UniqueID))
					{
						da.SelectCommand.Parameters.Add("@UniqueID", filter.UniqueID);
					}

					if (!string.IsNullOrEmpty(filter.Year))
					{
						da.SelectCommand.Parameters.Add("@Year", filter.Year);
					}

					if (filter.MailboxFilters != null && filter.MailboxFilters.Length > 0)
					{
						// Numbers the parameters in the same order as the text-building loop
						// above, so each @..._n name matches the condition written for that
						// filter.
						int num = 1;
						foreach (IMailboxFilter mailboxFilter in filter.MailboxFilters)
						{
							if (!String.IsNullOrEmpty(mailboxFilter.HICCode))
							{
								da.SelectCommand.Parameters.Add(string.Format("@HICCode_{0}", num), mailboxFilter.HICCode);
							}

							if (!String.IsNullOrEmpty(mailboxFilter.MailboxID))
							{
								da.SelectCommand.Parameters.Add(string.Format("@MailboxID_{0}", num), mailboxFilter.MailboxID);
							}
							num++;
						}
					}
					da.Fill(dataTable);

					records = new EMailboxMessageRecord[dataTable.Rows.Count];

					if (dataTable.Rows.Count > 0)
					{
                        int i = 0;
                        foreach (DataRow row in dataTable.Rows)
						{
							records[i] = new EMailboxMessageRecord();
							records[i].Created = row.Field<DateTime>("Created");
							records[i].Creator = row.Field<string>("Creator");
							records[i].Delivered = row.Field<DateTime>("Delivered");
							records[i].HasAttachments = row.Field<int>("HasAttachments") == 1;
							records[i].HICCode = row.Field<string>("HICCode");
							records[i].IsDeleted = row.Field<int>("IsDeleted") == 1;
							records[i].IsNew = row.Field<int>("IsNew") == 1;
							records[i].IsRead = row.Field<int>("IsRead") == 1;
							records[i].MailboxID = row.Field<string>("MailboxID");
							records[i].MailboxName = row.Field<string>("Name");
							records[i].MessageID = row.Field<string>("MessageID");
							records[i].Notice = row.Field<string>("Notice");
							// The as-cast turns a NULL column into null instead of throwing, so a
							// message without raw content loads with RawBytes null.
							records[i].RawBytes = row["RawBytes"] as byte[];
							records[i].SubmissionID = row.Field<string>("SubmissionID");
							records[i].Text = row.Field<string>("Text");
							records[i].UniqueID = row.Field<string>("UniqueID");
							i++;
						}
					}
				}
				finally
				{
					Connector.Disconnect();
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				throw;
			}

            return records ?? new EMailboxMessageRecord[0];
		}

		/// <summary>
		/// Загружает все имеющиеся года
		/// </summary>
		/// <returns>Года, для которых имеются записи почтовых сообщений, пустой массив - в случае неудачи</returns>
		public string[] LoadYears()
		{
			// Takes no transaction context. The expression casts the year part of DELIVERED to
			// varchar(4), the text form that the loaders compare against through filter.Year.
			return CommonStaticMethods.CommonMethodForLoadSimpleList("cast(extract(year from DELIVERED) as varchar(4))", "ED_MAILBOXMESSAGE");
		}

		/// <summary>
		/// Сохраняет время загрузки сообщений
		/// </summary>
		/// <param name="lastMessagesDownloadTime">Время загрузки сообщений</param>
		/// <param name="dbTransactionContext">Контекст транзакции</param>
		public void SaveLastMessagesDownloadTime(DateTime lastMessagesDownloadTime, object dbTransactionContext)
		{
			Connector.Instance(dbTransactionContext as FbTransaction);

			try
			{
				if (!Connector.Connected())
				{
					Connector.Connect();
				}
				dbTransactionContext = Connector.Transaction;

				try
				{
				FbDataAdapter da = new FbDataAdapter();

				// The select only checks whether the key row exists. The adapter never runs an
				// update itself; the chosen command is executed directly below.
				da.SelectCommand = new FbCommand(
					"select first 1 * from ED_STORAGE where NAME = 'LastMessagesDownloadTime'",
					Connector.Connection, Connector.Transaction);
				da.UpdateCommand = new FbCommand(
					"update ED_STORAGE set VALUEB = @VALUEB where NAME = 'LastMessagesDownloadTime'",
					Connector.Connection, Connector.Transaction);
				da.InsertCommand = new FbCommand(
					"insert into ED_STORAGE (NAME, VALUEB)" +
					" values ('LastMessagesDownloadTime', @VALUEB)",
					Connector.Connection, Connector.Transaction);

				DataTable dataTable = new DataTable();
				da.Fill(dataTable);

				// Upserts on the fixed key: if no row exists it inserts, otherwise it updates, so
				// each call writes one row.
				FbCommand cmd = dataTable.Rows.Count == 0 ? da.InsertCommand : da.UpdateCommand;

				// The "s" format drops fractions of a second and the DateTime kind.
				// LoadLastMessageDownloadTime parses this text back.
				cmd.Parameters.Add("@VALUEB", lastMessagesDownloadTime.ToString("s"));

				cmd.ExecuteNonQuery();
				}
				finally
				{
					Connector.Disconnect();
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Сохраняет сведения о почтовых ящиках
		/// </summary>
		/// <param name="records">Записи почтовых ящиков</param>
		/// <param name="dbTransactionContext">Контекст транзакции</param>
		public void SaveMailboxes(IMailboxRecord[] records, object dbTransactionContext)
		{
			Connector.Instance(dbTransactionContext as FbTransaction);

			try
			{
				if (!Connector.Connected())
				{
					Connector.Connect();
				}
				dbTransactionContext = Connector.Transaction;

				try
				{
					FbDataAdapter da = new FbDataAdapter();

					// The three commands are built once and reused for every record, which is why
					// their parameters are cleared on each pass of the loop.
					da.SelectCommand = new FbCommand(
						"select first 1 * from ED_MAILBOX where UniqueID = @UniqueID",
						Connector.Connection, Connector.Transaction);
					da.UpdateCommand = new FbCommand(
						"update ED_MAILBOX" +
						" set Description = @Description, HICCode = @HICCode, MailboxID = @MailboxID, Name = @Name" +
						" where UniqueID = @UniqueID",
						Connector.Connection, Connector.Transaction);
					da.InsertCommand = new FbCommand(
						"insert into ED_MAILBOX (Description, HICCode, MailboxID, Name, UniqueID)" +
						" values (@Description, @HICCode, @MailboxID, @Name, @UniqueID)",
						Connector.Connection, Connector.Transaction);

					DataTable dataTable = new DataTable();

					// Each element is cast to EMailboxRecord, so an element of another
					// IMailboxRecord type throws InvalidCastException. A null array throws before
					// anything is written.
					foreach (EMailboxRecord record in records)
					{
						da.SelectCommand.Parameters.Clear();
						da.SelectCommand.Parameters.Add("@UniqueID", record.UniqueID);
						// Clears the previous record's row so that Rows.Count reflects only this
						// record's lookup.
						dataTable.Clear();
						da.Fill(dataTable);

						// Whether the UniqueID is found decides insert or update. A record whose
						// UniqueID matches no row is inserted.
						FbCommand cmd = dataTable.Rows.Count == 0 ? da.InsertCommand : da.UpdateCommand;
						cmd.Parameters.Clear();
						cmd.Parameters.Add("@Description", record.Description);
						cmd.Parameters.Add("@HICCode", record.HICCode);
						cmd.Parameters.Add("@MailboxID", record.MailboxID);
						cmd.Parameters.Add("@Name", record.Name);

						if (dataTable.Rows.Count == 0)
						{
							// A new row gets a fresh GUID string, assigned through uniqueID and
							// then bound from UniqueID. Any UniqueID the record held before is
							// replaced.
							record.uniqueID = Guid.NewGuid().ToString();
							cmd.Parameters.Add("@UniqueID", record.UniqueID);
						}
						else
						{
							cmd.Parameters.Add("@UniqueID", record.UniqueID);
						}

						// Runs one record at a time. An exception stops the remaining records,
						// while the earlier ones have already been executed in the transaction.
						cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					Connector.Disconnect();
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Сохраняет сведения о почтовых сообщениях
		/// </summary>
		/// <param name="records">Записи почтовых сообщений</param>
		/// <param name="dbTransactionContext">Контекст транзакции</param>
		public void SaveMessageInfos(IMailboxMessageInfoRecord[] records, object dbTransactionContext)
		{
			Connector.Instance(dbTransactionContext as FbTransaction);

			try
			{
				if (!Connector.Connected())
				{
					Connector.Connect();
				}
				dbTransactionContext = Connector.Transaction;

				try
				{
					FbDataAdapter da = new FbDataAdapter();

					da.SelectCommand = new FbCommand(
						"select first 1 * from ED_MAILBOXMESSAGE where UniqueID = @UniqueID",
						Connector.Connection, Connector.Transaction);
					// Neither the update nor the insert touches RawBytes, so saving infos never
					// writes raw message content. SaveMessages is the method that stores RawBytes.
					da.UpdateCommand = new FbCommand(
						"update ED_MAILBOXMESSAGE" +
						" set Created = @Created, Creator = @Creator, Delivered = @Delivered, HasAttachments = @HasAttachments, HICCode = @HICCode, " +
						"IsDeleted = @IsDeleted, IsNew = @IsNew, IsRead = @IsRead, MailboxID = @MailboxID, MessageID = @MessageID, Notice = @Notice, " +
						"SubmissionID = @SubmissionID, Text = @Text" +
						" where UniqueID = @UniqueID",
						Connector.Connection, Connector.Transaction);
					da.InsertCommand = new FbCommand(
						"insert into ED_MAILBOXMESSAGE (Created, Creator, Delivered, HasAttachments, HICCode, IsDeleted, IsNew, IsRead, MailboxID, MessageID, Notice, " +
						"SubmissionID, Text, UniqueID)" +
						" values (@Created, @Creator, @Delivered, @HasAttachments, @HICCode, @IsDeleted, @IsNew, @IsRead, @MailboxID, @MessageID, @Notice, " +
						"@SubmissionID, @Text, @UniqueID)",
						Connector.Connection, Connector.Transaction);

					DataTable dataTable = new DataTable();

					foreach (IMailboxMessageInfoRecord record in records)
					{
						// The select parameter is added for the first record, and after that only
						// its value is replaced.
						if (da.SelectCommand.Parameters.Contains("@UniqueID"))
						{
							da.SelectCommand.Parameters["@UniqueID"].Value = record.UniqueID;
						}
						else
						{
							da.SelectCommand.Parameters.Add("@UniqueID", record.UniqueID);
						}

						dataTable.Clear();
						da.Fill(dataTable);

						FbCommand cmd = dataTable.Rows.Count == 0 ? da.InsertCommand : da.UpdateCommand;
						cmd.Parameters.Clear();

						// A new row gets the current local time. An existing row keeps the Created
						// value already stored, so a record's own Created value is never written.
						cmd.Parameters.Add("@Created", dataTable.Rows.Count == 0 ? DateTime.Now : dataTable.Rows[0]["Created"]);
						cmd.Parameters.Add("@Creator", record.Creator);
						cmd.Parameters.Add("@Delivered", record.Delivered);
						// The flags are bound from the record's booleans. The loaders read these
						// columns back as integers, where 1 means true.
						cmd.Parameters.Add("@HasAttachments", record.HasAttachments);
						cmd.Parameters.Add("@HICCode", record.HICCode);
						cmd.Parameters.Add("@IsDeleted", record.IsDeleted);
						cmd.Parameters.Add("@IsNew", record.IsNew);
						cmd.Parameters.Add("@IsRead", record.IsRead);
						cmd.Parameters.Add("@MailboxID", record.MailboxID);
						cmd.Parameters.Add("@MessageID", record.MessageID);
						cmd.Parameters.Add("@Notice", record.Notice);
						cmd.Parameters.Add("@SubmissionID", record.SubmissionID);
						cmd.Parameters.Add("@Text", record.Text);

						// Casts to the concrete type to set UniqueID on a new message. An info
						// record of another type throws InvalidCastException here, but only on the
						// insert path.
						if (dataTable.Rows.Count == 0)
						{
							((EMailboxMessageInfoRecord)record).UniqueID = Guid.NewGuid().ToString();
						}

						if (cmd.Parameters.Contains("@UniqueID"))
						{
							da.SelectCommand.Parameters["@UniqueID"].Value = record.UniqueID;
						}
						else
						{
							cmd.Parameters.Add("@UniqueID", record.UniqueID);
						}

						cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					Connector.Disconnect();
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Сохраняет сведения о почтовых сообщениях
		/// </summary>
		/// <param name="records">Записи почтовых сообщений</param>
		/// <param name="dbTransactionContext">Контекст транзакции</param>
		public void SaveMessages(IMailboxMessageRecord[] records, object dbTransactionContext)
		{
			Connector.Instance(dbTransactionContext as FbTransaction);

			try
			{
				if (!Connector.Connected())
				{
					Connector.Connect();
				}
				dbTransactionContext = Connector.Transaction;

				try
				{
					FbDataAdapter da = new FbDataAdapter();

					da.SelectCommand = new FbCommand(
						"select first 1 * from ED_MAILBOXMESSAGE where UniqueID = @UniqueID",
						Connector.Connection, Connector.Transaction);
					da.UpdateCommand = new FbCommand(
						"update ED_MAILBOXMESSAGE" +
						" set Created = @Created, Creator = @Creator, Delivered = @Delivered, HasAttachments = @HasAttachments, HICCode = @HICCode, " +
						"IsDeleted = @IsDeleted, IsNew = @IsNew, IsRead = @IsRead, MailboxID = @MailboxID, MessageID = @MessageID, Notice = @Notice, " +
						"RawBytes = @RawBytes, SubmissionID = @SubmissionID, Text = @Text" +
						" where UniqueID = @UniqueID",
						Connector.Connection, Connector.Transaction);
					da.InsertCommand = new FbCommand(
						"insert into ED_MAILBOXMESSAGE (Created, Creator, Delivered, HasAttachments, HICCode, IsDeleted, IsNew, IsRead, MailboxID, MessageID, Notice, " +
						"RawBytes, SubmissionID, Text, UniqueID)" +
						" values (@Created, @Creator, @Delivered, @HasAttachments, @HICCode, @IsDeleted, @IsNew, @IsRead, @MailboxID, @MessageID, @Notice, " +
						"@RawBytes, @SubmissionID, @Text, @UniqueID)",
						Connector.Connection, Connector.Transaction);

					DataTable dataTable = new DataTable();

					// Looks up each record by its UniqueID to choose between insert and update,
					// following the same steps as SaveMailboxes.
					foreach (IMailboxMessageRecord record in records)
					{
						da.SelectCommand.Parameters.Clear();
						da.SelectCommand.Parameters.Add("@UniqueID", record.UniqueID);
						dataTable.Clear();
						da.Fill(dataTable);

						FbCommand cmd = dataTable.Rows.Count == 0 ? da.InsertCommand : da.UpdateCommand;
						cmd.Parameters.Clear();

						// Applies the same Created rule as SaveMessageInfos: the current local
						// time for new rows, the stored value for existing ones.
						cmd.Parameters.Add("@Created", dataTable.Rows.Count == 0 ? DateTime.Now : dataTable.Rows[0]["Created"]);
						cmd.Parameters.Add("@Creator", record.Creator);
						cmd.Parameters.Add("@Delivered", record.Delivered);
						cmd.Parameters.Add("@HasAttachments", record.HasAttachments);
						cmd.Parameters.Add("@HICCode", record.HICCode);
						cmd.Parameters.Add("@IsDeleted", record.IsDeleted);
						cmd.Parameters.Add("@IsNew", record.IsNew);
						cmd.Parameters.Add("@IsRead", record.IsRead);
						cmd.Parameters.Add("@MailboxID", record.MailboxID);
						cmd.Parameters.Add("@MessageID", record.MessageID);
						cmd.Parameters.Add("@Notice", record.Notice);
						// RawBytes is written on both insert and update, so the stored content is
						// replaced by whatever the record holds.
						cmd.Parameters.Add("@RawBytes", record.RawBytes);
						cmd.Parameters.Add("@SubmissionID", record.SubmissionID);
						cmd.Parameters.Add("@Text", record.Text);

						// A new message gets a fresh GUID. The cast to EMailboxMessageRecord
						// happens only on this insert path, so records from
						// CreateMailboxMessageRecord work for both paths.
						if (dataTable.Rows.Count == 0)
						{
							((EMailboxMessageRecord)record).UniqueID = Guid.NewGuid().ToString();
							cmd.Parameters.Add("@UniqueID", record.UniqueID);
						}
						else
						{
							cmd.Parameters.Add("@UniqueID", record.UniqueID);
						}

						cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					Connector.Disconnect();
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				throw;
			}
		}

		#endregion
	}
}
