/*
 * Opens advert.db3 in a chosen folder through a DbResServer and reads banner definitions from it.
 * It writes the images each definition names, and optionally the button attachments and the
 * definition itself, into a temporary folder. Every written path is recorded so that Dispose can
 * delete the files. The usual order is to set AdvertDbFolder, call ExtractFiles, then Dispose.
 * When no advert.db3 was found, resSrv stays null and extraction returns "". AutoShowException
 * decides whether failures are only logged or rethrown.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using valvivex.lib.Interfaces;
using System.Diagnostics;
using VALVIVEX.Tools.Helpers;
using System.IO;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;

namespace Dialog.Advert2
{
    [ComVisible(false)]
    [Guid("E950D4A4-C55C-455A-AD9D-F7DF50A4B6D0")]
    public class BannerTools : IAdvert2Tool, IDisposable
    {
        /// <summary>
        /// Switch named "bannertools" by lowercasing the type name and enabled by default; it gates
        /// all of this class's logging.
        /// </summary>
        internal static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(BannerTools).Name.ToLowerInvariant(),
                                                                $"Protokoluje rozhraní {typeof(BannerTools)}", "1");
        public BannerTools()
        {
            WriteLog("+BannerTools()", "");
            // Path.Combine("", "advert.db3") gives the bare file name, so an empty folder opens
            // advert.db3 from the current working directory if it exists there.
            AdvertDbFolder = String.Empty;
            resSrvUtil = new ResourceServer();
            WriteLog("-BannerTools()", "");
        }
        public BannerTools(string advertDbFolder)
            : this()
        {
            WriteLog("+BannerTools(" + advertDbFolder + ")", "");
            // Runs after the default constructor, which has already tried the working directory;
            // the setter disposes that server when the folder differs.
            AdvertDbFolder = advertDbFolder;
            WriteLog("-BannerTools(" + advertDbFolder + ")", "");
        }

        /// <summary>
        /// Cesta k adresáři se souborem advert.db3
        /// </summary>
        public string AdvertDbFolder
        {
            get { return advertDbFolder; }
            set
            {
                // A changed folder disposes the old connection before any new one is opened.
                if ((value != advertDbFolder) && resSrv != null)
                {
                    resSrv?.Dispose();
                    resSrv = null;
                }
                if (value != null)
                {
                    try
                    {
                        // A database is opened only when advert.db3 exists in the folder;
                        // otherwise resSrv stays null.
                        if (File.Exists(Path.Combine(value, "advert.db3")))
                        {
                            resSrv?.Dispose();
                            resSrv = new DbResServer(value, "");
                        }
                    }
                    catch (InvalidOperationException exc) when (AutoShowException)
                    {
                        // With AutoShowException true, a failed connection is still thrown,
                        // wrapped with a message, while other errors are only logged. With it
                        // false, every error is logged and rethrown. The folder is stored only
                        // when nothing was thrown.
                        throw new Exception("Nepodařilo se připojit k souboru advert.db3.", exc);
                    }
                    catch (Exception exc) when (AutoShowException)
                    {
                        WriteLog("*AdvertDbFolder.Set", null, exc);
                    }
                    catch (Exception exc)
                    {
                        WriteLog("*AdvertDbFolder.Set", null, exc);
                        throw;
                    }
                }
                advertDbFolder = value;
            }
        }

        /// <summary>
        /// Pokud je true, chyby se pouze zaprotokolují a dál se nevyhazují
        /// </summary>
        public bool AutoShowException { get; set; } = true;

        /// <summary>
        /// Pokud je true, při Dispose se extrahované soubory smažou.
        /// </summary>
        public bool EmptyTrashCanOnDispose { get; set; } = true;

        /// <summary>
        /// Pokud je true, adresář se před extrakcí vyprázdní
        /// </summary>
        public bool EmptyDirectoryBeforeExtract { get; set; } = true;
        public bool ButtonsExtract { get; set; }
        public ResourceServer resSrvUtil { get; }
        private string advertDbFolder { get; set; }
        /// <summary>
        /// Holds the paths written by extraction; Dispose deletes them when EmptyTrashCanOnDispose
        /// is true.
        /// </summary>
        private List<string> trashBinList { get; set; } = new List<string>();
        public bool Disposing { get; private set; } = false;
        public bool Disposed { get; set; }
        private IResourceServer_v2 resSrv { get; set; }
        public void Dispose()
        {
            WriteLog("+Dispose()", $"Disposing=={Disposing}");
            // The Disposing flag makes later calls return at once, so files are deleted at most
            // once.
            if (Disposing)
            {
                return;
            }
            Disposing = true;

            resSrv?.Dispose();
            resSrv = null;

            if (EmptyTrashCanOnDispose)
            {
                foreach (string fileName in trashBinList)
                {
                    try
                    {
                        // An empty entry, recorded for a file that is missing, makes File.Delete
                        // throw. Like other failures, it is only logged and the loop continues.
                        File.Delete(fileName);
                    }
                    catch (Exception exc)
                    {
                        WriteLog("*Dispose()", null, exc);
                    }
                }
            }

            Disposed = true;
            WriteLog("-Dispose()");
        }

        /// <summary>
        /// Metoda vybere DEF file pro banner inzerce a vrati jej jako XmlDocument
        /// </summary>
        [ComVisible(false)]
        public XmlDocument ExtractDefFile(string sourceName)
        {
            WriteLog("+ExtractDefFile", "sourceName:" + sourceName);

            // The name is lowercased before lookup, as BannerControl does with definition names.
            sourceName = sourceName.ToLower();
            XmlDocument bannerLay = null;
            try
            {
                // Returns null without a connection, for example when advert.db3 was not found.
                bannerLay = resSrv?.GetDefFile(sourceName);
            }
            catch (Exception exc) when (AutoShowException)
            {
                WriteLog("*ExtractDefFile", null, exc);
            }
            catch (Exception exc) when (!AutoShowException)
            {
                WriteLog("*ExtractDefFile", null, exc);
                throw;
            }
            WriteLog("-ExtractDefFile");
            return bannerLay;
        }

        /// <summary>
        /// Vybere DEF soubor banneru a jeho obrázky vypíše do dočasného adresáře.
        /// Metoda vrátí cestu, na kterou byl výstup vypsán.
        /// </summary>
        /// <param name="sourceName">název DEF souboru</param>
        [ComVisible(true)]
        public String ExtractFiles(string sourceName, string fileMask = null)
        {
            WriteLog("+BannerTools.ExtractFiles", "source:" + sourceName + "|fileMask:" + fileMask);
            // The folder is named after the definition without its extension, so "Banner.def"
            // gives "Banner".
            string file = Path.GetFileNameWithoutExtension(sourceName);
            var path = Path.Combine(ResourceServer.GetTempPath("", file));
            var valvivexDef = ExtractDefFile(sourceName);
            // No definition gives "", while a caught failure later gives null, so callers can tell
            // the two apart.
            if (valvivexDef == null || StringHelpers.IsNullOrEmpty(valvivexDef.OuterXml))
            {
                return "";
            }

            if (EmptyDirectoryBeforeExtract)
            {
                // Clearing first keeps files from an earlier extraction out of the result.
                ResourceServer.ClearTempPath(path);
            }
            try
            {
                string company = valvivexDef.DocumentElement.GetAttribute("company");

                foreach (XmlElement bimap in valvivexDef.DocumentElement.SelectNodes("bannerImage"))
                {
                    string imageName = bimap.GetAttribute("imageName");
                    if (!string.IsNullOrEmpty(imageName))
                    {
                        // The comparison is case-sensitive. For "Banner.def", an imageName of
                        // "Banner" is written as "Banner.png", but "banner" gets no extension.
                        if (imageName == file)
                        {
                            imageName += ".png";
                        }
                        ExtractFile(company, imageName, path, fileMask);
                    }
                }
                // Button attachments and the copy of the definition are written only when
                // ButtonsExtract is set; the saved definition keeps the caller's file name.
                if (ButtonsExtract)
                {
                    foreach (XmlElement bt in valvivexDef.DocumentElement.SelectNodes("buttons/button"))
                    {
                        string button = bt.GetAttribute("returnValue");
                        if (!string.IsNullOrEmpty(button))
                        {
                            ExtractFile(company, button, path, fileMask);
                        }
                    }
                    valvivexDef.Save(Path.Combine(path, sourceName));
                    ListUtils.TryAdd(trashBinList, Path.Combine(path, sourceName));
                }
            }
            catch (Exception exc) when (AutoShowException)
            {
                WriteLog("*ExtractFiles()", null, exc);
                return null;
            }
            catch (Exception exc)
            {
                WriteLog("*ExtractFiles()", null, exc);
                throw;
            }
            WriteLog("-BannerTools.ExtractFiles", path);
            return path;
        }

        /// <summary>
        /// Returns true on success or when the mask skips the key, and false only when an error was
        /// logged under AutoShowException.
        /// </summary>
        internal bool ExtractFile(string company, string key, string path, string fileMask = null)
        {
            WriteLog("+ExtractFile");
            var isSaved = true;

            try
            {
                string fullFileName = Path.Combine(path, key);
                if (IsFilenameMatch(key, fileMask))
                {
                    // The database key joins company and key with an underscore in invariant lower
                    // case, so "abc" and "Logo.png" give "abc_logo.png".
                    string keyFull = (company + "_" + key).ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    var file = new FileInfo(fullFileName);
                    // Creating the file truncates any earlier copy before the data is fetched, so
                    // an entry without data leaves an empty file.
                    using (var stream = file.Create())
                    {
                        var bmpData = resSrv.GetSrcFromDb(keyFull);
                        if (bmpData != null)
                        {
                            stream.Write(bmpData, 0, bmpData.Length);
                        }
                    }
                    // A missing file is recorded as "" instead of its path.
                    if (!file.Exists)
                    {
                        fullFileName = "";
                    }
                    ListUtils.TryAdd(trashBinList, fullFileName);
                }
            }
            catch (Exception exc) when (AutoShowException)
            {
                WriteLog("*ExtractFile()", null, exc);
                return false;
            }
            catch (Exception exc)
            {
                WriteLog("*ExtractFile()", null, exc);
                throw;
            }

            WriteLog("-ExtractFile");
            return isSaved;
        }

        /// <summary>
        /// The exception form logs only the message and the inner exception's message, not the
        /// stack trace.
        /// </summary>
        internal void WriteLog(string ident, string message = "", Exception exc = null)
        {
            if (exc == null)
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[Dialog.Advert2.{ssIntf.DisplayName}]|{DateTime.Now:o}|{ident}|{message}");
            }
            else
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[Dialog.Advert2.{ssIntf.DisplayName}]|{DateTime.Now:o}|{ident}|{exc.Message}|{exc.InnerException?.Message}");
            }
        }

        /// <summary>
        /// Turns a wildcard mask into an anchored regex: "*" matches any run of characters, "?"
        /// matches one character, and everything else is literal. For example, "*.png" becomes
        /// "^.*\.png$", which matches "logo.png" but not "LOGO.PNG". A null or empty mask matches
        /// every name.
        /// </summary>
        private bool IsFilenameMatch(string filename, string searchPattern)
        {
            return (String.IsNullOrEmpty(searchPattern)
                ? true
                : Regex.IsMatch(filename, "^" + Regex.Escape(searchPattern).Replace("\\*", ".*").Replace("\\?", ".") + "$"));
        }
    }
}
