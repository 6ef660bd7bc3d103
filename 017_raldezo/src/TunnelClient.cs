/*
 * Asks a tunnel login component to describe a system identified by type and URL, reads its XML
 * reply, and returns the server name, port, database id and manifest. The login component writes
 * the reply into an in-memory stream through a wrapper and returns a success flag as text. The
 * reply is then read back with XPath. Each failure is stored on the instance as the last exception
 * and added to a running count before it is rethrown, so callers can inspect it afterwards.
 */
using System;
using System.IO;

namespace raldezo {
	internal class TunnelClient {

		/// <summary>
		/// Trace switch named after the lower-cased class name; its default value "1" leaves
		/// tracing on unless configuration sets it otherwise.
		/// </summary>
		private static readonly System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(TunnelClient).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(TunnelClient).ToString(), "1");
		private Exception lastTunelLoginExeption;
		/// <summary>
		/// Goes up by one for each exception that escapes FetchAisGetInfoByUrlCacheEntry and is
		/// never reset here.
		/// </summary>
		private int tunnelLoginFailureCount;
		private ComValvivexLogin tunnelLogin = new ComValvivexLogin();

		public TunnelClient() {
		}


		/// <summary>
		/// Passes straight through to the login component and traces each read and write when the
		/// switch is enabled.
		/// </summary>
		public object ComMsmHandle {
			get {
				object r = this.tunnelLogin.ComMsmHandle;
				System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+TunelClient.getComMsmHandle|{DateTime.Now.ToString("s")}|{r}");
				return r;
			}

			set {
				System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-TunelClient.setComMsmHandle|{DateTime.Now.ToString("s")}|{value}");
				this.tunnelLogin.ComMsmHandle = value;
			}
		}


        public Exception LastTunelLoginExeption { get => lastTunelLoginExeption; }
        public int TunnelLoginFailureCount { get => tunnelLoginFailureCount; }


		// vraci instanci AisGetInfoByUrlCacheEntry ohledne api
		public AisGetInfoByUrlCacheEntry FetchAisGetInfoByUrlCacheEntry(string AisType, string AisUrl, out string ServerName, out string ServerPort) {
            AisGetInfoByUrlCacheEntry res = null;
			try {
				using (MemoryStream objUnmanagedStream = new MemoryStream()) {
                    Dialog.UnmanagedStreamWrapper objStreamWrapper = new Dialog.UnmanagedStreamWrapper(objUnmanagedStream);

					bool success;
					System.Xml.XmlElement manifest = null;
					ServerName = null;
					ServerPort = null;
					Guid aisDbId = Guid.Empty;

					// The reply text is parsed as a boolean. Anything other than "true" or "false"
					// (in any case) counts as failure, but the XML is still read and returned.
					if (!bool.TryParse(this.tunnelLogin.AisGetInfoByUrl(AisType, AisUrl, objStreamWrapper), out success)) {
						success = false;
					}

					System.Xml.XmlDocument envDoc = new System.Xml.XmlDocument();
					envDoc.XmlResolver = null;
					// Rewinds so that Load reads from the first byte written, whatever position
					// the writing left behind.
					objUnmanagedStream.Seek(0, SeekOrigin.Begin);
					envDoc.Load(objUnmanagedStream);
					System.Xml.XmlElement manifestResponse = envDoc.DocumentElement;
					// get server name
					System.Xml.XmlNode serverNameNode = envDoc.SelectSingleNode("/response/result/ServerName");
					if (serverNameNode != null)
						ServerName = serverNameNode.InnerText;
					// get server port
					System.Xml.XmlNode serverPortNode = envDoc.SelectSingleNode("/response/result/ServerPort");
					if (serverPortNode != null)
						ServerPort = serverPortNode.InnerText;
					// udelame si xml s manifestem, abychom mohli spoleh na xpath
					System.Xml.XmlNode aisDbIdNode = envDoc.SelectSingleNode("/response/result/AisDbId");
					Guid _aisDbId;
					// A missing or unparsable AisDbId leaves the id at Guid.Empty instead of
					// failing.
					if (aisDbIdNode != null && Guid.TryParse(aisDbIdNode.InnerText, out _aisDbId)) {
						aisDbId = _aisDbId;
					}
					System.Xml.XmlNamespaceManager mgr = new System.Xml.XmlNamespaceManager(envDoc.NameTable);
					mgr.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
					mgr.AddNamespace("c", "http://cz.valvivex.com/");
					// The manifest sits inside a SOAP envelope nested under serverResponse. The
					// prefixes registered above must match for this path to resolve, and a missing
					// node or a non-element node gives a null manifest.
					manifest = manifestResponse.SelectSingleNode("/response/serverResponse/s:Envelope/s:Body/c:AisGetInfoByUrlResponse/c:AisManifest/aisDb", mgr) as System.Xml.XmlElement;
					res = new AisGetInfoByUrlCacheEntry(aisDbId, manifest, success);
					System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|IndentXml.doc|{DateTime.Now.ToString("o")}|{envDoc.OuterXml}");
				}
			}
            catch (Exception e)
            {
                // Records the failure and rethrows, so on error the caller gets no entry and no
                // out values.
                lastTunelLoginExeption = e;
                tunnelLoginFailureCount++;
                throw;
            }
			return res;
		}

	}
}
