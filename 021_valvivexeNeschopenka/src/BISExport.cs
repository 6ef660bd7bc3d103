/*
 * Exports the protocols, confirmed notifications and user settings for the provider named in the
 * user XML into one JSON file the user chooses. Export first reads the Icpe value from the XML and
 * offers a save path built from it. BISProtokoly then fills the JSON object, which gets the
 * notifications (Base64-encoded, when any are returned) and the Base64-encoded settings XML before
 * being written. Failures come back as numeric codes rather than exceptions: 12003 when no path is
 * chosen, 10018 when writing fails, a CsszException's own code, or 10300 for anything else.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.Tools.UI.Common;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    public class BISExport : IDisposable
    {
        public bool Disposing { get; private set; }


        public BISExport()
        {
            // Construction throws ExternalException whenever BISHelper.TestMode rejects this
            // instance, so no export can run unless that check passes.
            if (!BISHelper.TestMode(this)) throw new ExternalException();
        }

        public void Dispose()
        {
            // No resources are held; Dispose only sets the flag, and repeated calls return early.
            if (Disposing) return;
            Disposing = true;
        }

        public int Export(string xmlUser)
        {
            if (string.IsNullOrEmpty(xmlUser)) throw new CsszException(10015, $"Argument '{nameof(Export)}.xmlUser' is requeired.");

            Logger.MethodAndTrace(new LoggerParams("xmlUser", xmlUser));
            int ret = 0;
            // Icpe parses the XML here, before the try block, so malformed XML reaches the caller
            // as an exception instead of becoming code 10300.
            var icpe = Icpe(xmlUser);

            var fileName = "";
            // The template keeps a {0} placeholder for SelectPathToSave to fill; an empty or
            // whitespace result means no file was picked.
            var msg = BISHelper.SelectPathToSave(ref fileName, $"epnCssz_{{0}}_{icpe}.json");
            if (string.IsNullOrWhiteSpace(msg))
            {
                Logger.Warning("SelectFileAborted");
                InformationMessageBox.ShowModal(null, "Nebyl vybrán soubor pro uložení.\nExport dat byl zrušen.", "Upozornění.");
                return 12003;
            }
            JObject exportJson = null;
            try
            {
                using (var bisProtokoly = new BISProtokoly())
                    bisProtokoly.Export(ref exportJson);

                using (var notifikace = new BISNotifikace())
                {
                    string base64 = notifikace.ExportPotvzenychNotifikace(icpe);
                    // The notifications string is Base64-encoded again before being stored, and
                    // the property is left out when nothing comes back.
                    if (!string.IsNullOrEmpty(base64))
                        exportJson.Add(new JProperty("notifikace", Base64.Encode(base64)));
                }

                exportJson.Add(new JProperty("Settings", new JValue(Base64.Encode(xmlUser))));

                // Write failures are handled here so the user sees a specific message; every case
                // sets 10018 and the method still returns normally.
                try
                {
                    File.WriteAllText(msg, exportJson.ToString());
                }
                catch (DirectoryNotFoundException ex)
                {
                    ret = 10018;
                    Logger.Exception(ex, false, new LoggerParams("Info", "Zvolené úmístění není dostupné."));
                    FormBase.ShowError(null, "Zvolené úmístění není dostupné.");
                }
                catch (IOException ex)
                {
                    ret = 10018;
                    Logger.Exception(ex, false, new LoggerParams("Info", "Chyba při vytváření přenosového souboru na zvolené umístění."));
                    FormBase.ShowError(null, "Chyba při vytváření přenosového souboru na zvolené umístění.", ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    ret = 10018;
                    Logger.Exception(ex, false, new LoggerParams("Info", "Do zvoleného umístění nemá uživatel právo zápisu."));
                    FormBase.ShowError(null, "Do zvoleného umístění nemá uživatel právo zápisu.", ex);
                }
                catch (Exception ex)
                {
                    ret = 10018;
                    Logger.Exception(ex, false, new LoggerParams("Info", "Nastala nějaká chyba při vytváření přenosového souboru na zvolené umístění."));
                    FormBase.ShowError(null, "Nastala nějaká chyba při vytváření přenosového souboru na zvolené umístění.", ex);
                }

            }
            catch (CsszException ex)
            {
                // Errors raised as CsszException by the export steps pass their own code through
                // to the caller.
                ret = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                // Any other failure while building the JSON maps to 10300 and is reported through
                // FailException.
                ret = 10300;
                CsszException.FailException(ex, 10300, ex.Message, new StackTrace(true), null, null, null);
            }

            Logger.ResultAndTrace();
            return ret;
        }

        /// <summary>
        /// vrací IČPE
        /// </summary>
        private string Icpe(string xmlUser)
        {
            if (string.IsNullOrEmpty(xmlUser)) throw new CsszException(10015, $"Argument '{nameof(Export)}.xmlUser' is requeired.");

            string icpe = "";
            XmlDocument xmlUserDoc = new XmlDocument();
            try
            {
                xmlUserDoc.LoadXml(xmlUser);
                // The path is relative to the document node, so the root element must be Uzivatel;
                // a missing node gives null, not an empty string.
                icpe = xmlUserDoc.SelectSingleNode("Uzivatel/PZS/Icpe")?.InnerText;
            }
            finally
            {
                xmlUserDoc = null;
            }
            return icpe;
        }
    }
}
