/*
 * Implements the SQL server interfaces by turning each method into one NetDo call on a remoting
 * contract, so the same code runs over any IRemotingContract implementation. Every call passes the
 * routine INVOKE#DORRILIN and fills the sixteen ref slots by position. Slot 1 is the function name
 * ISqlServer.<Method>, slot 2 the moniker, slot 3 a table name or other string, and later slots
 * hold the method's arguments. The invokeMoniker and invokeMonikerTable overloads differ only in
 * how many slots they fill. Results come back as boxed objects and are cast to the interface's
 * return types.
 */
using System;

namespace DORRILIN
{
	/// <summary>
	/// Proxy pro ISqlServer
	/// </summary>
    public class Proxy : ISqlServer, ISqlContract
    {
		/// <summary>
		/// Set only by the constructor and not checked for null; every member forwards through it.
		/// </summary>
		DORRILIN.Interface.IRemotingContract srv;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="srv">Kontrakt vzdáleného serveru</param>
		public Proxy(DORRILIN.Interface.IRemotingContract srv)
		{
			this.srv = srv;
		}

		private object invokeMoniker(string function, string moniker) 
        {
            // One null local is passed by reference to every unused slot. Anything the server
            // writes back to those slots lands in it and is discarded.
            object v1 = null;

            object v_function = function;
            object v_moniker = moniker;

			object result = srv.NetDo("INVOKE#DORRILIN", 
				ref v_function, ref v_moniker,
				ref v1, ref v1, ref v1, 
				ref v1, ref v1, ref v1, 
				ref v1, ref v1, 
				ref v1, ref v1, ref v1, 
				ref v1, ref v1, ref v1);

            return result;
        }

        /// <summary>
        /// Same as the two-argument form, but slot 3 carries the caller's value, and whatever the
        /// server writes there reaches the caller through the ref.
        /// </summary>
        private object invokeMoniker(string function, string moniker,
			ref object v3)
        {
            object v1 = null;

            object v_function = function;
            object v_moniker = moniker;

			object result = srv.NetDo("INVOKE#DORRILIN", 
				ref v_function, ref v_moniker,
				ref v3, ref v1, ref v1,
				ref v1, ref v1, ref v1,
				ref v1, ref v1,
				ref v1, ref v1, ref v1,
				ref v1, ref v1, ref v1);

            return result;
        }

        private object invokeMonikerTable(string function, string moniker, string table,
			ref object v4, ref object v5)
        {
            object v1 = null;

            // Delegates to the six-slot overload with slot 6 left null.
            return invokeMonikerTable(function, moniker, table,
				ref v4, ref v5,
				ref v1);
        }

        private object invokeMonikerTable(string function, string moniker, string table,
			ref object v4, ref object v5,
			ref object v6)
        {
            object v1 = null;

            object v_function = function;
            object v_moniker = moniker;
            object v_table = table;

			// Slot 3 carries the table name. Slots 4 and 5 carry the method's main arguments, such
			// as column names and values, and slot 6 an optional extra such as a count.
			object result = srv.NetDo("INVOKE#DORRILIN", 
				ref v_function, ref v_moniker, ref v_table, 
				ref v4, ref v5,
				ref v6, ref v1, ref v1,
				ref v1, ref v1,
				ref v1, ref v1, ref v1,
				ref v1, ref v1, ref v1);

			return result;
        }
        private object invokeMonikerTable(string function, string moniker, string table,
			ref object v4, ref object v5,
			ref object v6, ref object v7)
        {
            object v1 = null;

            object v_function = function;
            object v_moniker = moniker;
            object v_table = table;

			// Adds slot 7, used by the NextV and PrevV overloads that take an index array.
			object result = srv.NetDo("INVOKE#DORRILIN", 
				ref v_function, ref v_moniker, ref v_table, 
				ref v4, ref v5,
				ref v6, ref v7, ref v1,
				ref v1, ref v1,
				ref v1, ref v1, ref v1,
				ref v1, ref v1, ref v1);

			return result;
        }

        #region ISqlServer Members

        public void Mount(string moniker)
        {
            // If Mount fails with an ArgumentException whose message begins "Neznámá funkce", the
            // same moniker is sent to ISqlServer.Touch instead. Any other failure is rethrown by
            // the bare throw with its original stack.
            try
            {
                invokeMoniker("ISqlServer.Mount", moniker);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                if (ex.InnerException is ArgumentException &&
                    ex.InnerException.Message.StartsWith("Neznámá funkce"))
                    invokeMoniker("ISqlServer.Touch", moniker);
                else
                    throw;
            }
        }

