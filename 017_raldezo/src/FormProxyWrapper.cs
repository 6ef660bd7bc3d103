/*
 * Lets callers on any thread run the inner proxy's SOAP call on the thread that created this form.
 * The handle is made in the constructor, and WebInvokeSoap goes through Invoke when called from
 * another thread. Proxy must be set before the first call.
 */
using System;
using System.Windows.Forms;

namespace raldezo
{
    class FormProxyWrapper : Form, IHttpProxy
    {
        private IHttpProxy innerProxy;

        public IHttpProxy Proxy
        {
            get { return this.innerProxy; }
            set { this.innerProxy = value; }
        }

        public FormProxyWrapper()
        {
            if (!this.IsHandleCreated)
            {
                // Invoke and InvokeRequired need a handle, and creating it here binds the form to
                // the constructing thread.
                this.CreateHandle();
            }
        }

        #region IHttpProxy Members

        public void WebInvokeSoap(String dir, Int32 timeout, out String outStream, String inStream, String soapAction, String username, String password)
        {
            if (this.InvokeRequired)
            {
                outStream = (String)this.Invoke(new webInvokeSoapInvokeCallback(this.webInvokeSoapInvoke), dir, timeout, inStream, soapAction, username, password);
            }
            else
            {
                this.Proxy.WebInvokeSoap(dir, timeout, out outStream, inStream, soapAction, username, password);
            }
        }

        /// <summary>
        /// Returns the reply instead of using an out parameter, so Invoke's return value carries it
        /// back to the caller.
        /// </summary>
        private delegate String webInvokeSoapInvokeCallback(String dir, Int32 timeout, String inStream, String soapAction, String username, String password);

        private String webInvokeSoapInvoke(String dir, Int32 timeout, String inStream, String soapAction, String username, String password)
        {
            String outStream;
            this.Proxy.WebInvokeSoap(dir, timeout, out outStream, inStream, soapAction, username, password);
            return outStream;
        }

        #endregion
    }
}
