/*
 * Implements IHttpProxy over an existing SqlConnection rather than HTTP. Each WebInvokeSoap call
 * runs a stored-procedure command whose input parameters carry the request fields and whose NText
 * output parameter carries the reply. The connection is only borrowed: this class neither opens
 * nor disposes it, so the caller owns it and must keep it open.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Data.SqlClient;

namespace raldezo
{
    /// <summary>
    /// прокся для работы SQL сервера
    /// Доктора работают через COM
    /// </summary>
    public class MssqlProxy : IHttpProxy
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(MssqlProxy).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(MssqlProxy), "1");
        private SqlConnection con;

        public MssqlProxy(object connectionObject)
        {
            // Anything other than a SqlConnection throws InvalidCastException here.
            this.con = (SqlConnection)connectionObject;
        }

        public Products Product
        {
            get
            {
                return Products.DENTIST;
            }
        }

        public string ProductName
        {
            get
            {
                return "DENIST+";
            }
        }

        public string ServerName
        {
            get
            {
                // Returns the full connection string, not a host name.
                return this.con.ConnectionString;
            }
        }

        public void WebInvokeSoap(string dir, int timeout, out string outStream, string inStream, string soapAction, string username, string password)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+MssqlProxy.WebInvokeSoap|{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("s"), dir, timeout, inStream, soapAction, username));
            outStream = null;
            using (SqlCommand command = this.con.CreateCommand())
            {
                command.Parameters.AddWithValue("dir", dir);
                // The timeout is sent only as a parameter value; the command's own CommandTimeout
                // keeps its default.
                command.Parameters.AddWithValue("timeout", timeout);
                command.Parameters.Add("outStream", SqlDbType.NText).Direction = ParameterDirection.Output;
                command.Parameters.AddWithValue("inStream", inStream);
                command.Parameters.AddWithValue("soapAction", soapAction);
                command.Parameters.AddWithValue("username", username);
                command.Parameters.AddWithValue("password", password);

                command.CommandType = CommandType.StoredProcedure;
                command.ExecuteNonQuery();
                // A database NULL arrives as DBNull, which "as string" turns into null, the case
                // LoginClient reports as a missing reply.
                outStream = command.Parameters["outStream"].Value as string;
            }
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-MssqlProxy.WebInvokeSoap|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }
    }
}
