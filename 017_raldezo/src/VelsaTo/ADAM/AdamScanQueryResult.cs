/*
 * Reads a scan query result out of an XML element: the result element holds zero or more "rows"
 * children, and each becomes a table whose "row" children turn into name-to-value dictionaries.
 * Nothing is cached, so every property access walks the XML again and builds new table objects and
 * dictionaries. The result-level Rows and TableName forward to the first table. A table with no
 * tableName of its own falls back to the attribute on its parent element. Each getter writes
 * timestamped entry ("+") and exit ("-") lines to Trace when its BooleanSwitch is enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace raldezo.VelsaTo.ADAM {

    /// <summary>
    /// Adam query result.
    /// </summary>
    public class AdamScanQueryResult : IScanQueryResult, IScanQueryResult2 {

        /// <summary>
        /// Trace switch named after the lowercased class name; the default value "1" leaves tracing
        /// on unless the application configuration turns the switch off.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(
           typeof(AdamScanQueryResult).Name.ToLowerInvariant(),
           "Protokoluje rozhranni " + typeof(AdamScanQueryResult).ToString(),
           "1");

        /// <summary>
        /// Result element passed in by the caller; every property reads from it on demand, so later
        /// changes to the XML show up in the next read.
        /// </summary>
        private XmlElement adamResultElement;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="adamResultElement"></param>
        public AdamScanQueryResult(XmlElement adamResultElement) {
            this.adamResultElement = adamResultElement;
        }

        /// <summary>
        /// Module error code.
        /// </summary>
        public string ModuleErrorCode {
            get {
                // XmlElement.GetAttribute returns an empty string, not null, when the attribute is
                // absent.
                return this.adamResultElement.GetAttribute("moduleErrorCode");
            }
        }

        /// <summary>
        /// Rows.
        /// </summary>
        public IDictionary<string, string>[] Rows {
            get {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Rows.get|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                IDictionary<string, string>[] rwa;
                // Tables never returns null, so this yields null only when there are no rows
                // children; each reference to Tables here builds a fresh array from the XML.
                if ((Tables != null) && (Tables.Length > 0)) {
                    rwa = Tables[0].Rows;
                }
                else {
                    rwa = null;
                }
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Rows.get|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), rwa != null ? rwa.Length.ToString() : "null"));
                return rwa;
            }
        }

        /// <summary>
        /// Table name.
        /// </summary>
        public string TableName {
            get {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TableName.get|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                string tnv;
                // Same first-table rule as Rows: with no rows children the name is null rather
                // than empty.
                if ((Tables != null) && (Tables.Length > 0)) {
                    tnv = Tables[0].TableName;
                }
                else {
                    tnv = null;
                }
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-TableName.get|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), tnv != null ? tnv.Length.ToString() : "null"));
                return tnv;
            }
        }

        public IScanQueryResultTable[] Tables {
            get {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Tables.get|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                Queue<IScanQueryResultTable> tables = new Queue<IScanQueryResultTable>();
                // The relative XPath selects only direct rows children of the result element, and
                // the FIFO queue keeps them in document order.
                foreach (XmlElement rowsElement in this.adamResultElement.SelectNodes("rows")) {
                    AdamScanQueryResultTable query = new AdamScanQueryResultTable(rowsElement);
                    tables.Enqueue(query);
                }
                var ret = tables.ToArray();
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Tables.get|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ret.Length));
                return ret;
            }
        }

        /// <summary>
        /// In string format.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Rows is read once into a local, so the row count and the null test use the same
            // array.
            var rows = this.Rows;
            return string.Format("AdamScanQueryResult|{0}|{1}|{2}|{3}", this.ModuleErrorCode, this.TableName, rows != null ? rows.Length.ToString() : "null", this.adamResultElement != null ? this.adamResultElement.OuterXml : "null");
        }
    }

    /// <summary>
    /// Scan query result table.
    /// </summary>
    class AdamScanQueryResultTable : IScanQueryResultTable {

        /// <summary>
        /// Trace switch for the table class, built the same way as the result class's switch but
        /// named after this class.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(
           typeof(AdamScanQueryResultTable).Name.ToLowerInvariant(),
           "Protokoluje rozhranni " + typeof(AdamScanQueryResultTable).ToString(),
           "1");

        private XmlElement rowsElement;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rowsElement"></param>
        public AdamScanQueryResultTable(XmlElement rowsElement) {
            this.rowsElement = rowsElement;
        }

        /// <summary>
        /// Column names.
        /// </summary>
        public string[] ColumnNames {
            get {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ColumnNames.get|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                string[] retcn;
                var columnNames = this.rowsElement.GetAttribute("columnNames");
                if (!string.IsNullOrEmpty(columnNames)) {
                    // Splits on commas and lowercases each part without trimming, so "Id, Name"
                    // gives "id" and " name".
                    retcn = columnNames.Split(new char[] { ',' }).Select(
                        (string col) => {
                            return col.ToLowerInvariant();
                        }).ToArray();
                }
                else {
                    Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|rows[@columnNames] is null", ssIntf.DisplayName));
                    // An absent or empty attribute yields an empty array rather than null, so
                    // callers can iterate without a null check.
                    retcn = new string[] { };
                }
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ColumnNames.get|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retcn.Length));
                return retcn;
            }
        }

        /// <summary>
        /// Rows.
        /// </summary>
        public IDictionary<string, string>[] Rows {
            get {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Rows.get|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                Queue<IDictionary<string, string>> rows = new Queue<IDictionary<string, string>>();
                // Each direct row child becomes one dictionary keyed by its value children's name
                // attributes; these keys keep their XML case, unlike ColumnNames.
                foreach (XmlElement rowEl in this.rowsElement.SelectNodes("row")) {
                    Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|rowEl|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), rowEl.OuterXml));
                    Dictionary<string, string> row = new Dictionary<string, string>();
                    foreach (XmlElement valueEl in rowEl.SelectNodes("value")) {
                        var name = valueEl.GetAttribute("name");
                        var value = valueEl.GetAttribute("value");
                        Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|name=value|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), name, value));
                        // Indexer assignment means a name repeated within one row keeps its last
                        // value instead of throwing, as Add would.
                        row[name] = value;
                    }
                    rows.Enqueue(row);
                }
                var retrw = rows.ToArray();
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Rows.get|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retrw.Length));
                return retrw;
            }
        }

        /// <summary>
        /// Table name.
        /// </summary>
        public string TableName {
            get {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+TableName.get|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                string tnv = this.rowsElement.GetAttribute("tableName");
                // An empty tableName on the rows element falls back to the parent's attribute; for
                // tables built by AdamScanQueryResult.Tables, that parent is the result element.
                if (string.IsNullOrEmpty(tnv)) {
                    Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|rows[@tableName] is null", ssIntf.DisplayName));
                    var adamResult = this.rowsElement.ParentNode as XmlElement;
                    if (adamResult != null) {
                        Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|adamResult[@tableName] is NOT null", ssIntf.DisplayName));
                        tnv = adamResult.GetAttribute("tableName");
                    }
                }
                // tnv is non-null here because both GetAttribute calls return empty strings for
                // missing attributes.
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-TableName.get|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), tnv.Length));
                return tnv;
            }
        }
    }
}
