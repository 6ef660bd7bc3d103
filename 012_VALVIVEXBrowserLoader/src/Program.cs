/*
 * Takes the last command-line argument starting with "-path" as a config file path and runs
 * VALVIVEXBrowserLoader on it. Any exception that escapes is logged and shown in a message box.
 * With no path, it logs an error and exits.
 */
using System;
using System.Windows.Forms;

using valvivex.interaction.logger;

namespace VALVIVEXBrowserLoader {
    static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Logger.Method();

            string path = null;
            foreach (var p in Environment.GetCommandLineArgs()) {
                if (p.StartsWith("-path")) {
                    // Substring(5) drops the five-character "-path" prefix, so -path"C:\a.xml"
                    // yields C:\a.xml once the quotes are stripped.
                    path = p.Substring(5).Replace("\"", "");
                }
            }

            if (string.IsNullOrEmpty(path)) {
                Logger.Exception(new Exception("Není zadána výchozí stránka pro zobrazení."), true);
                return;
            }

            using (var loader = new VALVIVEXBrowserLoader(path)) {
                try {
                    loader.ShowModal();
                } catch(Exception ex) {
                    Logger.Exception(ex);
                    System.Windows.Forms.MessageBox.Show("VALVIVEXBrowserLoader vrátil neočekávanou chybu\n" + ex.Message);
                }
            }
            Logger.Result();
        }
    }
}
