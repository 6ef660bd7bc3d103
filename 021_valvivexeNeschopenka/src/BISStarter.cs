/*
 * Exposes COM entry points that prepare a user XML and run a BIS export or import, turning every
 * failure into an integer code. Both string methods rewrite ServerID 2 to 1 and -2 to -1, and in
 * those cases they set ComStarter.Core.BIS before the work starts. Each instance owns a CsszCaller
 * built from the given ComStarter and releases it in Dispose.
 */
using valvivex.eNeschopenka.logger;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;


namespace valvivex.eNeschopenka {
    [Guid("11FF26AD-017C-483C-99B7-035D67ED0532")]
    [ComVisible(true)]
    public class BISStarter : IDisposable {
        private ComStarter starter { get; set; }
        private CsszCaller csszCaller { get; set; }

        public Boolean Disposing { get; private set; }
        public BISStarter(ComStarter starter) {
            Logger.Method();
            this.starter = starter;
            csszCaller = new CsszCaller(starter);
        }

        /// <summary>
        /// The Disposing flag turns repeated calls into no-ops, so csszCaller is disposed only
        /// once.
        /// </summary>
        public void Dispose() {
            if(Disposing) {
                return;
            }
            Disposing = true;
            csszCaller.Dispose();
            starter = null;
            Logger.Result();
        }

        [ComVisible(true)]
        public void SetSetBisMode() {
            ComStarter.Core.BIS = true;
        }

        /// <summary>
        /// Export Hlavní metoda pro CSSZ client
        /// </summary>
        /// <param name="xmlUser">Xml Body</param>
        /// <returns>int errorcode</returns>
        [ComVisible(true)]
        public Int32 BisExportXml(IStream xmlUser) {
            return BisExportStr(StreamConventor.ToStr(xmlUser));
        }

        [ComVisible(true)]
        public Int32 BisExportStr(String xmlUser) {
            Int32 result = 0;
            try {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlUser);
                // A missing Uzivatel/ServerID node makes the next line throw, and that ends in the
                // general catch with code 10300.
                var serverId = xmlDoc.SelectSingleNode("Uzivatel/ServerID");
                if(serverId.InnerText == "2") {
                    serverId.InnerText = "1";
                    ComStarter.Core.BIS = true;
                }

                if(serverId.InnerText == "-2") {
                    serverId.InnerText = "-1";
                    ComStarter.Core.BIS = true;
                }

                using(var export = new BISExport()) {

                    // The export receives the document with the rewritten ServerID, not the
                    // original string.
                    result = export.Export(xmlDoc.OuterXml);
                }
            } catch(ExternalException externalException) {
                result = 10300;
                Logger.Exception(externalException);
            } catch(CsszException exc) {
                result = exc.ErrorCode;
            } catch(Exception exception) {
                result = 10300;
                CsszException.FailException(exception, result, exception.Message, new System.Diagnostics.StackTrace(true));
            }

            return result;
        }

        /// <summary>
        /// Import Hlavní metoda pro CSSZ client
        /// </summary>
        /// <param name="xmlUser">Xml Body</param>
        /// <returns>int errorcode</returns>
        [ComVisible(true)]
        public Int32 BisImportXml(IStream xmlUser) {
            Int32 result = 0;
            try {
                result = BisImportStr(StreamConventor.ToStr(xmlUser));
            } catch(ExternalException) {
            } catch {
                throw;
            }

            return result;
        }

        [ComVisible(true)]
        public Int32 BisImportStr(String xmlUser) {
            Int32 result = 0;
            try {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlUser);
                var serverId = xmlDoc.SelectSingleNode("Uzivatel/ServerID");
                if(serverId.InnerText == "2") {
                    serverId.InnerText = "1";
                    ComStarter.Core.BIS = true;
                }

                if(serverId.InnerText == "-2") {
                    serverId.InnerText = "-1";
                    ComStarter.Core.BIS = true;
                }

                // Import takes no document, so the ServerID rewrite takes effect only through the
                // BIS flag set above.
                using(var import = new BISImport()) {

                    result = import.Import();
                }
            } catch(ExternalException) {
                result = 10300;
            } catch(CsszException exc) {
                result = exc.ErrorCode;
            } catch(Exception) {
                result = 10300;
            }

            return result;
        }
    }
}
