/*
 * Holds the state shared by the ClientRaw parts: the SOAP client, the cancellation token, the
 * stored module objects and the licence values. The private AIS type, AIS URL, server name and
 * server port accessors read and write core, so values set here are the ones core sees. Derived
 * properties build the server URL, the default port and a product code chosen from the running
 * executable's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

using VALVIVEX.Tools.Alcatraz;
using VALVIVEX.Tools.cgmserver;
using valvivex.lib;

using cgmbackup;

using raldezo.Alcatraz;
using raldezo.cgmserver;
using raldezo.PCDR;

using Newtonsoft.Json.Linq;

namespace raldezo
{
	public partial class ClientRaw : IClientCacheParent, IHotfixUpdaterParent
	{
		private const string CERTIFICATE = "";
		private readonly IValvivexContainer container;

		private string amicusG2SharedFolderRootDir;

		private IValvivexUpdateConnector cgmupdateconnector;

		/// <summary>
		/// The switch is named "clientraw" after the lowercased class name and defaults to "1", so
		/// interface tracing is on unless configuration turns it off.
		/// </summary>
		private static BooleanSwitch ssIntf =
			new BooleanSwitch(typeof (ClientRaw).Name.ToLowerInvariant(),
				"Protokoluje rozhranni " + typeof (ClientRaw), "1");

		private AuthClientW cli;

		private string dentistConnectionString;

		private ValvivexServerConfigDirect innerDirect;

		private IInitModule[] modules;

		private string[] productCodes;
		/// <summary>
		/// Shared by every blocking wait and long-running task; Cancel(object) does not touch it.
		/// </summary>
		private CancellationToken token;
		private string userId;

		private IManifestDocumentFactory _manifestDocumentFactory;

		public ClientRawCore core { get; private set; } = new ClientRawCore();

		private string licence { get; set; } = "";

		/// <summary>
		/// Keyed by module name; CreateModule overwrites an existing entry.
		/// </summary>
		private Dictionary<string, object> moduleObjects = new Dictionary<string, object>();

		private string serial { get; set; } = "";

		private string lsmClid { get; set; } = "";

		private string sapId { get; set; } = "";

		/// <summary>
		/// A null container is replaced by a new ValvivexContainer. The update connector is
		/// resolved at once, so the container must provide it.
		/// </summary>
		public ClientRaw(IValvivexContainer container, CancellationToken token)
		{
			if (container != null)
				this.container = container;
			else
				this.container = new ValvivexContainer();
			this.token = token;
			innerDirect = new ValvivexServerConfigDirect();
			cgmupdateconnector = this.container.Resolve<IValvivexUpdateConnector>();
		}

		public string AisType => aisType;

		public string AisUrl => aisUrl;

		public string ValvivexServerUrl
		{
			get
			{
				if (IsServerMissing()) return string.Empty;
				return string.Format("https://{0}:{1}/", ServerName, ServerPort);
			}
		}

		public ClientRawCore Core => core;

		public AisGetInfoByUrlCacheEntry LastManifestResult
		{
			get
			{
				AisGetInfoByUrlCacheEntry result;

				if (!Core.TryGetManifest(this, out result))
					result = null;
				return result;
			}
		}

		public IEnumerable<KeyValuePair<string, object>> ModuleObjects => moduleObjects;

		public IInitModule[] Modules => modules ?? new IInitModule[0];

		/// <summary>
		/// Chosen by the lowercased executable name without extension, so "Amicus.exe" matches
		/// "amicus". Other executables fall back to a connector lookup by AIS type, and get null
		/// when no AIS type is set.
		/// </summary>
		public string ProductCode
		{
			get
			{
				string result = null;
				var Tmp = Path.GetFileNameWithoutExtension(
						Process.GetCurrentProcess().MainModule.FileName).ToLowerInvariant();
				if (Tmp == "cgmclient")
					result = "{3ED5E236-8C33-44A9-8A5E-64780464A80E}";
				else if (Tmp == "msmws002")
					result = PcdrProductFamilyResolver.ResolvePcDoktorProductInstalled();
				else if (Tmp == "amicus")
					result = "{F449DCDA-0C08-4356-A091-A20C6CB3672E}";
				else if (Tmp == "dent32")
					result = "{600362F4-875E-4F3C-80E4-134C8DEE4A4C}";
				else if (Tmp == "clickbox")
					result = "{3F14CB46-0B25-40AF-B7A3-4578A77583C1}";
				else if (!string.IsNullOrWhiteSpace(aisType))
					result = cgmupdateconnector.GetProductCodeByProductName(aisType);

				return result;
			}
		}

		public string[] ProductCodes => productCodes;
		public string Licence => licence;
		public string Serial => serial;
		public string LsmClid => lsmClid;
		public string SapId => sapId;

		/// <summary>
		/// Resolved from core's AIS type and server name, falling back to the stored name when the
		/// resolver returns null.
		/// </summary>
		public string ServerName => PcdrProductDeployHelper.ResolveServerName(core.AisType, core.ServerName) ?? serverName;

		public string ServerPort
		{
			get
			{
				var port = serverPort;
				// A blank stored port reads as the default "12343".
				if (string.IsNullOrWhiteSpace(port)) port = "12343";
				return port;
			}
		}

		public CancellationToken Token => token;
		public string UserId => userId;

		private string aisType => core.AisType;

		private string aisUrl => core.AisUrl;

		/// <summary>
		/// The factory is resolved from the container on first use and cached.
		/// </summary>
		private IManifestDocumentFactory manifestDocumentFactory
		{
			get
			{
				if (_manifestDocumentFactory == null)
					_manifestDocumentFactory = container.Resolve<IManifestDocumentFactory>();
				return _manifestDocumentFactory;
			}
		}

		/// <summary>
		/// Writes go to core, so the values Init stores are the ones core reads.
		/// </summary>
		private string serverName
		{
			get { return core.ServerName; }
			set { core.ServerName = value; }
		}

		private string serverPort
		{
			get { return core.ServerPort; }
			set { core.ServerPort = value; }
		}
	}
}
