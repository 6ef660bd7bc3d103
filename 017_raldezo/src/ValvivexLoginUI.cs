/*
 * Shows two modal dialogs tied to an owner window given as a numeric handle. LdapList lets the
 * user pick an authentication entry from a list. LdapLogin fetches the server's certificate and
 * port, then prompts for a password, checking each attempt against the server.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace raldezo
{
    class ValvivexLoginUI
    {        
        public IAuthInfo LdapList(int hwnd, ILoginClient loginClient, out IListResponse listResponse)
        {
            IAuthInfo retval = null;
           
            using (ListForm lf = new ListForm(loginClient))
            {
            DialogResult drs;
            // A handle of 0 shows the list without an owner window.
            if(hwnd != 0 ){
                // NativeWindow.FromHandle returns null when no NativeWindow is attached to the
                // handle; the raw handle is then wrapped instead.
                IWin32Window nw = (IWin32Window)NativeWindow.FromHandle(new IntPtr(hwnd)) ?? new AuthTest.WindowWrapper(new IntPtr(hwnd));
                drs = lf.ShowDialog(nw);
            }
            else {
                drs = lf.ShowDialog();
            }
            if (DialogResult.OK == drs)
            {
                retval = lf.Model.GetSelectedAuthId();
            }
            // Set whether or not the user confirmed, so the caller gets the list response even
            // after a cancel.
            listResponse = lf.Model.ListResponse;
            }
            return retval;
        }


        public ILoginResponse LdapLogin(
                    int hwnd,
                    ILoginClient loginClient,
                    ILoginConfig config)
        {            
            ILoginResponse loginResponse = null;
            string serverName = config.ServerName;
            Products Product = config.Product;
            string productName = config.ProductName;
                       
            IGetCertResponse getcert = loginClient.GetServerInfo();
            string cert;
            // Short-circuit evaluation means cert is assigned only when the response is not a
            // failure, and a missing or empty certificate throws ApplicationException.
            if (getcert.IsFailure || string.IsNullOrEmpty(cert = getcert.Certificate)) {
                throw new ApplicationException("Server nenabídl šifrovací certifikát, není možné zabezpečené spojení.");
            }
                      
            string serverAddress = string.Format("https://{0}:{1}/Login/",
                                serverName == null ? "localhost" : serverName.ToLowerInvariant(),
                                getcert.ServerPort);

            string caption = string.Format("{0} : {1}", productName, serverName);
            string description = "Zadejte Vaše uživatelské informace";
            // Needs an embedded resource named "raldezo.BANNER." followed by the Product value and
            // ".png".
            using (System.IO.Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("raldezo.BANNER."+ Product.ToString()+".png"))
            using (Bitmap banner = new Bitmap(imageStream) )
            {
                // Each attempt stores its response in loginResponse, and the prompt learns success
                // from IsValid.
                AuthTest.AuthPrompt auth = new AuthTest.AuthPrompt(serverAddress, (user, password) =>
                                                       ((loginResponse = loginClient.Autenticate(user, password, cert)).IsValid),
                                                       banner, caption, description);
                // A cancelled prompt clears loginResponse, so an invalid response from an earlier
                // attempt is not returned.
                if (!auth.PromptForPassword(new IntPtr(hwnd)))
                {
                    loginResponse = null;                    
                }

            }
            return loginResponse;
        }

    }
}