        public void Unmount(string moniker)
        {
            try
            {
                invokeMoniker("ISqlServer.Unmount", moniker);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Same check as in Mount, but a matching error is swallowed, so Unmount returns
                // normally in that case.
                if (!(ex.InnerException is ArgumentException &&
                    ex.InnerException.Message.StartsWith("Neznámá funkce")))
                    throw;
            }
        }

        public bool PrevFirst(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            // Column names travel in slot 4 and values in slot 5. Afterwards the slot 5 value is
            // cast to object[] and becomes the caller's array: a null stays null, and a non-array
            // throws. The (bool) unbox throws if the result is null or not a bool.
            object v_colNames = colNames, v_values = values;
            bool rval1 = (bool)invokeMonikerTable("ISqlServer.PrevFirst", moniker, tableName,
                ref v_colNames, ref v_values);

            values = (object[])v_values;

            return rval1;
        }

        public bool Exist(string moniker, string tableName, string[] colNames, object[] values)
        {
            object v_colNames = colNames, v_values = values;
            bool rval1 = (bool)invokeMonikerTable("ISqlServer.Exist", moniker, tableName,
                ref v_colNames, ref v_values);

            // values is not a ref parameter here, so this reassignment changes only the local copy
            // and the caller's reference stays as it was.
            values = (object[])v_values;

            return rval1;
        }

        public bool Prev(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            object v_colNames = colNames, v_values = values;
            bool rval1 = (bool)invokeMonikerTable("ISqlServer.Prev", moniker, tableName,
                ref v_colNames, ref v_values);

            values = (object[])v_values;

            return rval1;
        }

        public bool Get(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            object v_colNames = colNames, v_values = values;
            bool rval1 = (bool)invokeMonikerTable("ISqlServer.Get", moniker, tableName,
                ref v_colNames, ref v_values);

            values = (object[])v_values;

            return rval1;
        }

        public bool NextFirst(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            object v_colNames = colNames, v_values = values;
            bool rval1 = (bool)invokeMonikerTable("ISqlServer.NextFirst", moniker, tableName,
                ref v_colNames, ref v_values);

            values = (object[])v_values;

            return rval1;
        }

        public void Delete(string moniker, string tableName, string[] colNames, object[] values)
        {
            object v_colNames = colNames, v_values = values;
            // The call's result is discarded; failures are reported only by exceptions from NetDo.
            invokeMonikerTable("ISqlServer.Delete", moniker, tableName, ref v_colNames, ref v_values);
        }

        public void Set(string moniker, string tableName, string[] colNames, object[] values)
        {
            object v_colNames = colNames, v_values = values;
            invokeMonikerTable("ISqlServer.Set", moniker, tableName, ref v_colNames, ref v_values);
        }

        public void Update(string moniker, string tableName, string[] colNames, object[] values)
        {
            object v_colNames = colNames, v_values = values;
            invokeMonikerTable("ISqlServer.Update", moniker, tableName, ref v_colNames, ref v_values);
        }

        public void Insert(string moniker, string tableName, string[] colNames, object[] values)
        {
            object v_colNames = colNames, v_values = values;
            invokeMonikerTable("ISqlServer.Insert", moniker, tableName, ref v_colNames, ref v_values);
        }

        public bool Next(string moniker, string tableName, string[] colNames, ref object[] values)
        {
            object v_colNames = colNames, v_values = values;
            // Like PrevFirst, the values slot read back after the call replaces the caller's array
            // through the ref parameter.
            bool rval1 = (bool)invokeMonikerTable("ISqlServer.Next", moniker, tableName,
                ref v_colNames, ref v_values);
            values = (object[])v_values;

            return rval1;
        }

        public void DeleteAll(string moniker, string tableName, string[] colNames, object[] values)
        {
            object v_colNames = colNames, v_values = values;
            invokeMonikerTable("ISqlServer.DeleteAll", moniker, tableName, ref v_colNames, ref v_values);
        }

        public bool ExistAny(string moniker, string tableName, string[] colNames, object[] values)
        {
            object v_colNames = colNames, v_values = values;
            // Unlike Exist, the values slot is not read back; only the boolean result is used.
            return (bool)invokeMonikerTable("ISqlServer.ExistAny", moniker, tableName, 
				ref v_colNames, ref v_values);
        }

        public long GetUserVersion(string moniker)
        {
            // Unboxes as long, so the server must return a boxed Int64; a boxed Int32 throws
            // InvalidCastException.
            return (long)invokeMoniker("ISqlServer.GetUserVersion", moniker);
        }

        #endregion

        #region ISqlContract Members

