/*
 * Provides two pieces used for cgmserver calls. SaveCredentialRequestBuilder accumulates request
 * fields in one JObject, and getObject hands that object out live rather than as a copy, so later
 * setters still change an object already returned. CgmserverInvokerCoreWrapper presents login and
 * server details through several interfaces. User, database, client and computer values come from
 * the wrapped ILoginInfoGlobal, server name and port from the application configuration, and AIS
 * type, URL and client version from constructor arguments.
 */
using valvivex.lib.cgmserver;
using valvivex.lib.service;
using Newtonsoft.Json.Linq;
using System;

namespace raldezo.Alcatraz.cgmserver
{
    public class SaveCredentialRequestBuilder
    {
        private JObject obj;

        public SaveCredentialRequestBuilder()
        {
            obj = new JObject();
        }

        public JObject getObject()
        {
            return obj;
        }

        /// <summary>
        /// JObject.Add throws when the name already exists, so each field can be set only once per
        /// builder.
        /// </summary>
        public void setLoginName(string value)
        {
            obj.Add("loginName", value);
        }

        internal void setPublicKey(string value)
        {
            obj.Add("publicKey", value);
        }
        internal void setPublicKeyThumbprint(string value)
        {
            obj.Add("publicKeyThumbprint", value);
        }
        /// <summary>
        /// Stored under the encryptedPassword key, not password.
        /// </summary>
        public void setPassword(string value)
        {
            obj.Add("encryptedPassword", value);
        }
        internal void setTarget(string value)
        {
            obj.Add("target", value);
        }
    }

    public class CgmserverInvokerCoreWrapper : ICgmserverInvokerCore2, ICgmserverInvokerCore, ILoginInfo, ILoginInfoGlobal, IGlobalApplicationConfiguration
    {
        private string aisType;

        private string aisUrl;

        private IGlobalApplicationConfiguration appConf;

        private Version assemblyVersion;

        private ILoginInfoGlobal loginInfoGlobal;

        public CgmserverInvokerCoreWrapper(ILoginInfoGlobal loginInfoGlobal, IGlobalApplicationConfiguration appConf, Version assemblyVersion, string aisType, string aisUrl)
        {
            this.loginInfoGlobal = loginInfoGlobal;
            this.assemblyVersion = assemblyVersion;
            this.appConf = appConf;
            this.aisType = aisType;
            this.aisUrl = aisUrl;
        }

        /// <summary>
        /// Read from loginInfoGlobal on every access, so the wrapper reflects changes made there
        /// after construction.
        /// </summary>
        public string AisAuthUserId
        {
            get
            {
                return loginInfoGlobal.AisAuthUserId;
            }
        }

        public Guid AisDbId
        {
            get
            {
                return loginInfoGlobal.AisDbId;
            }
        }

        public string AisType
        {
            get
            {
                return aisType;
            }
        }

        public string AisUrl
        {
            get
            {
                return aisUrl;
            }
        }

        public int AisUserId
        {
            get
            {
                return loginInfoGlobal.AisUserId;
            }
        }

        public string ClientId
        {
            get
            {
                return loginInfoGlobal.ClientId;
            }
        }

        public string ClientVer
        {
            get
            {
                return assemblyVersion.ToString();
            }
        }

        public string CompName
        {
            get
            {
                return loginInfoGlobal.CompName;
            }
        }

        public string G2ExtendedInfo
        {
            get
            {
                return loginInfoGlobal.G2ExtendedInfo;
            }
        }

        /// <summary>
        /// Server name and port come from appConf rather than loginInfoGlobal, and are also read on
        /// every access.
        /// </summary>
        public string ServerName
        {
            get
            {
                return appConf.ServerName;
            }
        }

        public string ServerPort
        {
            get
            {
                return appConf.ServerPort;
            }
        }
    }
}
