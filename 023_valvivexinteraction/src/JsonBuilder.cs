/*
 * Turns an interaction request XML into the JSON object sent to the service. Each Medicament child
 * of the root becomes a drug entry with code, name, ATC data and two boolean flags. Top-level
 * AllowLio, Token and StateCodes values are added beside the drugs. Logging passes through
 * WithoutToken, so the token never reaches the log. The finally block clears the input and the
 * working array whether conversion succeeds or throws.
 */
using System;
using System.Xml;
using valvivex.lib.General;
using valvivex.interaction.logger;
using valvivex.interaction.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using valvivex.lib.Common;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public static class JsonBuilder
    {
        public static JObject ConvertCodeToJson(Xml xml)
        {
            var result = new JObject();

            JArray drugsRequisition = new JArray();
            JArray prescDrugCodes = null;
            try
            {
                prescDrugCodes = JsonConvert.DeserializeObject<JArray>("[]");
                var docName = xml.DocumentElement.Name;
            
                // Selects Medicament children of the root; for a root named Request this is
                // "Request/Medicament".
                var lekyXpath = $"{docName}/Medicament";
                var medicaments = xml.SelectNodes(lekyXpath);
                string isPresc;
                foreach (XmlNode medicament in medicaments)
                {
                    JObject drugRequisition = new JObject();
                    if (medicament.Attributes["code"] != null)
                        drugRequisition.Add(new JProperty("code", medicament.Attributes["code"].InnerText));
                    if (medicament.InnerText != null)
                        drugRequisition.Add(new JProperty("name", medicament.InnerText));
                    if (medicament.Attributes["atc"] != null)
                        drugRequisition.Add(new JProperty("atcCode", medicament.Attributes["atc"].InnerText));
                    if (medicament.Attributes["atcname"] != null)
                        drugRequisition.Add(new JProperty("atcName", medicament.Attributes["atcname"].InnerText));
                    // Only "1" or "true" in any letter case counts as true. Example: "TRUE" gives
                    // true, while "yes" or a missing attribute gives false. The permanent flag
                    // below follows the same rule.
                    isPresc =  medicament.Attributes["prescribed"]?.InnerText?? "false";
                    drugRequisition.Add(new JProperty("presc", isPresc == "1" || isPresc.ToLower() == "true"));
                    var permanent = medicament.Attributes["permanent"]?.InnerText ?? "false";
                    drugRequisition.Add(new JProperty("permanent", permanent == "1" || permanent.ToLower() == "true"));
                    drugsRequisition.Add(drugRequisition);
                }

                if (drugsRequisition.Count > 0)
                    result.Add(new JProperty("drugs", drugsRequisition.ToString()));
                var allowlio = xml.SelectSingleValue("AllowLio") == "1" || xml.SelectSingleValue("AllowLio")?.ToLower() == "true";
                result.Add(new JProperty("allowLio", allowlio));
                var token = xml.SelectSingleValue("Token");
                if (Tool.IsNotNullOrEmpty(token))
                    result.Add(new JProperty("token", token));
                if (xml.SelectSingleValue("StateCodes") != null)
                    result.Add(new JProperty("stateDrugCode", xml.SelectSingleValue("StateCodes").ToLower().Substring(0, Math.Min(2, xml.SelectSingleValue("StateCodes").Length))));
                
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false,
                    new LoggerParams("xml", xml?.OuterXml),
                    new LoggerParams("drugs", drugsRequisition.ToString()),
                    new LoggerParams("prescDrugCodes", prescDrugCodes.ToString()),
                    new LoggerParams("res", WithoutToken(result)?.ToString()));
                throw;
            }
            finally
            {
                xml.RemoveAll();
                // Clearing the array leaves result unchanged, because the drugs were stored in it
                // as a string.
                drugsRequisition.RemoveAll();
                prescDrugCodes = null;
            }
            Logger.Result(new LoggerParams("return", WithoutToken(result).ToString()));
            return result;
        }

        /// <summary>
        /// Removes the token from a deep copy, so the returned object keeps it. A null input
        /// returns null.
        /// </summary>
        private static JObject WithoutToken(JObject json)
        {
            if (json == null)
                return null;
            var copy = (JObject)json.DeepClone();
            copy.Remove("token");
            return copy;
        }
    }
}
