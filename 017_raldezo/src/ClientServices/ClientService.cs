using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using valvivex.lib;
using valvivex.lib.Common;

namespace raldezo.ClientServices
{
    /// <summary>
    /// Callable object for other classes
    /// </summary>
    [Guid("FB80DA89-F289-406A-808B-65DE5FDADFB0")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(false)]
    public class ClientService : ICoreServiceClient, ICoreService, ICoreServiceCommon, IClient, IDisposable, IClientGui, IClientDirect
    {
        public ValvivexContainer ValvivexContainer { get; private set; }

        /// <summary>
        /// Inner client object, offers full interface of Client
        /// </summary>
        public Client Client { get; private set; }

        /// <summary>
        /// Type of AIS server (GALNOBEX, ExpressVALVIVEX, ...)
        /// </summary>
        public string AisType => Client.AisType;

        /// <summary>
        /// Url of AIS server
        /// </summary>
        public string AisUrl => Client.AisUrl;

        /// <summary>
        /// Url of VALVIVEX server
        /// </summary>
        public string ValvivexServerUrl => Client.ValvivexServerUrl;
        /// <summary>
        /// Found XML manifest of actual cgmserver
        /// </summary>
        public XmlElement Manifest => Client.Manifest;

        /// <summary>
        /// Dictionary modules versions installed
        /// </summary>
        public Dictionary<string, int> Module => Client.Module;

        /// <summary>
        /// Name of currnet VALVIVEX server
        /// </summary>
        public string ServerName => Client.ServerName;

        /// <summary>
        /// Port of VALVIVEX server
        /// </summary>
        public string ServerPort => Client.ServerPort;

        /// <summary>
        /// Serial number action key
        /// </summary>
        public string Serial => Client.Serial;

        /// <summary>
        /// License
        /// </summary>
        public string Licence => Client.Licence;

        /// <summary>
        /// LsmClId
        /// </summary>
        public string LsmClid => Client.LsmClid;

        /// <summary>
        /// Only constructor of Client object
        /// </summary>
        public ClientService()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Creating raldezo.clientService|{DateTime.Now:o}");
            ValvivexContainer = new ValvivexContainer();
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Creating singleton this.Client|{DateTime.Now:o}");
                this.Client = ValvivexContainer.Resolve<IClientDirect>("singleton") as Client;
            }
            catch (Exception ex)
            {
                ValvivexContainer.LogException(ex, "Nepodařilo se resolvovat raldezo.IClientDirect");
                Client = null;
            }
            if (Client == null)
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Creating Client.Client|{DateTime.Now:o}");
                this.Client = new Client(ValvivexContainer);
            }
        }

        /// <summary>
        /// Passes this object to the SetCoreService method of the starter object
        /// </summary>
        public void InvokeMember(object starter)
        {
            starter.GetType().InvokeMember(nameof(IValvivexStart.SetCoreService), BindingFlags.InvokeMethod, null, starter, new[] { this });
        }

        /// <summary>
        /// Shows the backup form dialog of Ais server object(module backup).
        /// </summary>
        /// <param name="owner">The owner / parent of the form.</param>
        /// <param name="targetFile">The target full filename</param>
        /// <param name="backupType">Type of the backup. (shouldItBeable to write on that location)</param>
        /// <param name="dbid">The database id.</param>
        public bool? ShowBackup(object owner, string targetFile, string backupType, Guid? dbid)
            => Client.ShowBackup(owner, targetFile, backupType, dbid);
        /// <summary>
        ///  Shows the backup form dialog of Ais server object(module restore).
        /// </summary>
        /// <param name="owner">The owner / parent of the form.</param>
        /// <param name="sourceFile">The source full filename</param>
        /// <param name="restoreType">Type of the restore. (shouldItBeable to read from that  location)</param>
        /// <param name="dbid">The database id.</param>
        public bool? ShowRestore(object owner, string sourceFile, string restoreType, Guid? dbid)
            => Client.ShowRestore(owner, sourceFile, restoreType, dbid);
        /// <summary>
        /// Return xml manifest of cgmserver
        /// </summary>
        /// <param name="AisManifest">manifest xml document</param>
        /// <param name="ServerName">name of cgmserver it is in url</param>
        /// <param name="ServerPort">port of cgmserver it is in url</param>
        /// <param name="AisDbId">id of database aiserver</param>
        public bool AisGetInfoByUrl(out XmlElement AisManifest, out string ServerName, out string ServerPort, out Guid AisDbId)
            => Client.AisGetInfoByUrl(out AisManifest, out ServerName, out ServerPort, out AisDbId);
        /// <summary>
        /// Dispose method of the client service
        /// </summary>
        public void Dispose()
        {
            // nic - jen metoda z rozhrani
        }
        /// <summary>
        /// Initialisation of cgmserver instance
        /// </summary>
        /// <param name="serverName">server name in url</param>
        /// <param name="serverPort">server port in url</param>
        public void Init(string serverName, string serverPort)
            => Client.Init(serverName, serverPort);
        /// <summary>
        /// Initialisation of aiserver instance
        /// </summary>
        /// <param name="aisType">AIS type for Client</param>
        /// <param name="aisUrl">Url of server</param>
        public void InitAis(string aisType, string aisUrl)
            => Client.InitAis(aisType, aisUrl);
        /// <summary>
        /// enables to write trace of method calls of interface:
        /// 1 - show, 0 - hide, typical setup is in 'appSettings' of 'configuration' :
        /// <add key = "clientservice" value="1" />
        /// type if false. it is transferred from caller device
        /// </summary>
        static readonly BooleanSwitch ssIntf = new BooleanSwitch(nameof(ClientService).ToLowerInvariant(), $"Protokoluje rozhranni {typeof(ClientService).ToString()}", "1");
    }
}
