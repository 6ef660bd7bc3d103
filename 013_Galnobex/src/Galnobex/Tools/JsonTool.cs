/*
 * Static helpers over Newtonsoft JSON: typed reads of one token by JSON path, conversions between
 * JSON and XML in both directions, and serialization of a JObject or JArray to indented bytes. The
 * readers all go through SelectSingleToken, so a missing path and a failing lookup both surface as
 * false or null rather than as an exception. The JSON-to-XML methods return null for empty input
 * and, on a conversion error, a small document holding an internalError element instead of
 * throwing. The XML-to-JSON methods taking text let malformed XML throw from LoadXml.
 */
using Galnobex.Tools.logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;

namespace Galnobex.Tools
{
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public static class JsonTool
    {
        /// <summary>
        /// Null json or any exception from SelectToken yields null, so callers cannot tell a bad
        /// path from an absent value.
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

        /// <summary>
        /// Returns false with value "" when the token is missing or cannot be cast to string, as
        /// for an object or array. A JSON null gives true with a null value, and a number 42 gives
        /// "42".
        /// </summary>
        public static bool SelectValue(JObject json, string path, out string value)
        {
            bool result = true;
            value = "";
            JToken tmpResult = null;
            try
            {
                tmpResult = SelectSingleToken(json, path);
                if (tmpResult != null)
                    value = (string)tmpResult;
                else
                    result = false;
            }
            catch
            {
                result = false;
            }
            finally
            {
                tmpResult = null;
            }
            return result;
        }

        public static bool SelectValue(JObject json, string path, out DateTime value)
        {
            bool result = true;
            // This is the value returned whenever the method yields false; the string is parsed
            // with the current culture.
            value = DateTime.Parse("1.1.1900");
            JToken tmpResult = null;
            try
            {
                tmpResult = SelectSingleToken(json, path);
                // A found token's text is parsed with Czech culture rules. A parse failure is
                // caught, leaving the fallback value and a false result.
                if (tmpResult != null)
                    value = DateTime.Parse(tmpResult.ToString(), CultureInfo.CreateSpecificCulture("cs-CZ"));
                else
                    result = false;
            }
            catch
            {
                result = false;
            }
            finally
            {
                tmpResult = null;
            }
            return result;
        }

        /// <summary>
        /// Reads the token as text first and then applies Int32.TryParse: "42" gives 42, while
        /// "4.2" or a missing path give false with value 0.
        /// </summary>
        public static bool SelectValue(JObject json, string path, out int value)
        {
            bool result = true;
            value = 0;
            string tmpResult;
            if (SelectValue(json, path, out tmpResult))
                result = Int32.TryParse(tmpResult, out value);
            else result = false;
            return result;
        }

        public static JToken SelectNode(JObject json, string path)
        {
            return SelectSingleToken(json, path);
        }

        /// <summary>
        /// Any parse failure, including JSON whose top level is an array rather than an object,
        /// gives null.
        /// </summary>
        public static JToken SelectNode(string json, string path)
        {
            try
            {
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

        public static XmlDocument JsonToXml(JObject json, string rootElement = "")
        {
            return JsonToXml(json?.ToString(), rootElement);
        }

        public static void JsonToXml(JObject json, string rootElement, out XmlDocument toXml)
        {
            JsonToXml(json?.ToString(), rootElement, out toXml);
        }

        /// <summary>
        /// Returns null when json is null or empty, because no document is produced; the temporary
        /// document is emptied after its text is taken.
        /// </summary>
        public static string JsonToXmlStr(JObject json, string rootElement)
        {
            string tmpResult = "";
            XmlDocument jsonXml;
            JsonToXml(json, rootElement, out jsonXml);
            tmpResult = jsonXml?.OuterXml;
            jsonXml?.RemoveAll();
            return tmpResult;
        }

        /// <summary>
        /// With an empty rootElement the JSON object must have a single top-level property to
        /// become the root element. Otherwise conversion fails and the error document is returned.
        /// </summary>
        public static XmlDocument JsonToXml(string json, string rootElement)
        {
            XmlDocument jsonXml = null;
            if (string.IsNullOrEmpty(json))
            {
                return jsonXml;
            }
            try
            {
                jsonXml = JsonConvert.DeserializeXmlNode(json, rootElement);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                // The message is escaped so characters such as < or & cannot break LoadXml.
                // Callers must look for this internalError document, since no exception reaches
                // them.
                string innerError = "<protokoly><internalError>" + SecurityElement.Escape(ex.Message) + "</internalError></protokoly>";
                jsonXml = new XmlDocument();
                jsonXml.LoadXml(innerError);
            }
            return jsonXml;
        }

        /// <summary>
        /// Same as the returning overload, but the document is delivered through toXml, which stays
        /// null for empty input.
        /// </summary>
        public static void JsonToXml(string json, string rootElement, out XmlDocument toXml)
        {
            toXml = null;
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            try
            {
                toXml = JsonConvert.DeserializeXmlNode(json, rootElement);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                string innerError = "<protokoly><internalError>" + SecurityElement.Escape(ex.Message) + "</internalError></protokoly>";
                toXml = new XmlDocument();
                toXml.LoadXml(innerError);
            }
        }

        /// <summary>
        /// LoadXml sits outside any try, so malformed XML text throws to the caller.
        /// </summary>
        public static string XmlToJsonStr(string xml)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(xml);
            return XmlToJsonStr(xdoc);
        }

        public static string XmlToJsonStr(XmlDocument xml)
        {
            return JsonConvert.SerializeXmlNode(xml);
        }

        public static JObject XmlToJson(string xml)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(xml);
            return XmlToJson(xdoc);
        }

        /// <summary>
        /// On failure this returns an object with a single internalError property holding the
        /// message rather than throwing.
        /// </summary>
        public static JObject XmlToJson(XmlDocument xml)
        {
            try
            {
                return JObject.Parse(XmlToJsonStr(xml));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                return new JObject(new JProperty("internalError", ex.Message));
            }
        }

        #region bytes from json
        /// <summary>
        /// The inner using must end before ToArray so the JsonTextWriter flushes its buffered text
        /// into the memory stream. ToArray still works even though disposing the writers has closed
        /// that stream.
        /// </summary>
        public static byte[] ConvertJsonToData(JObject sendingJson)
        {
            byte[] renewData = null;

            JsonSerializer jsonSerializer = null;
            try
            {
                jsonSerializer = JsonSerializer.Create(new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new StringEnumConverter() },
                    Formatting = Newtonsoft.Json.Formatting.Indented
                });

                using (var memTextStream = new MemoryStream())
                using (var streamWriter =
                    new StreamWriter(memTextStream))
                {
                    using (var jsonTextWriter =
                        new JsonTextWriter(streamWriter))
                    {
                        jsonSerializer.Serialize(jsonTextWriter, sendingJson);
                    }
                    renewData = memTextStream.ToArray();
                };
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                throw;
            }
            finally
            {
                jsonSerializer = null;
            }
            return renewData;
        }
        /// <summary>
        /// Same serialization as the JObject overload, applied to an array.
        /// </summary>
        public static byte[] ConvertJsonToData(JArray sendingJson)
        {
            byte[] renewData = null;

            try
            {
                JsonSerializer jsonSerializer = JsonSerializer.Create(new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new StringEnumConverter() },
                    Formatting = Newtonsoft.Json.Formatting.Indented
                });

                using (var memTextStream = new MemoryStream())
                using (var streamWriter =
                    new StreamWriter(memTextStream))
                {
                    using (var jsonTextWriter =
                        new JsonTextWriter(streamWriter))
                    {
                        jsonSerializer.Serialize(jsonTextWriter, sendingJson);
                    }
                    renewData = memTextStream.ToArray();
                };
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                throw;
            }
            return renewData;
        }
        #endregion

    }
}
