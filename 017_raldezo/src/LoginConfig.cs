/*
 * Connection configuration that forwards every SOAP call to the proxy it was built with. It also
 * reports which product is installed, read from the local machine registry on each access.
 */
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Windows.Forms;
using raldezo.Messages;

namespace raldezo
{
    /// <summary>
    /// вспомогательный класс для подключения к серверу
    /// </summary>
    internal class LoginConfig : IProxyConnection, ILoginConfig, IHttpProxy
    {
        private IHttpProxy proxy;

        private string serverName
        {
            get;
            set;
        }

        public LoginConfig(IHttpProxy proxy)
        {
            this.proxy = proxy;
        }

        public Products Product
        {
            // Defaults to PCDOKTOR. Only an exact ProductVariant of "PC DENT" gives PCDENT, so
            // this getter returns no other value.
            get
            {
                Products result = Products.PCDOKTOR;
                // The key is opened read-only and disposed by using. It is null when absent, which
                // keeps the default.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SOLNENIX LTD.\PC DOKTOR\SetupSettings", false))
                {
                    string productVariant = null;
                    if (key != null)
                    {
                        // A non-string registry value would throw InvalidCastException here.
                        productVariant = (string)key.GetValue("ProductVariant");
                    }
                    if (productVariant == "PC DENT")
                    {
                        result = Products.PCDENT;
                    }
                }
                return result;
            }
        }

        public string ProductName
        {
            get
            {
                string result;
                // Re-reads the registry through Product on each call. Any enum value without a
                // case maps to "VALVIVEX".
                switch (this.Product)
                {
                    case Products.PCDOKTOR:
                        result = "PC DOKTOR";
                        break;
                    case Products.PCDENT:
                        result = "PC DENT";
                        break;
                    case Products.AMICUS:
                        result = "AMICUS";
                        break;
                    case Products.DENTIST:
                        result = "DENTIST+";
                        break;
                    default:
                        result = "VALVIVEX";
                        break;
                }
                return result;
            }
        }

        public string ServerName
        {
            get
            {
                return serverName;
            }
        }

        public void WebInvokeSoap(string dir, int timeout, out string outStream, string inStream, string soapAction, string username, string password)
        {
            // Passes straight through; exceptions from the wrapped proxy propagate unchanged.
            this.proxy.WebInvokeSoap(dir, timeout, out outStream, inStream, soapAction, username, password);
        }
    }
}
