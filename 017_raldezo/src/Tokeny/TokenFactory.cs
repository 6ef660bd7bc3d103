using System;
using System.Net;
using System.Xml;
using raldezo.NCC;
using valvivex.lib;
using System.Diagnostics;
using valvivex.lib.cgmserver;
using System.Configuration;
using System.Runtime.InteropServices;

namespace raldezo.Tokeny
{
    [ComVisible(false), Guid("E2A8C0DE-6879-4eca-87B7-2D3C6CE61B9D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TokenFactory : IDisposable
    {
        private const string function = "ncc/token/get";

        /// <summary>
        /// Připojení k nccserver
        /// </summary>
        private NccCore core { get; set; }        
        private ICgmserverInvoker valvivexServerInvoker { get; set; }

        /// <summary>
        /// Přístupová podrobnost z důvodu externího čtení
        /// </summary>
        public ClientRaw ClientCore { get; private set; }

        public TokenFactory(ClientRaw com)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TokenFaktory.ctor|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            ClientCore = com;
            core = new NccCore(com);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-TokenFaktory.ctor|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));

        }

        /// <summary>
        /// uvolnění rescources
        /// </summary>
        public void Dispose()
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TokenFaktory.Dispose|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            valvivexServerInvoker = null;
            core = null;
            
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-TokenFaktory.Dispose|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Vytvoři request na server a vrátí token.
        /// </summary>
        /// <param name="xmlIdent">uzel core obsihující licenci.</uparam>
        /// <param name="fromCache">pokud je true, bude se informace k vystavení certifikátu nejprve hledat v cache (defaultní true). Pokud je false, hledat se pouze na lokálním, ale naživo. Pokud to selže, vyvolá se exception.</param>
        /// <param name="token">výsledný token v případě úspěchu, v opačném případě je null.</param>
        /// <returns>Úspěch nebo neúspěch operace.</returns>
        public int GetToken(XmlReader xmlIdent, bool fromCache, out string token)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TokenFaktory.GetToken(XmlReader)|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return GetInternalToken(new Xml(xmlIdent), fromCache, out token);
        }

        /// <summary>
        /// Vytvoři request na server a vrátí token.
        /// </summary>
        /// <param name="xmlIdent">uzel core obsihující licenci.</uparam>
        /// <param name="fromCache">pokud je true, bude se informace k vystavení certifikátu nejprve hledat v cache (defaultní true). Pokud je false, hledat se pouze na lokálním, ale naživo. Pokud to selže, vyvolá se exception.</param>
        /// <param name="token">výsledný token v případě úspěchu, v opačném případě je null.</param>
        /// <returns>Úspěch nebo neúspěch operace.</returns>
        public int GetToken(XmlDocument xml, bool fromCache, out string token)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TokenFaktory.GetToken(XmlDocument)|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return GetInternalToken(new Xml(xml), fromCache, out token);
        }

        /// <summary>
        /// Validuje platnost tokenu
        /// </summary>
        /// <param name="token">Token ke kontrole</param>
        /// <param name="productionServer">určuje NCC 3 nebo -3</param>
        /// <returns>Povolen, Neznámý token, Vypršelý, ...</returns>
        public string Validate(string token, bool productionServer = true)
        {
            if (string.IsNullOrEmpty(token))
            {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|TokenFaktory.Validate|{1}|{2}|", ssIntf.DisplayName, DateTime.Now.ToString("o"), "Validaci nelze provést. Byl předaný prázdný token."));
                return "APPFAILED";
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TokenFaktory.Validate|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            string status = null;
            int serverStatus = 0;
            
            string validateFunction = "ncc/token/validate?token=" + Uri.EscapeDataString(token);
            string result = null;

            string nccServerId = (ConfigurationManager.AppSettings["nccServerId"]) ?? (productionServer ? "3" : "-3");
            
            try
            {
                core.Headers.Add("Invoke", nccServerId);
                core.HttpMethod = "GET";
                core.Timeout = 5000;
                CreateValvivexServerInvoker();
                result = valvivexServerInvoker.Invoke(0, core.ValvivexServerUrl, validateFunction, null);
            }
            catch (WebException exc)
            {
                status = "FAILED";
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|*TokenFaktory.Validate.WebException|{1}|{2}|", ssIntf.DisplayName, DateTime.Now.ToString("o"), exc.Message));
                string body = core.WebExceptionResponseBody;
                var writer = new WebExceptionWriter(exc, string.Format("{0}{1}", core.ValvivexServerUrl, validateFunction));
                //uplatnime filtr inputu dorucenych ze serweru
                result = writer.toXml(body).OuterXml;
                serverStatus = writer.ErrorCode;
            }
            catch (Exception exc)
            {
                serverStatus = -1;
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|*TokenFaktory.Validate.Exception|{1}|{2}|", ssIntf.DisplayName, DateTime.Now.ToString("o"), exc.Message));
                if (core.AisType != "DENTIST")
                    ValvivexContainer.FailException(exc, "TokenFaktory.Validate: '" + exc.Message + "'", new StackTrace(true));
            }         
            if (serverStatus == 0)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    if ((result.StartsWith("{") && result.EndsWith("}")) || (result.StartsWith("[") && result.EndsWith("]")))
                    {
                        //do Json server status musi dohledat v rámci objektu "status" a vrati nam neco jako  VALID/INVALID ...
                        try
                        {
                            status = ((string)Newtonsoft.Json.Linq.JObject.Parse(result).SelectToken("status"));
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|*TokenFaktory.Validate.Json.Parse|{1}|{2}|", ssIntf.DisplayName, DateTime.Now.ToString("o"), exc.Message));
                        }
                    }
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TokenFaktory.Validate|{1}|{2}|", ssIntf.DisplayName, DateTime.Now.ToString("o"), status));
            return status;
        }

        /// <summary>
        /// Vytvoří ICgmserverInvoker pro komunikaci s nccserverem
        /// </summary>
        private void CreateValvivexServerInvoker()
        {
            var factory = new ValvivexContainer().Resolve<ICgmserverInvokerFactory>();
            valvivexServerInvoker = factory.CreateCgmserverInvoker(0, core);
        }

        /// <summary>
        /// Vytvoři request na server a vrátí token.
        /// </summary>
        /// <param name="xmlIdent">uzel core obsihující licenci.</uparam>
        /// <param name="fromCache">pokud je true, bude se informace k vystavení certifikátu nejprve hledat v cache (defaultní true). Pokud je false, hledat se pouze na lokálním, ale naživo. Pokud to selže, vyvolá se exception.</param>
        /// <param name="token">výsledný token v případě úspěchu, v opačném případě je null.</param>
        /// <returns>Úspěch nebo neúspěch operace.</returns>
        private int GetInternalToken(Xml xml, bool fromCache, out string token)
        {
            int status = 0;
            string result = string.Empty;
            token = string.Empty;
            if (!ClientCore.Core.IsLicensed)
            {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|GetInternalToken|{1}|Nelze získat token, licence nebyla inicializována", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                return -1;
            }

            string jsonRequest = string.Empty;
            try
            {
                using (var requestBuilder = new RequestBuilder())
                {
                    string nccServerId = (string)(ConfigurationManager.AppSettings["nccServerId"]) ?? (xml.DocumentElement.SelectSingleNode("serverId")?.InnerText) ?? "3";
                    if (xml.DocumentElement.SelectSingleNode("asw") != null)
                    {
                        requestBuilder.Add("aswSerial", xml.DocumentElement.SelectSingleNode("asw/serial")?.InnerText, true);
                        requestBuilder.Add("aswKey", xml.DocumentElement.SelectSingleNode("asw/key")?.InnerText, true);
                    }
                    if (xml.DocumentElement.SelectSingleNode("lsm") != null)
                    {
                        requestBuilder.Add("lsmClid", xml.DocumentElement.SelectSingleNode("lsm/lsmClid")?.InnerText, true);
                    }
                    if (xml.DocumentElement.SelectSingleNode("sapId") != null)
                    {
                        requestBuilder.Add("sapId", xml.DocumentElement.SelectSingleNode("sapId").InnerText, true);
                    }
                    requestBuilder.Add("aisType", core.AisType, true);
                    requestBuilder.Add("aisUrl", core.AisUrl, true);
                    requestBuilder.Add("refresh", !fromCache);
                    requestBuilder.Add("test", nccServerId.Contains("-"));

                    core.Headers.Add("Invoke", nccServerId);
                    jsonRequest = requestBuilder.ToString();
                }
            }
            catch (Exception exc)
            {
                if (core.AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(exc, "ComStarter.SendEmail.Send", new StackTrace(true));
                    return -1;
                }
                throw exc;
            }
            if (xml != null)
                xml.RemoveAll();

            try
            {
                CreateValvivexServerInvoker();
                result = valvivexServerInvoker.Invoke(0, core.ValvivexServerUrl, function, jsonRequest);
            }
            catch (WebException exc)
            {
                token = null;
                string body = core.WebExceptionResponseBody;
                var writer = new WebExceptionWriter(exc, string.Format("{0}{1}", core.ValvivexServerUrl, function));
                //uplatnime filtr inputu dorucenych ze serweru
                result = writer.toXml(body).OuterXml;
                status = writer.ErrorCode;
            }
            catch (Exception exc)
            {
                token = null;
                status = -1;
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|*TokenFaktory.GetInternalToken.Exception|{1}|{2}|", ssIntf.DisplayName, DateTime.Now.ToString("o"), exc.Message));
                if (core.AisType != "DENTIST")
                    ValvivexContainer.FailException(exc, "TokenFaktory.GetInternalToken: '" + exc.Message + "'", new StackTrace(true));
            }

            if (!string.IsNullOrEmpty(result))
                if (status == 0)
                {
                    if ((result.StartsWith("{") && result.EndsWith("}")) || (result.StartsWith("[") && result.EndsWith("]")))
                    {
                        //dohledame token v ramci objektu "token" kterym nahradime puvodni vystup serveru
                        //pokud parsing selze pak je predpoklad ze server vratil nespravnou odpoved
                        using (var reader = new G2TokenReader(Newtonsoft.Json.Linq.JObject.Parse(result).SelectToken("token").ToString()))
                        {
                            result = reader.ToXml(reader.Payload).OuterXml;
                        }
                    }
                }
            //prepiseme vystup z metody aby vystup provolavatele cekal jen v ramci stejne metody serveru jinak je "zmatek"
            token = result;
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-TokenFaktory.GetToken|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), status.ToString()));
            return status;
        }

        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(
                typeof(TokenFactory).Name.ToLowerInvariant(),
                string.Format("Protokoluje rozhraní {0}", typeof(TokenFactory)),
                "1");
    }
}
