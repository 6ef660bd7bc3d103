/*
 * Selects the server contract for the current setup. AllocationServer can first load an XML
 * configuration. It then works out a numeric server ID and asks each registered contract client in
 * turn whether it owns that ID. The first owner receives the AIS type, URL, server name, port and
 * token. Each value comes from the lowercased configuration when present, otherwise from
 * ComStarter.Core, and the token has no fallback.
 */
using System;
using valvivex.interaction.Interfaces;
using valvivex.interaction.Tools;

namespace valvivex.interaction.Contracts
{
	class InteractionServerManager : IInteractionServerManager, IDisposable
	{
		private const string NULL = null;
		private Xml _config;

		/// <summary>
		/// The setter parses the markup into an Xml with no resolver and lowercases every tag, so
		/// lookups like "serverid" match &lt;ServerId&gt;. Any parse or conversion error sets
		/// _config to null, and every property then falls back to its default.
		/// </summary>
		private string config
		{
			get { return _config?.OuterXml; }
			set
			{
				if (_config == null)
				{
					_config = new Xml
					{
						XmlResolver = null
					};
				}
				try
				{
					_config.LoadXml(value);
					_config.TagNameToLower();
				}
				catch
				{
					_config = null;
				}
			}
		}

		public int ServerId
		{
			get
			{
				// TryParse leaves 0 when the text is not an integer, so "abc" gives ID 0 and only
				// a client owning 0 would match.
				int.TryParse(_serverId, out int serverId);
				return serverId;
			}
		}

		/// <summary>
		/// The app setting wins over the XML value; with neither present, "1" is used.
		/// </summary>
		private string _serverId => ConfigHelper.GetString("LioServerId") ?? _config?.SelectSingleValue("serverid") ?? "1";

		private string aisUrl => _config?.SelectSingleValue("aisurl") ?? ComStarter.Core.AisUrl;
		private string aisType => _config?.SelectSingleValue("aistype") ?? ComStarter.Core.AisType;
		private string serverName => _config?.SelectSingleValue("servername") ?? ComStarter.Core.ServerName;
		private string serverPort => _config?.SelectSingleValue("serverport") ?? ComStarter.Core.ServerPort;
		private string token => _config?.SelectSingleValue("token") ?? NULL;
		private IContractRegistry contractRegistry { get; }

		public bool Disposing { get; private set; }

		public InteractionServerManager() : this(ContractRegistry.Default)
		{
		}

		internal InteractionServerManager(IContractRegistry contractRegistry)
		{
			this.contractRegistry = contractRegistry;
		}

		public void Dispose()
		{
			if (Disposing)
			{
				return;
			}

			// Setting the flag first makes a second Dispose call return at once; clearing _config
			// sends later property reads to their defaults.
			Disposing = true;
			_config = null;
		}

		public IServerContract AllocationServer(string config)
		{
			// A null argument keeps the configuration loaded by an earlier call.
			if (config != null)
			{
				this.config = config;
			}

			IServerContract serverContract = null;
			foreach (var contractClient in contractRegistry.GetContractClient())
			{
				// ServerId is recomputed on every iteration; the first matching client wins, and a
				// null result means none matched.
				if (contractClient.IsMine(ServerId))
				{
					serverContract = contractClient.GetContract(aisType, aisUrl, serverName, serverPort, token);
					break;
				}
			}
			return serverContract;
		}

		public static IServerContract AllocationServer(Xml config)
		{
			// The temporary manager uses ContractRegistry.Default and is disposed once the
			// contract has been obtained.
			using (var interactionServerManager = new InteractionServerManager())
			{
				return interactionServerManager.AllocationServer(config.OuterXml);
			}
		}
	}
}