        public void AlterTable(string moniker, string tableName, string description)
        {
			// The description goes in slot 4, and slot 5 is sent null, which DcomProxy turns into
			// an omitted argument.
			object v_description = description;
			object v1 = null;
			invokeMonikerTable("ISqlServer.AlterTable", moniker, tableName, ref v_description, ref v1);
        }

        public void CreateDatabase(string moniker, string parameters)
        {
			object v_parameters = parameters;
            // The parameters string takes slot 3, the position a table name uses in the
            // table-based calls.
            invokeMoniker("ISqlServer.CreateDatabase", moniker, ref v_parameters);
        }

        public void CreateTable(string moniker, string tableName, string description)
        {
			object v_description = description;
			object v1 = null;
			invokeMonikerTable("ISqlServer.CreateTable", moniker, tableName, ref v_description, ref v1);
        }

        public void DropDatabase(string moniker)
        {
            invokeMoniker("ISqlServer.DropDatabase", moniker);
        }

        public void DropTable(string moniker, string tableName)
        {
            object v_tableName = tableName;
			// The table name reaches slot 3 through the moniker overload, the same slot
			// invokeMonikerTable would use.
			invokeMoniker("ISqlServer.DropTable", moniker, ref v_tableName);
        }

        public void InsertRaw(string moniker, string tableName, string[] colNames, object[] values)
        {
            object v_colNames = colNames, v_values = values;
            invokeMonikerTable("ISqlServer.InsertRaw", moniker, tableName, ref v_colNames, ref v_values);
        }

        public void EnforceConstraints(string moniker, string tableName)
        {
            object v1 = null;
            // The same null local fills both slot 4 and slot 5, so only the table name carries
            // data.
            invokeMonikerTable("ISqlServer.EnforceConstraints", moniker, tableName, ref v1, ref v1);
        }

        public object[,] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count)
        {
            // count is boxed as long into slot 6. The result is cast to a two-dimensional array:
            // null passes through as null, and any other type throws InvalidCastException.
            object v_colNames = colNames, v_values = values, v_count = count;
            return (object[,])invokeMonikerTable("ISqlServer.NextVFirst", moniker, tableName,
                ref v_colNames, ref v_values, ref v_count);
        }

        public object[,] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            // The index array goes into slot 7 via the seven-slot overload; otherwise the call
            // matches the form without an index.
            object v_colNames = colNames, v_values = values, v_count = count, v_index = index;
            return (object[,])invokeMonikerTable("ISqlServer.NextVFirst", moniker, tableName,
                ref v_colNames, ref v_values, ref v_count, ref v_index);
        }

        public object[,] NextV(string moniker, string tableName, string[] colNames, object[] values, long count)
        {
            object v_colNames = colNames, v_values = values, v_count = count;
            return (object[,])invokeMonikerTable("ISqlServer.NextV", moniker, tableName,
                ref v_colNames, ref v_values, ref v_count);
        }

        public object[,] NextV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            object v_colNames = colNames, v_values = values, v_count = count, v_index = index;
            return (object[,])invokeMonikerTable("ISqlServer.NextV", moniker, tableName,
                ref v_colNames, ref v_values, ref v_count, ref v_index);
        }

        public object[,] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count)
        {
            object v_colNames = colNames, v_values = values, v_count = count;
            return (object[,])invokeMonikerTable("ISqlServer.PrevVFirst", moniker, tableName,
                ref v_colNames, ref v_values, ref v_count);
        }

        public object[,] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            object v_colNames = colNames, v_values = values, v_count = count, v_index = index;
            return (object[,])invokeMonikerTable("ISqlServer.PrevVFirst", moniker, tableName,
                ref v_colNames, ref v_values, ref v_count, ref v_index);
        }

        public object[,] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count)
        {
            object v_colNames = colNames, v_values = values, v_count = count;
            return (object[,])invokeMonikerTable("ISqlServer.PrevV", moniker, tableName,
                ref v_colNames, ref v_values, ref v_count);
        }

        public object[,] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            object v_colNames = colNames, v_values = values, v_count = count, v_index = index;
            return (object[,])invokeMonikerTable("ISqlServer.PrevV", moniker, tableName,
                ref v_colNames, ref v_values, ref v_count, ref v_index);
        }

        public object[,] Query(string moniker, string sql, string[] sqlParams, object[] paramValues)
        {
            object v_sqlParams = sqlParams, v_paramValues = paramValues;
            // The SQL text travels in the table slot, slot 3, with parameter names in slot 4 and
            // their values in slot 5.
            return (object[,])invokeMonikerTable("ISqlServer.Query", moniker, sql,
                ref v_sqlParams, ref v_paramValues);
        }
		#endregion
	}
}
