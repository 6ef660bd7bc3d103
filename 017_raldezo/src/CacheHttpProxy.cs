/*
 * Implements IHttpProxy by passing a SOAP request to the routine "SoapPx^SrvCache" through
 * ICacheConnector.Do, which takes every argument by ref as an object. The response text comes back
 * in the op slot. The routine's return value is treated as a status string whose first token must
 * be "1".
 */
using System;
using Dialog;

namespace raldezo
{
    public class CacheHttpProxy : IHttpProxy
    {
        private static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(CacheHttpProxy).Name.ToLowerInvariant() 
                                                                        , "Protokoluje rozhranni " + typeof(CacheHttpProxy).ToString(), "1");

        /// <summary>
        /// Connector that every WebInvokeSoap call goes through.
        /// </summary>
        private ICacheConnector con;

        public CacheHttpProxy(ICacheConnector con){
            this.con = con;            
        }

        public void WebInvokeSoap(string dir, int timeout, out string outStream,
            string inStream, string soapAction, string username, string password)
        {

            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|+{1}.{2}|{3}|{4}|{5}|{6}|{7}|{8}",
                                        ssIntf.DisplayName,
                                        "CacheHttpProxy", "WebInvokeSoap", System.DateTime.Now.ToString("s"),dir,timeout,inStream,soapAction,username));

            // Arguments are boxed into object locals because Do takes each one by ref as object
            // and may overwrite any of them.
            object srvName = dir;
            object timeOut = timeout;
            // Starts empty and carries the response text out of the call.
            object op = "";
            object inStrm = inStream;
            object SOAPAction = soapAction;
            object usr = username;
            object pass = password;

            // These null slots fill the remaining positions of the call; none of them is read
            // after it.
            object dh1 = null;
            object TLSLevel = null;
            object vppProto = null;
            object vppReq = null;
            object vppRes = null;
            object alg = null;
            object pwd = null;
            object vppHandRes = null;
            object summaryRes = null;
            object expirationRes = null;

            // ICacheConnector.Do carries the routine and 16 arguments: the unread output expirationRes is not passed.
            object result =con.Do("SoapPx^SrvCache", ref srvName, ref timeOut, ref op, ref inStrm, ref SOAPAction, ref usr, ref pass, ref dh1, ref TLSLevel, ref vppProto, ref vppReq, ref vppRes, ref alg, ref pwd, ref vppHandRes, ref summaryRes);

            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|doResult|{1}|{2}",
                                        ssIntf.DisplayName,
                                         System.DateTime.Now.ToString("s"), result));
            // A null op yields an empty response string.
            outStream = op != null ? op.ToString() : "";

            // A null result skips the status check, and the method returns normally with whatever
            // op held.
            if (result != null)
            {
                string resString = result.ToString();
                // The result is split on spaces and tabs. For example, "1 OK" passes, while "0
                // timeout" or an empty string throws InvalidOperationException carrying the whole
                // result text.
                string[] resStringArr = resString.Split(' ', '\t');
                if (resStringArr.Length == 0 || !resStringArr[0].Equals("1"))
                {
                    throw new InvalidOperationException(resString);
                }
            }

            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                        outStream);

            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled,
                        string.Format("[{0}]|-{1}.{2}|{3}",
                                        ssIntf.DisplayName,
                                        "CacheHttpProxy", "WebInvokeSoap", System.DateTime.Now.ToString("s")));
        }
    }
}
