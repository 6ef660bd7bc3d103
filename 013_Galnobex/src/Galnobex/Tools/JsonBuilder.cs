/*
 * Turns a medication XML document into a flat JObject: each Medicament element directly under the
 * root becomes a drug object, and the root's AllowLio, Token and StateCodes children become
 * top-level properties. All the work runs inside one try, so any failure is logged with the
 * partial state and rethrown. The finally block always empties the caller's input document, so the
 * passed Xml cannot be reused after the call, whether it succeeded or not.
 */
using Galnobex.Tools.logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace Galnobex.Tools
{
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public static class JsonBuilder
    {


        #region ConvertCodeToJson(xmlCode, tokenSerice)
        public static JObject ConvertCodeToJson(Xml xml, valvivex.lib.Token.ITokenService tokenService)
        {
            JObject tmpResult = new JObject();
            JArray drugs = new JArray();
            JArray prescCodesJson = null;
            try
            {
                prescCodesJson = JsonConvert.DeserializeObject<JArray>("[]");

                #region tmpResult.drugs
                // Queries are prefixed with the actual root name and evaluated from the document
                // node, so any root name works, but only direct children of the root are read.
                var roorElementName = xml.DocumentElement.Name;
                var xmlNodes = xml.SelectNodes($@"{roorElementName}/Medicament");
                foreach (XmlNode xmlNode in xmlNodes)
                {
                    JObject drug = new JObject();
                    if (xmlNode.Attributes["code"] != null)
                    {
                        drug.Add(new JProperty("code", xmlNode.Attributes["code"].InnerText));
                    }
                    if (xmlNode.InnerText != null)
                    {
                        drug.Add(new JProperty("name", xmlNode.InnerText));
                    }
                    if (xmlNode.Attributes["atc"] != null)
                    {
                        drug.Add(new JProperty("atcCode", xmlNode.Attributes["atc"].InnerText));
                    }
                    if (xmlNode.Attributes["atcname"] != null)
                    {
                        drug.Add(new JProperty("atcName", xmlNode.Attributes["atcname"].InnerText));
                    }
                    // A flag is true only for "1" or any casing of "true", and a missing attribute
                    // falls back to "false". So "TRUE" gives true, while "yes" or "0" give false;
                    // permanent and AllowLio follow the same rule.
                    var presc = xmlNode.Attributes["prescribed"]?.InnerText ?? "false";
                    drug.Add(new JProperty("presc", presc == "1" || presc.ToLower() == "true"));
                    var perm = xmlNode.Attributes["permanent"]?.InnerText ?? "false";
                    drug.Add(new JProperty("permanent", perm == "1" || perm.ToLower() == "true"));
                    drugs.Add(drug);
                }
                if (drugs.Count > 0)
                {
                    // The drugs array is stored as its JSON text, not as a nested array, and the
                    // property is left out when no Medicament element exists. Because it is
                    // already text, clearing drugs in the finally block does not change the
                    // result.
                    tmpResult.Add(new JProperty("drugs", drugs.ToString()));
                }
                #endregion

                #region tmpResult.allowLio
                var strLio = xml.SelectSingleNode($@"{roorElementName}/AllowLio")?.InnerText ?? "false";
                bool allowLio = strLio == "1" || strLio.ToLower() == "true";
                // Unlike the other properties, allowLio is always present, and it is false when
                // the element is missing.
                tmpResult.Add(new JProperty("allowLio", allowLio));
                #endregion

                #region tmpResult.token
                var token = xml.SelectSingleNode($@"{roorElementName}/Token")?.InnerText;
                if (!string.IsNullOrEmpty(token))
                {
                    tmpResult.Add(new JProperty("token", token));
                }
                #endregion

                #region tmpResult.stateDrugCode
                if (xml.SelectSingleNode($@"{roorElementName}/StateCodes") != null)
                {
                    var stateCodes = xml.SelectSingleNode($@"{roorElementName}/StateCodes").InnerText.ToLower();
                    // Keeps at most the first two characters of the lower-cased text: "CZE" yields
                    // "cz", "A" yields "a" and an empty element yields "".
                    tmpResult.Add(new JProperty("stateDrugCode", stateCodes.Substring(0, Math.Min(2, stateCodes.Length))));
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Logs the input, the partial drug list and the partial result, then rethrows so
                // the caller still receives the original exception.
                Logger.Exception(ex, false, new LoggerParams("xml", xml?.OuterXml),
                    new LoggerParams("drugs", drugs.ToString()), new LoggerParams("prescDrugCodes", prescCodesJson.ToString()),
                    new LoggerParams("res", tmpResult?.ToString()));
                throw;
            }
            finally
            {
                // Runs on every path, so the input document is emptied even on success.
                xml.RemoveAll();
                drugs.RemoveAll();
                prescCodesJson = null;
            }
            Logger.Result(new LoggerParams("return", tmpResult.ToString()));
            return tmpResult;
        }
        #endregion
    }
}
