/*
 * Wraps a host action's JSON and a user id as a patient scan query. It reads the patient id, the
 * action id and a table name from the action's properties, and builds the "PatientScan1" request
 * body. Each property reads the stored JSON again on every access, and nothing is cached.
 * IsScanRequest is a static test for whether an action is an open scan request.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace raldezo.VelsaTo
{
    public class PatientScanQuery : IPatientScanQuery
    {
        private JObject assistScanRequestJson;
        private string userid;
        public PatientScanQuery(JObject assistScanRequestJson, string userid)
        {
            this.assistScanRequestJson = assistScanRequestJson;
            this.userid = userid;
        }

        public string PatientId
        {
            get 
            {
                string ret;
                // Takes the first element of properties.patientid. If the path is missing or that
                // element is not a scalar, the result is null.
                JValue jValue = assistScanRequestJson.SelectToken("properties.patientid[0]") as JValue;
                if (jValue != null)
                {
                    ret = Convert.ToString(jValue.Value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ret = null;
                }
                return ret; 
            }
        }

        public JObject QueryJson
        {
            get
            {
                // The body has the shape
                // {"func":"PatientScan1","input":{"userid":u,"scan":{...properties...,"sqlfrom":"patients"}}}.
                JObject ret = new JObject();
                ret.Add(new JProperty("func", "PatientScan1"));
                JObject properties = assistScanRequestJson["properties"] as JObject;
                JObject input = new JObject(new JProperty("userid", userid));
                // Without a properties object, input holds only userid and has no scan member.
                if (properties != null)
                {
                    // The properties are deep-cloned so that adding sqlfrom does not change the
                    // stored request. JObject.Add throws if the properties already contain
                    // "sqlfrom".
                    JObject prms = (JObject)properties.DeepClone();
                    prms.Add("sqlfrom", this.SqlFrom);
                    input.Add("scan", prms);
                }
                ret.Add(new JProperty("input", input));

                return ret;
            }
        }

        public string ScanActionId
        {
            get
            {
                string ret;
                JValue jValue = assistScanRequestJson.SelectToken("actionid") as JValue;
                if (jValue != null)
                {
                    ret = Convert.ToString(jValue.Value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ret = null;
                }
                return ret;
            }
        }

        public string SqlFrom
        {
            get
            {
                string ret = null;
                JValue jValue = assistScanRequestJson.SelectToken("properties.sql") as JValue;
                if(jValue != null && jValue.Value is string)
                {
                    // Only the "SELECT * FROM name" form matches, in any letter case. For example,
                    // "select *\n from Patients where x" gives "Patients". A column list instead
                    // of * gives no match.
                    Match m = Regex.Match((string)jValue.Value, @"SELECT\s+\*\s+FROM\s+(?<FROM>[a-zA-Z0-9_]*)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        ret = m.Groups["FROM"].Value;
                    }
                }

                // The result is lower-cased and never null. It is "" when there is no match or
                // when properties.sql is not a string.
                ret = (ret ?? "").ToLowerInvariant();
                return ret;
            }
        }

        public static bool IsScanRequest(JObject hostActionJson)
        {
            bool ret = false;
            JValue nameJValue = hostActionJson.SelectToken("name") as JValue;
            JValue stateJValue = hostActionJson.SelectToken("state") as JValue;
            if(nameJValue != null && stateJValue != null)
            {
                // string.Equals(object) is true only for a string with exactly the same text, so
                // the name and state matches are case-sensitive.
                ret = "scanpatient".Equals(nameJValue.Value) && "open".Equals(stateJValue.Value);
            }
            return ret;
        }

        public override string ToString()
        {
            // This builds QueryJson on every call, which includes re-running the SQL regex.
            return $"PatientScanQuery:{this.ScanActionId}:{this.QueryJson}";
        }

        public string Userid
        {
            get
            {
                return userid;
            }
        }
    }
}
