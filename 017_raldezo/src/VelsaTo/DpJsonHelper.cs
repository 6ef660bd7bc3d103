/*
 * Converts JSON replies into an XML tree of generic "n" elements, and reads the async cookie and
 * error fields from reply JSON. Each public method treats blank input and the literal text "null"
 * as having no content. The cookie and error readers catch parse failures, log them and return
 * null. The XML conversion does not catch them, so bad JSON propagates to its caller. The
 * conversion recurses through json2xmlNode, which writes one element per JSON token.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace raldezo.VelsaTo
{
    /// <summary>
    /// A helper class for some usefull operation on Json DTO objects used in VALVIVEX Assist
    /// </summary>
    public class DpJsonHelper
    {
        /// <summary>
        /// switch to control interface logging
        /// </summary>
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(DpJsonHelper).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(DpJsonHelper)}", "1");

        /// <summary>
        /// converts valvivex json response to valvivex xml
        /// </summary>
        public static XmlDocument ConvertJsonToValvivexXml(string json, long callResult)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{ System.Reflection.MethodBase.GetCurrentMethod().Name}|{DateTime.Now.ToString("o")}|{json}|{callResult}");
            XmlDocument cgmresponse = new XmlDocument();
            // With no resolver, this document cannot load external resources.
            cgmresponse.XmlResolver = null;
            XmlElement el = cgmresponse.CreateElement("callInfo");
            // The callResult attribute is always written, even when there is no JSON, so an empty
            // reply gives <callInfo callResult="0"/>.
            el.SetAttribute("callResult", Convert.ToString(callResult, CultureInfo.InvariantCulture));
            cgmresponse.AppendChild(el);
            if (!string.IsNullOrWhiteSpace(json) && !json.Trim().Equals("null"))
            {
                // JObject.Parse throws on invalid text or on a top-level array. This method does
                // not catch that.
                JObject jResponse = JObject.Parse(json);
                // The root object becomes one unnamed "n" child of callInfo. For example, {"a":1}
                // becomes <n type="JSON_OBJECT"><n name="a" type="JSON_INT" value="1"/></n>.
                json2xmlNode(cgmresponse.DocumentElement, jResponse);
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{ System.Reflection.MethodBase.GetCurrentMethod().Name}|{DateTime.Now.ToString("o")}|{json}|{callResult}|{cgmresponse?.OuterXml}");
            return el.OwnerDocument;
        }

        /// <summary>
        /// extracts asynccookie from valvivex valvivex dictionary
        /// </summary>
        public static string ExtractAsyncCookieFromJson(string json)
        {
            // The result stays null when the input is empty, does not parse, or has no scalar
            // "asynccookie".
            string asyncCookie = null;
            if (!string.IsNullOrWhiteSpace(json) && !json.Trim().Equals("null"))
            {
                try
                {
                    JObject jResponse = JObject.Parse(json);
                    // The "as JValue" cast gives null when the cookie is an object or an array, so
                    // those are ignored.
                    JValue jValue = jResponse["asynccookie"] as JValue;
                    if (jValue != null && jValue.Value != null)
                    {
                        // Non-string cookies are converted with the invariant culture, so a number
                        // 42 becomes "42".
                        asyncCookie = Convert.ToString(jValue.Value, CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    valvivex.lib.ValvivexContainer.LogException(ex, $"ExtractAsyncCookieFromJson failed|{json}", new StackTrace(true));
                }
            }
            return asyncCookie;
        }


        /// <summary>
        /// extracts exception from valvivex response, if present
        /// </summary>
        public static Exception Json2Exeption(string json)
        {
            // The result stays null unless all three error fields are found.
            Exception ret = null;
            string errorContext = null;
            string errorMessage = null;
            string moduleErrorCode = null;
            if (!string.IsNullOrWhiteSpace(json) && !json.Trim().Equals("null"))
            {
                try
                {
                    JObject jResponse = JObject.Parse(json);
                    errorContext = extractProperty(jResponse, "errorcontext");
                    errorMessage = extractProperty(jResponse, "errormessage");
                    moduleErrorCode = extractProperty(jResponse, "moduleerrorcode");
                }
                catch (Exception ex)
                {
                    valvivex.lib.ValvivexContainer.LogException(ex, $"Json2Exeption failed|{json}", new StackTrace(true));
                }
            }

            // If any one of the three fields is missing or blank, no exception is built and the
            // result is null.
            if (!string.IsNullOrWhiteSpace(errorContext) && !string.IsNullOrWhiteSpace(errorMessage) && !string.IsNullOrWhiteSpace(moduleErrorCode))
            {
                // For example, errormessage "Denied", moduleerrorcode "5" and errorcontext "scan"
                // give "Denied\r\n(5): scan".
                ret = new Exception($"{errorMessage}\r\n({moduleErrorCode}): {errorContext}");
            }
                
            return ret;
        }

        /// <summary>
        /// Returns null for a missing property, a JSON null, or an object or array value. Any other
        /// scalar is converted with the invariant culture.
        /// </summary>
        private static string extractProperty(JObject jObject, string propertyname)
        {
            string ret = null;
            JValue jValue = jObject[propertyname] as JValue;
            if (jValue != null && jValue.Value != null)
            {
                ret = Convert.ToString(jValue.Value, CultureInfo.InvariantCulture);
            }
            return ret;
        }

        private static void json2xmlNode(XmlNode el, JToken value)
        {
            // OwnerDocument is null only when el is the XmlDocument itself, so in that case el is
            // cast and used to create the element.
            XmlElement node = (el.OwnerDocument ?? (XmlDocument)el).CreateElement("n");
            // A property adds its name as an attribute and is then replaced by its value, so the
            // type switch below only sees values.
            if (value.Type == JTokenType.Property)
            {
                JProperty jProperty = (JProperty)value;
                node.SetAttribute("name", jProperty.Name);
                value = jProperty.Value;
            }
            switch (value.Type)
            {
                case JTokenType.Null:
                    node.SetAttribute("type", "JSON_NULL");
                    break;
                case JTokenType.Object:
                case JTokenType.Array:
                    // This inner switch only picks the type label. Objects and arrays then recurse
                    // the same way.
                    switch (value.Type)
                    {
                        case JTokenType.Object:
                            node.SetAttribute("type", "JSON_OBJECT");
                            break;
                        case JTokenType.Array:
                            node.SetAttribute("type", "JSON_ARRAY");
                            break;

                    }
                    // An object's children are JProperty tokens and so get name attributes. Array
                    // items have no names, and their order is kept.
                    foreach (JToken child in ((JContainer)value).Children())
                    {
                        json2xmlNode(node, child);
                    }
                    break;
                case JTokenType.String:
                    node.SetAttribute("type", "JSON_STRING");
                    node.SetAttribute("value", ((JValue)value).Value<string>());
                    break;
                case JTokenType.Integer:
                    node.SetAttribute("type", "JSON_INT");
                    // An integer is written through long with the invariant culture, so -7 becomes
                    // "-7".
                    node.SetAttribute("value", ((JValue)value).Value<long>().ToString(CultureInfo.InvariantCulture));
                    break;
                case JTokenType.Float:
                    node.SetAttribute("type", "JSON_FLOAT");
                    // The "R" round-trip format keeps the double exact, so 0.1 is written as "0.1"
                    // and not as a longer digit string.
                    node.SetAttribute("value", ((JValue)value).Value<double>().ToString("R", CultureInfo.InvariantCulture));
                    break;
                case JTokenType.Boolean:
                    node.SetAttribute("type", "JSON_BOOL");
                    // Boolean.ToString writes "True" or "False" with a capital first letter.
                    node.SetAttribute("value", ((JValue)value).Value<bool>().ToString(CultureInfo.InvariantCulture));
                    break;
                // Other scalar token types, such as dates, are written as strings with the
                // invariant culture. JObject.Parse turns ISO date strings into date tokens by
                // default, so those strings reach this case.
                default:
                    node.SetAttribute("type", "JSON_STRING");
                    node.SetAttribute("value", Convert.ToString(((JValue)value).Value<object>(), CultureInfo.InvariantCulture));

                    Trace.WriteLine($"Unexpected json token type {value.Type}");
                    break;
            }

            // Children are added to node before node is added to its parent, so the XML keeps the
            // JSON order.
            el.AppendChild(node);
        }

    }


}
