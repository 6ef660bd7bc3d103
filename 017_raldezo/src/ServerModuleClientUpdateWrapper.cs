/*
 * Decides which hotfixes are needed by downloading an update description from the server and
 * passing it to an injected updater. IsUpdateHotfixNeeded drives the flow. FetchDataGetUpdatePhp
 * picks the server script from the manifest, calls a static download method found by reflection in
 * the updater's assembly, and parses the returned bytes as XML. The caller receives both the
 * updater's result and the downloaded element, while the updater works on a copy. Every step is
 * traced when the class's switch is enabled.
 */
using System;
using System.IO;
using System.Xml;
using valvivex.update;

namespace raldezo
{
	public class ServerModuleClientUpdateWrapper
	{

		private static readonly System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(ServerModuleClientUpdateWrapper).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ServerModuleClientUpdateWrapper).ToString(), "1");

		/// <summary>
		/// The updater is stored as given. Both the hotfix decision and the reflected download
		/// method come from it, so a null updater makes every call fail.
		/// </summary>
		public ServerModuleClientUpdateWrapper(IServerModuleClientUpdate updater)
		{
			this.updater = updater;
		}

		IServerModuleClientUpdate updater;

		public IServerModuleClientUpdate Updater
		{
			get
			{
				return this.updater;
			}
		}


		/// <summary>
		/// Returns the updater's result for the product and the used hotfix names, always passing
		/// true as the third argument. The out parameter is the element exactly as the server
		/// returned it, not the copy the updater receives.
		/// </summary>
		public XmlElement IsUpdateHotfixNeeded(string serial, string licence, string productCode, string[] usedHotfixNames, string serverName, string serverPort, XmlElement manifest, out XmlElement webXmlInputElementOriginal)
		{
			System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+IsUpdateHotfixNeeded|{DateTime.Now.ToString("o")}|{String.Join(",", usedHotfixNames)}|{productCode}");

			XmlElement webXmlInputElement = FetchDataGetUpdatePhp(serverName, serverPort, serial, licence, manifest);
			webXmlInputElementOriginal = webXmlInputElement;
			System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Client.backgroundTask.iteration - webXmlInputDoc|{DateTime.Now.ToString("o")}|{(webXmlInputElement == null ? "null" : webXmlInputElement.OuterXml)}");

			// must clone original as updater will diverge it
            XmlElement webXmlInputElement2 = (XmlElement)webXmlInputElement.Clone();

			System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|webXmlInputElement|{DateTime.Now.ToString("o")}");
			System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, webXmlInputElement2 == null ? "null" : webXmlInputElement2.OuterXml);

			XmlElement res = this.updater.IsUpdateHotfixNeeded(productCode, usedHotfixNames, true, webXmlInputElement2);
			System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-IsUpdateHotfixNeeded|{DateTime.Now.ToString("o")}|{(res == null ? "null" : res.OuterXml)}");

			return res;

		}


		/// <summary>
		/// Reports whether the server supports the local-updates script. It first checks the
		/// manifest for the product id at a minimum version. Only if that fails does it check the
		/// same product id against a minimum-date string. Passing either check is enough.
		/// </summary>
		private static bool IsWebMethodGetLocalUpdatesAvailable(System.Xml.XmlElement manifest) {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+IsWebMethodGetLocalUpdatesAvailable|{DateTime.Now.ToString("o")}|{manifest?.OuterXml}");

            // GetLocalUpdates 1.2.321.450 {8FE2C676-72E8-4024-9066-710FE32112E8}
            bool installed = ClientRaw.IsServerProductInstalled(manifest, "{8FE2C676-72E8-4024-9066-710FE32112E8}", "1.2.321.450");

			if (!installed) {
				System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|cgmserver version is too old. Is cgmservernative?|{DateTime.Now.ToString("o")}|{installed}");
				installed = ClientRaw.IsServerProductMindateInstalled(manifest, "{8FE2C676-72E8-4024-9066-710FE32112E8}", "20160118230000");
			}
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-IsWebMethodGetLocalUpdatesAvailable|{DateTime.Now.ToString("o")}|{installed}");
            return installed;
        }


        

        /// <summary>
        /// Downloads the update XML for the given server. A null manifest skips the capability
        /// check and selects upgradelocal.php. Otherwise upgrade.php is used only when the manifest
        /// shows no local-update support.
        /// </summary>
        private XmlElement FetchDataGetUpdatePhp(string serverName, string serverPort, string serial, string licence, XmlElement manifest) {
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+FetchDataGetUpdatePhp|{DateTime.Now.ToString("o")}|{manifest?.OuterXml ?? ""}");

            // The download type is looked up by name in the assembly that defines the updater's
            // runtime type, so both come from the same assembly.
            System.Type valvivexUpdateCore = this.updater.GetType().Assembly.GetType("valvivex.update.WebPackages");

            object instance = null;

            string phpName;
            // true if GetLocalUpdates is implemented at server
            if (manifest == null || IsWebMethodGetLocalUpdatesAvailable(manifest))
            {
                phpName = "upgradelocal.php";
            }
            else
            {
                phpName = "upgrade.php";
            }
            string url = String.Format("https://{0}:{1}/upgrade/{2}", serverName, serverPort, phpName);

            // A null target with InvokeMethod calls a static method. The URL, serial and licence
            // are passed in that order, and the result is cast to a byte array.
            byte[] responseXml = (byte[])valvivexUpdateCore.InvokeMember("rawWebRequest", System.Reflection.BindingFlags.InvokeMethod, null, instance, new object[] { url, serial, licence });

            // pouzit XmlDocument stejny jako Client_Upgrade.GetWebPackages
            XmlDocument webXmlInputDoc = new XmlDocument();
            // With no resolver, DTDs and external entities in the server response are not resolved
            // while loading.
            webXmlInputDoc.XmlResolver = null;
            using (System.IO.MemoryStream m = new System.IO.MemoryStream(responseXml))
            {
                webXmlInputDoc.Load(m);
            }
            XmlElement webXmlInputElement = webXmlInputDoc.DocumentElement;
            System.Diagnostics.Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-FetchDataGetUpdatePhp|{DateTime.Now.ToString("o")}|{webXmlInputElement?.OuterXml ?? ""}");

            return webXmlInputElement;
        }

	}
}
