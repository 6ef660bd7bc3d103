/*
 * Reads a dot-separated, base64url-encoded token whose first segment is the header and second the
 * payload, each a JSON object. The payload is decoded eagerly in the constructor through the
 * payloadBase64 setter. That setter also fills TenantSapId, CorporateAccountSapId, Modules and
 * MarketingAttributes from the tenantPayload claim. The header is decoded lazily on first access
 * and cached. Missing segments, undecodable text and non-JSON text are recorded as an
 * "errorMessage" entry in the affected dictionary rather than thrown, and no segment beyond the
 * second is examined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace raldezo.Tokeny
{
    [Guid("3825F4A4-0F5E-4FC6-993B-6A0972659743")]
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [System.ComponentModel.Description("Jednoduchý reader Tokenů založených na JObject. Pouze čte hodnoty, neumí validovat ani měnit token.")]
    public class SimpleTokenReader : ITokenReader, IDisposable
    {
        #region Vlastnosti
        /// <summary>
        /// Null when the token is null or empty; otherwise it holds the result of splitting on '.',
        /// with at least one element.
        /// </summary>
        private readonly string[] partOfTokenInBase64;

        /// <summary>
        /// Built on first read and cached in _header, so later reads return the same dictionary.
        /// Its values are JSON tokens from the parsed header.
        /// </summary>
        public Dictionary<string, object> Header
        {
            get
            {
                if (_header != null)
                {
                    return _header;
                }

                _header = new Dictionary<string, object>();
                // An empty token leaves the segment array null, which lands here.
                if (partOfTokenInBase64 == null || partOfTokenInBase64.Length < 1)
                {
                    _header.Add("errorMessage", "Token neobsahuje část \'Header\'.");
                    return _header;
                }

                string json;
                try
                {
                    // Decode throws for an empty segment or bad base64url, for example in a token
                    // starting with ".", and that is turned into an error entry.
                    json = Decode(partOfTokenInBase64[0]);
                }
                catch
                {
                    _header.Add("errorMessage", "Token neobsahuje validní formát pro \'Header\'.");
                    return _header;
                }

                if (IsValidJson(json))
                {
                    foreach (var pair in JObject.Parse(json))
                    {
                        _header.Add(pair.Key, pair.Value);
                    }
                }
                else
                {
                    _header.Add("errorMessage", "\'Header neobsahuje\' validní json formát.");
                }
                return _header;
            }
        }
        private Dictionary<string, object> _header { get; set; }

        public string TenantSapId { get; private set; }
        public string CorporateAccountSapId { get; private set; }
        public DateTime? ValidTo => ExctractTimeStamp("exp");
        public DateTime? ValidFrom => ExctractTimeStamp("iat");
        public bool Disposing { get; private set; } = false;
        public Dictionary<string, object> Payload { get; private set; } = new Dictionary<string, object>();
        public List<ITokenModule> Modules { get; set; } = new List<ITokenModule>();
        public List<ITokenMarketingAttr> MarketingAttributes { get; set; } = new List<ITokenMarketingAttr>();
        /// <summary>
        /// Write-only. Each assignment clears Modules, MarketingAttributes and Payload before
        /// parsing, so they reflect only the latest value.
        /// </summary>
        private string payloadBase64
        {
            set
            {
                Modules?.Clear();
                MarketingAttributes?.Clear();
                Payload?.Clear();
                // The check on the value comes first, so when the token was null or empty the
                // still-null segment array is never dereferenced.
                if (string.IsNullOrEmpty(value) || partOfTokenInBase64.Length < 2)
                {
                    Payload.Add("errorMessage", "Token neobsahuje část Payload.");                    
                    return;
                }

                try
                {
                    string json = Decode(value);
                    if (IsValidJson(json))
                    {
                        foreach (var pair in JObject.Parse(json))
                        {
                            Payload.Add(pair.Key, pair.Value);
                        }
                        // tenantPayload has to be a JSON object. A missing or non-object claim
                        // leaves the tenant and corporate account IDs null and both lists empty.
                        var jsonTenant = PayloadValue("tenantPayload") as JObject;

                        if (jsonTenant != null)
                        {
                            string val;
                            SelectValue(jsonTenant, "tenantSapId", out val);
                            TenantSapId = val;
                            SelectValue(jsonTenant, "corporateAccountSapId", out val);
                            CorporateAccountSapId = val;

                            var tp = JsonConvert.DeserializeObject<TenantPayload>(jsonTenant.ToString());
                            // Items that are not JSON objects are skipped, and a missing value
                            // becomes an empty string.
                            foreach (var item in tp.marketingAttributes)
                            {
                                var jma = item as JObject;
                                if (jma != null)
                                {
                                    var ma = new TokenMarketingAttr {
                                        Name = (string)jma?.SelectToken("name"),
                                        Value = (string)jma?.SelectToken("value") ?? ""
                                    };
                                    MarketingAttributes.Add(ma);
                                }
                            }

                            foreach (var item in tp.modules)
                            {
                                var jmdl = item as JObject;
                                if (jmdl != null)
                                {
                                    // A missing or null count becomes 0.
                                    var m = new TokenModule {
                                        Product = (string)jmdl?.SelectToken("product"),
                                        Code = (string)jmdl?.SelectToken("code"),
                                        Count = (int?)jmdl?.SelectToken("count") ?? 0
                                    };
                                    Modules.Add(m);
                                }
                            }
                        }
                    }
                    else
                    {
                        Payload.Add("errorMessage", "Payload neobsahuje validní json formát.");                        
                    }

                }
                catch(Exception e)
                {
                    // Catches anything thrown while decoding or mapping and keeps its message.
                    // Entries and list items added before the failure stay in place.
                    Payload.Add("errorMessage", "Při zpracování tokenu došlo k neočekávané chybě (" + e.Message +  ").");                    
                }

            }
        }
        #endregion

        /// <summary>
        /// A token without '.' splits into one element, so reading index 1 throws
        /// IndexOutOfRangeException and ends in the same "no payload" entry as an empty token. For
        /// "a.b.c" the payload segment is "b".
        /// </summary>
        public SimpleTokenReader(string encodedencodedToken)
        {
            if (string.IsNullOrEmpty(encodedencodedToken))
            {
                payloadBase64 = null;
                return;
            }

            try
            {

                partOfTokenInBase64 = encodedencodedToken.Split('.');
                payloadBase64 = partOfTokenInBase64[1];
            }
            catch
            {
                payloadBase64 = null;
            }
        }
        /// <summary>
        /// Runs once, and later calls return at once. It empties the header and payload
        /// dictionaries but leaves Modules and MarketingAttributes filled. A header never read
        /// before disposal is still decoded on a later read, since only an existing cache is
        /// cleared.
        /// </summary>
        public void Dispose()
        {
            if (Disposing)
            {
                return;
            }
            Disposing = true;
            _header?.Clear();
            Payload?.Clear();
        }

        /// <summary>
        /// The finalizer reuses Dispose, which only touches managed collections.
        /// </summary>
        ~SimpleTokenReader()
        {
            Dispose();
        }

        #region Datove metody
        /// <summary>
        /// Returns null when the key is absent. Reading Header here decodes the header if it has
        /// not been decoded yet.
        /// </summary>
        public object HeaderValue(String key)
        {
            if (Header.TryGetValue(key, out var value))
            {
                return value;
            }

            return null;
        }

        public object PayloadValue(String key)
        {
            if (Payload.TryGetValue(key, out var value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// The base reader refuses XML conversion; overriding types supply their own.
        /// </summary>
        public virtual XmlDocument ToXml(Dictionary<string, System.Object> part)
        {
            throw new NotSupportedException("Převod tokenu do XML není podporován.");
        }

        /// <summary>
        /// Matches Code ignoring case and returns a new list, which is empty when nothing matches.
        /// </summary>
        public List<ITokenModule> FindModules(string code)
        {
            return Modules.Where(m => string.Equals(m.Code, code, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Returns the first attribute whose name matches ignoring case, or null.
        /// </summary>
        public ITokenMarketingAttr FindMarketingAttribute(string attributeName)
        {
            return MarketingAttributes.Find(a => string.Equals(a.Name, attributeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Treats the value as seconds since the Unix epoch, taken as UTC, and converts it to the
        /// local time zone. For example, 86400 is midnight UTC one day after the epoch, shifted by
        /// the local offset.
        /// </summary>
        protected DateTime JavaTimeStampToDateTime(double javaTimeStamp)
        {
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0);
            return TimeZoneInfo.ConvertTimeFromUtc(dateTime.AddSeconds(javaTimeStamp), TimeZoneInfo.Local);
        }

        /// <summary>
        /// Null when the claim is missing or its text does not parse as a number in the current
        /// culture.
        /// </summary>
        private DateTime? ExctractTimeStamp(string path)
        {
            object value = PayloadValue(path);
            if (value != null)
            {
                if (double.TryParse(value.ToString(), out double it))
                {
                    return JavaTimeStampToDateTime(it);
                }
            }

            return null;
        }

        private String Decode(string base64EncodedData)
        {
            if (string.IsNullOrEmpty(base64EncodedData))
            {
                throw new ArgumentNullException("Parameter base64EncodedData cannot be empty.");
            }

            byte[] base64EncodedBytes;
            try
            {
                // The catch only rethrows, so format errors reach the caller unchanged.
                base64EncodedBytes = Convert.FromBase64String(NormalizeEncodedBase64(base64EncodedData));
            }
            catch (FormatException)
            {
                throw;
            }

            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Converts base64url to standard base64 and restores padding. A length of 6 leaves
        /// remainder 2 and gets "==", making 8. Remainder 3 gets "=". Remainder 1 cannot come from
        /// valid encoding and throws FormatException.
        /// </summary>
        private String NormalizeEncodedBase64(string base64EncodedData)
        {
            base64EncodedData = base64EncodedData.Replace('-', '+').Replace('_', '/');
            switch (base64EncodedData.Length % 4)
            {
                case 2: base64EncodedData += "=="; goto case 0;
                case 3: base64EncodedData += "="; goto case 0;
                case 0: break;
                default: throw new FormatException("Invalid Base64 URL encoding.");
            }
            return base64EncodedData;
        }

        private bool IsValidJson(string strInput)
        {
            if (string.IsNullOrWhiteSpace(strInput)) { return false; }
            else
            {
                strInput = strInput.Trim();
                // Only object- or array-shaped text is parsed; anything else returns false without
                // an exception.
                if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                    (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
                {
                    try
                    {
                        Newtonsoft.Json.Linq.JToken.Parse(strInput);
                        return true;
                    }
                    catch (JsonReaderException)
                    {
                        return false;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        #region Pomocné metody
        /// <summary>
        /// Returns false, leaving value null, when the path finds nothing or the token cannot be
        /// cast to string, as for objects and arrays. The callers here ignore the result and use
        /// value.
        /// </summary>
        private bool SelectValue(JObject json, string path, out string value)
        {
            bool retveal = true;
            value = null;
            JToken token = null;
            try
            {
                
                token = SelectSingleToken(json, path);
                if (token != null)
                {
                    value = (string)token;
                }else
                {
                    retveal = false;
                }                
            }
            catch
            {
                retveal = false;
            }
            finally
            {
                token = null;
            }

            return retveal;
        }

        /// <summary>
        /// SelectToken uses JSONPath syntax, so a plain name like "tenantSapId" selects a direct
        /// child. Path errors and a null object both give null.
        /// </summary>
        private Newtonsoft.Json.Linq.JToken SelectSingleToken(JObject json, string path)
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
        #endregion
    }
}
