/*
 * Holds the two kinds of scan query result. ScanQueryResult reads the error code, rows and table
 * name from the server's JSON reply each time they are accessed. QueryFailedResult reports a fixed
 * error code "2" with no rows, and takes its table name from the failed query. FakeQueryProcessor
 * returns a fixed one-row reply that echoes the query's table name.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace raldezo.VelsaTo
{
    internal class FakeQueryProcessor
    {
        public IScanQueryResult Query(IPatientScanQuery query)
        {
            // The table name is joined into the JSON text, so the reply reports whatever table the
            // query names.
            return new ScanQueryResult(JObject.Parse("{\"rows\":[{\"id\": \"1\", \"created\": \"20140112000000000\"}],\"tablename\": \"" + query.SqlFrom + "\"}"));
        }
    }
    public class QueryFailedResult : IScanQueryResult
    {
        private Exception ex;
        private IPatientScanQuery query;
        public QueryFailedResult(Exception ex, IPatientScanQuery query)
        {
            this.ex = ex;
            this.query = query;
        }

        public string ModuleErrorCode
        {
            get
            {
                // This code is "2" no matter which exception caused the failure.
                return "2";
            }
        }

        public IDictionary<string, string>[] Rows
        {
            get
            {
                return new IDictionary<string, string>[0];
            }
        }

        public string TableName
        {
            get
            {
                // A null query or a blank SqlFrom gives "". Otherwise the name is lower-cased,
                // which matches PatientScanQuery's own output.
                return (query != null && !string.IsNullOrWhiteSpace(query.SqlFrom)) ? query.SqlFrom.ToLowerInvariant() : "";
            }
        }

        public override string ToString()
        {
            return $"QueryFailedResult:{ex}";
        }
    }

    public class ScanQueryResult : IScanQueryResult
    {
        private JObject serverResponse;
        public ScanQueryResult(JObject serverResponse)
        {
            this.serverResponse = serverResponse;
        }
        public string ModuleErrorCode
        {
            get
            {
                // The default is "0". A missing code, or a code that is not a string such as the
                // number 5, also gives "0".
                string ret = "0";
                JValue jValue = serverResponse.SelectToken("moduleErrorCode") as JValue;

                if (jValue != null && jValue.Value is string)
                {
                    ret = (string)jValue.Value;
                }

                return ret;
            }
        }

        public IDictionary<string, string>[] Rows
        {
            get
            {
                Queue<IDictionary<string, string>> ret = new Queue<IDictionary<string, string>>();
                JArray rows = serverResponse.SelectToken("rows") as JArray;
                // A reply with no "rows" array gives an empty array, not null.
                if (rows == null)
                {
                    return ret.ToArray();
                }
                // Each element must be a JSON object. Any other element makes the cast throw
                // InvalidCastException.
                foreach (JObject row in rows)
                {
                    Dictionary<string, string> r = new Dictionary<string, string>();
                    foreach (JProperty prop in row.Properties())
                    {
                        // A string value gives its raw text with no quotes, a JSON null gives "",
                        // and a nested object or array gives its JSON text.
                        r.Add(prop.Name, prop.Value.ToString());
                    }
                    ret.Enqueue(r);
                }

                return ret.ToArray();
            }
        }

        public string TableName
        {
            get
            {
                // A missing or non-string tablename gives "", so this property is never null.
                string ret = "";
                JValue jValue = serverResponse.SelectToken("tablename") as JValue;

                if (jValue != null && jValue.Value is string)
                {
                    ret = (string)jValue.Value;
                }

                return ret;
            }
        }

        public override string ToString()
        {
            return $"ScanQueryResult:{serverResponse}";
        }
    }
}
