/*
 * Runs a patient scan query through a COM scan provider chosen by CLSID. The CLSID is the built-in
 * default unless the init XML has a non-blank partnerReadyScanProvider element. Three MSXML 3.0
 * DOM documents are created late-bound: init settings, the request (query JSON turned into XML
 * under a scanRequest root) and an empty output. The provider's Execute fills the output document,
 * whose xml text is parsed into an AdamScanQueryResult. The COM objects are released in a finally
 * block whether or not the call succeeds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace raldezo.VelsaTo.ADAM {

    /// <summary>
    /// Process ADAM query.
    /// </summary>
    public class AdamQueryProcessor : IPatientScanQueryProcessor {

        private static BooleanSwitch ssIntf = new BooleanSwitch(
           typeof(AdamQueryProcessor).Name.ToLowerInvariant(),
           "Protokoluje rozhranni " + typeof(AdamQueryProcessor).ToString(),
           "1");

        /// <summary>
        /// May be null. It is read for the provider override, serialized into the init DOM on each
        /// query and printed by ToString.
        /// </summary>
        private XmlElement initializeDoc;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initializeDoc"></param>
        public AdamQueryProcessor(XmlElement initializeDoc) {
            this.initializeDoc = initializeDoc;
        }

        /// <summary>
        /// Process patient query.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public IScanQueryResult ProcessPatientQuery(IPatientScanQuery query) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ProcessPatientQuery|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), query));

            // Default Scan Provider CLSID for direct querying
            string scanProviderClsId = "8EE12BFF-2E20-48A8-A451-A9631F4AEFAA";
            // Look for partnerReadyScanProvider element in init settings
            if (initializeDoc != null) {
                // A path starting with "//" searches the whole document that owns this element,
                // not just the element's own subtree.
                var partnerReadyScanProviderEl = initializeDoc.SelectSingleNode("//partnerReadyScanProvider");
                // A blank value keeps the default, and other text is trimmed. Text that is not a
                // GUID makes the Guid constructor throw before any COM object exists.
                if ((partnerReadyScanProviderEl != null) && (!string.IsNullOrWhiteSpace(partnerReadyScanProviderEl.InnerText))) {
                    var newScanProviderClsId = partnerReadyScanProviderEl.InnerText.Trim();
                    Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|found partnerReadyScanProvider element value|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), newScanProviderClsId));
                    scanProviderClsId = newScanProviderClsId;
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|before GetTypeFromCLSID|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), scanProviderClsId));
            var scanProviderType = Type.GetTypeFromCLSID(new Guid(scanProviderClsId));
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|before CreateInstance|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), scanProviderType != null ? scanProviderType.Name : null));
            // The provider is created before the try block, so if creation fails there is nothing
            // to release. Inside the finally block it is always non-null.
            var instance = Activator.CreateInstance(scanProviderType);
            IScanQueryResult queryResult;
            // These start as null so the finally block releases only the documents that were
            // actually created.
            object inDoc = null, inputDom = null, outputDom = null;
            try {
                var xmlDocType = Type.GetTypeFromProgID("Msxml2.DOMDocument.3.0");
                inDoc = Activator.CreateInstance(xmlDocType);
                inputDom = Activator.CreateInstance(xmlDocType);
                outputDom = Activator.CreateInstance(xmlDocType);

                byte[] initBuffer;
                // The inner using disposes the XmlWriter, which flushes it, before ToArray copies
                // the stream. Reading the stream earlier could miss unwritten bytes.
                using (var ms = new MemoryStream()) {
                    using (var writer = XmlWriter.Create(ms)) {
                        if (initializeDoc != null) {
                            initializeDoc.WriteTo(writer);
                        }
                    }
                    initBuffer = ms.ToArray();
                }
                if (initializeDoc != null) {
                    // With no init element, inDoc stays an empty document but is still passed to
                    // Execute.
                    xmlDocType.InvokeMember("load", BindingFlags.InvokeMethod, null, inDoc, new object[] { initBuffer });
                }

                // The fixed root name wraps all top-level JSON properties under one element. For
                // example, {"a":1,"b":2} becomes <scanRequest><a>1</a><b>2</b></scanRequest>.
                var scanRequestNode = JsonConvert.DeserializeXmlNode(query.QueryJson.ToString(), "scanRequest");
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|scanRequestNode|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), scanRequestNode != null ? scanRequestNode.OuterXml : ""));
                var buffer = Encoding.UTF8.GetBytes(scanRequestNode.OuterXml);
                xmlDocType.InvokeMember("load", BindingFlags.InvokeMethod, null, inputDom, new object[] { buffer });
                // The argument order is init, input, output. The provider reads the first two and
                // writes its answer into outputDom.
                scanProviderType.InvokeMember("Execute", BindingFlags.InvokeMethod, null, instance, new object[] { inDoc, inputDom, outputDom });

                // The cast uses "as", so a non-string xml property yields null instead of throwing
                // at this line.
                var queryResultXml = xmlDocType.InvokeMember("xml", BindingFlags.GetProperty, null, outputDom, new object[] { }) as string;
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|outputDom.xml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), queryResultXml));

                // A null XmlResolver stops loading the provider's XML from resolving external
                // resources such as DTDs.
                XmlDocument queryResultDoc = new XmlDocument() { XmlResolver = null };
                queryResultDoc.LoadXml(queryResultXml);
                queryResult = new AdamScanQueryResult(queryResultDoc.DocumentElement);
            }
            finally {
                // The objects are released in reverse order of creation.
                if (outputDom != null) Marshal.ReleaseComObject(outputDom);
                if (inputDom != null) Marshal.ReleaseComObject(inputDom);
                if (inDoc != null) Marshal.ReleaseComObject(inDoc);
                Marshal.ReleaseComObject(instance);
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ProcessPatientQuery|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), query, queryResult));
            return queryResult;
        }

        /// <summary>
        /// In string format returns the xml document of the init query.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Prints "null" when no init element was given.
            return this.initializeDoc == null ? "null" : this.initializeDoc.OuterXml;
        }
    }
}
