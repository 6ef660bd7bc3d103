/*
 * Reads connection settings from an input XML document and obtains a server contract for it. The
 * default constructor creates a certificate policy with validation bypass off. The Xml constructor
 * then reads the token and state code, asks InteractionServerManager to allocate a contract from
 * the XML text and copies the contract's bypass flag into the policy. A null contract raises
 * ApplicationException. Apart from XmlException, which is only logged and leaves Contract possibly
 * unset, exceptions propagate after logging. Dispose drops the policy reference.
 */
using System;
using System.Xml;
using valvivex.interaction.Contracts;
using valvivex.interaction.Interfaces;
using valvivex.interaction.Tools;
using valvivex.interaction.logger;
using valvivex.Tools;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    public class ServerSettings : IDisposable
    {
        #region Property

        public string ServerAuthenticationToken { get; private set; } = "";
        /// <summary>
        /// A StateCodes value starting with sk in any case gives sk-SK; other values keep cs-CZ.
        /// </summary>
        public string ServerLocalCodes { get; private set; } = "cs-CZ";
        public ServerCertificatePolicy ServerCertPolicy { get; private set; }

        public IServerContract Contract { get; set; }

        private Xml inner { get; set; }

        #endregion

        #region Public Metody

        public ServerSettings()
        {
            Logger.Method();
            ServerCertPolicy = new ServerCertificatePolicy() { BypassCertificateValidation = false };
        }

        public ServerSettings(Xml xml) : this()
        {
            Logger.Method(new LoggerParams("xmlDocument", xml.ToString()));
            try
            {
                // This method logs its own failures, so problems reading the token or state code
                // do not stop server allocation.
                G3SettingsXml(xml);
                using (InteractionServerManager mgn = new InteractionServerManager())
                {
                    Contract = mgn.AllocationServer(xml.ToString());

                    if (Contract == null)
                    {
                        throw new ApplicationException(Localization.GetResource("allocationServerException"),
                            new Exception(Localization.GetResource("allocationServerInnerException", mgn.ServerId)));
                    }
                    else
                    {
                        // The contract's flag overrides any value set while reading the XML.
                        ServerCertPolicy.BypassCertificateValidation = Contract.BypassCertificateValidation;
                    }
                }
            }
            catch (ApplicationException)
            {
                throw;
            }
            catch (XmlException xmlExc)
            {
                // The exception is logged and not rethrown, so the object is returned with
                // Contract possibly unset.
                Logger.Exception(xmlExc, false
                    , new LoggerParams("errorLineNumber", xmlExc.LineNumber.ToString())
                    , new LoggerParams("errorLinePosition", xmlExc.LinePosition.ToString())
                    , new LoggerParams("xmlDocument", xml)
                );
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, false);
                throw;
            }
        }

        private void G3SettingsXml(Xml serverSettings)
        {
            Logger.Method();
            try
            {
                inner = serverSettings;
                if (serverSettings.DocumentElement.SelectSingleNode("Token") != null)
                {
                    ServerAuthenticationToken = serverSettings.SelectSingleValue("Token");
                }

                if (serverSettings.DocumentElement.SelectSingleNode("StateCodes") != null)
                {
                    String val = serverSettings.SelectSingleValue("StateCodes");
                    // For example, "SK" gives sk-SK, and "cs" or "de" gives cs-CZ. A value shorter
                    // than two characters leaves ServerLocalCodes at its cs-CZ default.
                    if (val.Length >= 2)
                    {
                        if (val.Substring(0, 2).ToLower() == "sk")
                        {
                            ServerLocalCodes = "sk-SK";
                        }
                        else
                        {
                            ServerLocalCodes = "cs-CZ";
                        }
                    }
                    else
                    {
                        val = "cs-CZ";
                    }
                }

                if (serverSettings.DocumentElement.SelectSingleNode(@"G3/BypassCertificateValidition") != null)
                {
                    ServerCertPolicy.BypassCertificateValidation = false;
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, false);
            }
            Logger.Result();
        }
        #endregion

        /// <summary>
        /// Only the policy reference is cleared; Contract and the input stay as they are.
        /// </summary>
        public void Dispose()
        {
            ServerCertPolicy = null;
            Logger.Result();
        }
    }
}
