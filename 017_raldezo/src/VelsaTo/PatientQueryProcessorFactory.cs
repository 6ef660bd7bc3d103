/*
 * Chooses which query processor handles patient scan queries, based on configuration. A non-blank
 * "velsatoUrl" app setting wins and gives a CgmserverQueryProcessor for that URL. Otherwise the
 * element stored by Initialize is checked. If its aisDb/aisType is "ADAM", an AdamQueryProcessor
 * is created. If not, the processor is built from its AisDbid, ServerName and ServerPort. If none
 * of these applies, including when Initialize was never called, the result is null.
 */
using raldezo.VelsaTo;
using raldezo.VelsaTo.ADAM;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Xml;

namespace raldezo.VelsaTo
{
    /// <summary>
    /// factory for objects processing patient query from valvivex assist, based on configuration
    /// </summary>
    public class PatientQueryProcessorFactory
    {
        /// <summary>
        /// This holds the element passed to Initialize by reference. Later changes to that element
        /// affect later CreatePatientScanQueryProcessor calls.
        /// </summary>
        XmlElement initializeDoc;

        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(PatientQueryProcessorFactory).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(PatientQueryProcessorFactory)}", "1");

        /// <summary>
        /// creates query processor
        /// </summary>
        public IPatientScanQueryProcessor CreatePatientScanQueryProcessor()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{ System.Reflection.MethodBase.GetCurrentMethod().Name}|{DateTime.Now.ToString("o")}");

            IPatientScanQueryProcessor ret = null;

            string velsatoUrl = ConfigurationManager.AppSettings["velsatoUrl"];
            // The app setting takes priority over the initialize element, whatever that element
            // contains.
            if (!string.IsNullOrWhiteSpace(velsatoUrl))
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|creating using velsatoUrl config|{DateTime.Now.ToString("o")}|{velsatoUrl}");
                ret = new CgmserverQueryProcessor(velsatoUrl);
            }
            else if(initializeDoc != null)
            {
                // The XPath is relative to the stored element, so it finds the aisType child of an
                // aisDb child.
                XmlNode aisTypeNode = initializeDoc.SelectSingleNode("aisDb/aisType");
                // The text is trimmed before the comparison, but the comparison is case-sensitive,
                // so " ADAM " matches and "adam" does not.
                if(aisTypeNode != null && !string.IsNullOrWhiteSpace(aisTypeNode.InnerText) && "ADAM".Equals(aisTypeNode.InnerText.Trim()))
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|creating using AdamQueryProcessor|{DateTime.Now.ToString("o")}");
                    ret = new AdamQueryProcessor(initializeDoc);
                }
                else
                {
                    XmlNode dbidNode = initializeDoc.SelectSingleNode("AisDbid");
                    XmlNode servernameNode = initializeDoc.SelectSingleNode("ServerName");
                    XmlNode serverportNode = initializeDoc.SelectSingleNode("ServerPort");

                    string dbid = dbidNode != null ? dbidNode.InnerText : null;
                    string servername = servernameNode != null? servernameNode.InnerText: null;
                    string serverport = serverportNode != null ? serverportNode.InnerText : null;
                    // All three values must be non-blank. If any is missing, no processor is
                    // created.
                    if (!string.IsNullOrWhiteSpace(dbid) 
                        && !string.IsNullOrWhiteSpace(servername)
                        && !string.IsNullOrWhiteSpace(serverport))
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|creating using aisinfo|{DateTime.Now.ToString("o")}|{servername}|{serverport}|{dbid}");
                        // new Guid throws FormatException when AisDbid is not Guid text. That
                        // exception is not caught here, so it reaches the caller.
                        ret = new CgmserverQueryProcessor(CgmserverQueryProcessor.CreateUrl(servername, serverport, new Guid(dbid)));
                    }
                    else
                    {
                        // In this case ret stays null, and the caller must handle having no
                        // processor.
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|aisinfo NOT available|{DateTime.Now.ToString("o")}|{servername}|{serverport}|{dbid}");
                    }
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{ System.Reflection.MethodBase.GetCurrentMethod().Name}|{DateTime.Now.ToString("o")}|{ret}");
            return ret;
        }

        /// <summary>
        /// Initialize must be called before CreatePatientScanQueryProcessor if the XML paths are to
        /// be used.
        /// </summary>
        public void Initialize(XmlElement initializeDoc)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{ System.Reflection.MethodBase.GetCurrentMethod().Name}|{DateTime.Now.ToString("o")}|{initializeDoc?.OuterXml}");

            this.initializeDoc = initializeDoc;

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-{ System.Reflection.MethodBase.GetCurrentMethod().Name}|{DateTime.Now.ToString("o")}|{this.initializeDoc?.OuterXml}");
        }
    }
}
