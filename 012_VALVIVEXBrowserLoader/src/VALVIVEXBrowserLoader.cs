/*
 * Holds a config file path. ShowModal reads that file's text, traces it, and passes it to a new
 * ComStarter through ShowBrowserStr, disposing the ComStarter afterwards. Exceptions are logged
 * and shown rather than rethrown.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

using valvivex.interaction.logger;
using VALVIVEXBrowser;

namespace VALVIVEXBrowserLoader {

    class VALVIVEXBrowserLoader : IDisposable {

        readonly string config;
        ComStarter starter { get; set; }

        public VALVIVEXBrowserLoader(string pathToConfigXml) {
            Logger.Method();
            config = pathToConfigXml;
        }

        public void Dispose() {
            Logger.Result();
            starter?.Dispose();
        }

        public void ShowModal() {
            Logger.Method();
            try {
                // This local config shadows the field and holds the file's contents, not its path.
                string config = System.IO.File.ReadAllText(this.config);
                Trace.WriteLine(config);

                using (ComStarter starter = new ComStarter()) {
                    starter.ShowBrowserStr(config, out _);
                }
            } catch (Exception ex) {
                Logger.Exception(ex);
                System.Windows.Forms.MessageBox.Show("VALVIVEXBrowser vrátil neočekávanou chybu\n" + ex.Message);
            }
        }
    }
}
