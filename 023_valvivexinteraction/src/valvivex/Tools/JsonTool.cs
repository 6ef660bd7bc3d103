/*
 * Static helpers that look up values in JSON by path, convert between JSON and XML, and serialize
 * JSON to bytes. Every lookup goes through SelectSingleToken, which turns any query error into a
 * null token. The typed SelectValue overloads therefore report failure through their bool result
 * and leave a fallback in the out value. The JSON-to-XML methods log a conversion error and return
 * a small error document instead of throwing. The XML-to-JSON methods parse the XML outside any
 * guard, and the byte converters log and rethrow.
 */
using valvivex.interaction.logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace valvivex.Tools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public static class JsonTool
    {
        /// <summary>
        /// SelectToken throws on a malformed path or when more than one token matches. Both cases
        /// come back as null here, as does a null json.
        /// </summary>
        private static JToken SelectSingleToken(JObject json, string path)
        {
            try
            {
                return json?.SelectToken(path);
            }
            catch
            {
                return null;
            }
        }


        public static bool SelectValue(JObject json, string path, out string value)
        {
            Boolean val = true;
            // The out value is an empty string on every failure path, so callers can read it
            // without checking the result.
            value = "";
            JToken token = null;
            try
            {
                token = SelectSingleToken(json, path);
                // The string cast also turns numbers and booleans into text, for example 42 into
                // "42". An object or array throws, and the catch returns false.
                if (token != null) value = (string)token;
                else
                    val = false;
            }
            catch
            {
                val = false;
            }
            finally
            {
                token = null;
            }
            return val;
        }


        public static bool SelectValue(JObject json, string path, out DateTime value)
        {
            Boolean val = true;
            // The fallback is parsed with the current thread culture and is what callers get back
            // whenever the result is false.
            value = DateTime.Parse("1.1.1900");
            JToken token = null;
            try
            {
                token = SelectSingleToken(json, path);
                // Token text is parsed with the Czech culture, so the day comes before the month.
                // Text that fails to parse returns false and keeps the fallback value.
                if (token != null)
                    value = DateTime.Parse(token.ToString(), System.Globalization.CultureInfo.CreateSpecificCulture("cs-CZ"));
                else
                    val = false;
            }
            catch
            {
                val = false;
            }
            finally
            {
                token = null;
            }
            return val;
        }

        public static bool SelectValue(JObject json, string path, out int value)
        {
            value = 0;
            string myValue;
            // Reuses the string lookup. For example, "42" gives 42 and true, while "4.2", empty
            // text or a missing path gives false and 0.
            if (!SelectValue(json, path, out myValue))
                return false;
            else
                return Int32.TryParse(myValue, out value);
        }

        public static JToken SelectNode(JObject json, string path)
        {
            return SelectSingleToken(json, path);
        }

        public static JToken SelectNode(string json, string path)
        {
            try
            {
                // Malformed JSON makes JObject.Parse throw, and the catch turns that into null. A
                // null result can therefore mean either bad JSON or no match.
                return SelectSingleToken(JObject.Parse(json), path);
            }
            catch
            {
                return null;
            }
            finally
            {

            }
        }

        public static System.Xml.XmlDocument JsonToXml(JObject json, string rootElement = "")
        {
            // A null json becomes a null string, which the string overload returns as a null
            // document.
            return JsonToXml(json?.ToString(), rootElement);
        }

        public static void JsonToXml(JObject json, string rootElement, out System.Xml.XmlDocument toXml)
        {
            JsonToXml(json?.ToString(), rootElement, out toXml);
        }

        public static String JsonToXmlStr(JObject json, string rootElement)
        {
            XmlDocument toXml;
            JsonToXml(json, rootElement, out toXml);
            // When json is null or empty no document is built, and the result is null.
            string myret = toXml?.OuterXml;
            // The document is cleared only after its text has been copied out, because the string
            // is all this method returns.
            toXml?.RemoveAll();
            return myret;
        }

        public static System.Xml.XmlDocument JsonToXml(string json, string rootElement)
        {
            System.Xml.XmlDocument xmlDoc = null;
            // Null or empty text returns null rather than the error document.
            if (string.IsNullOrEmpty(json)) return xmlDoc;
            try
            {
                // rootElement names the root element that wraps the converted JSON properties.
                xmlDoc = JsonConvert.DeserializeXmlNode(json, rootElement);
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
                // The message is escaped so that characters such as < or & in it cannot break the
                // error document.
                string xml = @"<protokoly><internalError>" + System.Security.SecurityElement.Escape(exc.Message) + "</internalError></protokoly>";
                xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);
            }
            return xmlDoc;
        }

        public static void JsonToXml(string json, string rootElement, out System.Xml.XmlDocument toXml)
        {
            toXml = null;
            if (string.IsNullOrEmpty(json)) return;
            try
            {
                toXml = JsonConvert.DeserializeXmlNode(json, rootElement);
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
                string xml = @"<protokoly><internalError>" + System.Security.SecurityElement.Escape(exc.Message) + "</internalError></protokoly>";
                toXml = new XmlDocument();
                toXml.LoadXml(xml);
            }
        }

        public static string XmlToJsonStr(string xml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws on malformed XML, and nothing here catches it.
            xmlDoc.LoadXml(xml);
            return XmlToJsonStr(xmlDoc);
        }

        public static string XmlToJsonStr(XmlDocument xml)
        {
            return JsonConvert.SerializeXmlNode(xml);
        }

        public static JObject XmlToJson(string xml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            // Malformed XML throws from LoadXml before the guarded conversion is reached.
            return XmlToJson(xmlDoc);
        }

        public static JObject XmlToJson(XmlDocument xml)
        {
            JObject result;
            try
            {
                result = JObject.Parse(XmlToJsonStr(xml));
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
                // A conversion failure yields an object with a single internalError property that
                // holds the message.
                result = new JObject(new JProperty("internalError", exc.Message));
            }
            return result;
        }

        public static Byte[] ConvertJsonToData(JObject sendingJson)
        {
            Byte[] rawBytes = null;
            JsonSerializer ser = null;
            try
            {
                // Enums are written as their names, and the output is indented.
                ser = JsonSerializer.Create(new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter>
                   {
                       new Newtonsoft.Json.Converters.StringEnumConverter(),
                   },
                    Formatting = Newtonsoft.Json.Formatting.Indented
                });
                // The writers must be disposed before ToArray so their buffered text reaches the
                // MemoryStream. ToArray still works after the StreamWriter has closed the stream.
                using (var ms = new MemoryStream())
                {

                    using (var sw = new StreamWriter(ms))
                    using (var jtw = new JsonTextWriter(sw))
                    {
                        ser.Serialize(jtw, sendingJson);
                    }
                    rawBytes = ms.ToArray();
                }
                return rawBytes;
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
                // The exception is logged here and then rethrown, so the caller still sees the
                // failure.
                throw;
            }
            finally
            {
                ser = null;
            }
        }

        /// <summary>
        /// Uses the same serializer settings as the JObject overload, for a top-level array.
        /// </summary>
        public static Byte[] ConvertJsonToData(JArray sendingJson)
        {
            Byte[] rawBytes = null;

            try
            {
                var ser = JsonSerializer.Create(new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter>
                   {
                       new Newtonsoft.Json.Converters.StringEnumConverter(),
                   },
                    Formatting = Newtonsoft.Json.Formatting.Indented
                });
                using (var ms = new MemoryStream())
                {

                    using (var sw = new StreamWriter(ms))
                    using (var jtw = new JsonTextWriter(sw))
                    {
                        ser.Serialize(jtw, sendingJson);
                    }
                    rawBytes = ms.ToArray();
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
                throw;
            }
            return rawBytes;
        }
    }
}
