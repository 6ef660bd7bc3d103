/*
 * Holds the identity of one running client module together with the server details it was
 * initialized with. The constructor fixes the client version, and each instance draws its own
 * random client id. The server name, port, AIS type, URL and database id are all read from an
 * InitializeDocW wrapper that Initialize builds from an XML element. Until Initialize has run,
 * those properties return null, an empty string or Guid.Empty. ServerUrl combines whatever name
 * and port are current into an address.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using valvivex.interaction.logger;
using valvivex.interaction.Tools;
using valvivex.interaction.Interfaces;
using valvivex.lib;
using System.Windows;
using System.Xml.Serialization;
using System.Data.Common;
using System.Net.Http;
using Map = valvivex.Tools.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace valvivex.interaction
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ModulCore : IServerIDInitializeDoc
    {
        /// <summary>
        /// Set only by the constructor and exposed through ClientVer.
        /// </summary>
        new private string _clientVer { get; set; }
        /// <summary>
        /// A new GUID per instance in N format, which is 32 hex digits without hyphens, so separate
        /// ModulCore objects get different ClientId values.
        /// </summary>
        string clientId { get; set; } = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Starts empty and is what AisAuthUserId returns.
        /// </summary>
        string _authUserId { get; set; } = string.Empty;
        /// <summary>
        /// Starts at -1, the same value as LoginInfoConstants.USERNOTLOGGED, and is what AisUserId
        /// returns.
        /// </summary>
        int _userId { get; set; } = LoginInfoConstants.USERNOTLOGGED;

        public static class LoginInfoConstants
        {
            public const int USERNOTLOGGED = -1;
        }

        /// <summary>
        /// Gets or sets the InitializeDoc.
        /// </summary>
        /// <value>
        /// The InitializeDoc.
        /// </value>
        public XmlElement InitializeDoc { get; set; }

        /// <summary>
        /// Gets or sets the InitializeXml.
        /// </summary>
        /// <value>
        /// The InitializeXml.
        /// </value>
        public InitializeDocW InitializeXml { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModulCore"/> class.
        /// </summary>
        /// <param name="clientVer">The client ver.</param>
        public ModulCore(string clientVer)
        {
            // Logs the incoming version before it is stored.
            Logger.Method(new LoggerParams("clientVer", clientVer));
            _clientVer = clientVer;
        }

        /// <summary>
        /// Gets the server name.
        /// </summary>
        /// <value>
        /// The name of the server.
        /// </value>
        public string ServerName
        {
            get
            {
                // Returns null until Initialize has set the wrapper.
                if (InitializeXml == null)
                    return null;
                return InitializeXml.ServerName;
            }
        }

        /// <summary>
        /// Gets the server port.
        /// </summary>
        /// <value>
        /// The server port.
        /// </value>
        public string ServerPort
        {
            get
            {
                if (InitializeXml == null)
                    return null;
                return InitializeXml.ServerPort;
            }
        }

        /// <summary>
        /// Gets the server URL.
        /// </summary>
        /// <value>
        /// The server URL.
        /// </value>
        public string ServerUrl
        {
            get
            {
                String _myUrl = "";
                if (ServerPort == "8080")
                {
                    _myUrl = string.Format(@"http://{0}:{1}/", ServerName, ServerPort);
                }
                else
                {
                    _myUrl = string.Format(@"https://{0}:{1}/", ServerName, ServerPort);
                }
                return _myUrl;
            }
        }

        /// <summary>
        /// Gets the ais authentication user identifier.
        /// </summary>
        /// <value>
        /// The ais authentication user identifier.
        /// </value>
        public string AisAuthUserId
        {
            get
            {
                return _authUserId;
            }
        }

        /// <summary>
        /// Gets the type of the ais.
        /// </summary>
        /// <value>
        /// The type of the ais.
        /// </value>
        public string AisType
        {
            get
            {
                if (InitializeXml == null)
                    return string.Empty;
                return InitializeXml.AisType;
            }
        }

        /// <summary>
        /// Gets the ais URL.
        /// </summary>
        /// <value>
        /// The ais URL.
        /// </value>
        public string AisUrl
        {
            get
            {
                if (InitializeXml == null)
                    return string.Empty;
                return InitializeXml.AisUrl;
            }
        }

        /// <summary>
        /// Gets the ais database identifier.
        /// </summary>
        /// <value>
        /// The ais database identifier.
        /// </value>
        public Guid AisDbId
        {
            get
            {
                // Guid.Empty is what an uninitialized module reports.
                if (InitializeXml == null)
                    return Guid.Empty;
                return InitializeXml.AisDbid;
            }
        }

        /// <summary>
        /// Gets the ais user identifier.
        /// </summary>
        /// <value>
        /// The ais user identifier.
        /// </value>
        public int AisUserId
        {
            get
            {
                return _userId;
            }
        }

        /// <summary>
        /// Gets the client identifier.
        /// </summary>
        /// <value>
        /// The client identifier.
        /// </value>
        public string ClientId
        {
            get
            {
                return clientId;
            }
        }

        /// <summary>
        /// Gets the client ver.
        /// </summary>
        /// <value>
        /// The client ver.
        /// </value>
        public string ClientVer
        {
            get
            {
                return _clientVer;
            }
        }

        /// <summary>
        /// Gets the name of the comp.
        /// </summary>
        /// <value>
        /// The name of the comp.
        /// </value>
        public string CompName
        {
            get
            {
                // Read from the environment on every access rather than stored.
                return System.Environment.MachineName;
            }
        }

        internal void Initialize(XmlElement initializeDoc)
        {
            // The wrapper is built first, so if its constructor throws, neither property changes
            // and the earlier values stay.
            InitializeXml = new InitializeDocW(initializeDoc);
            InitializeDoc = initializeDoc;
        }
    }
}
