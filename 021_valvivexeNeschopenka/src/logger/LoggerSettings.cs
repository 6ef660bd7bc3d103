/*
 * Holds the logger's configuration: retention and size limits, the compression switch, the log
 * directory and per-category logging flags. The values start from built-in defaults and are
 * overridden from an executable config section named after the assembly. The Settings property
 * builds the instance lazily, once per thread because of [ThreadStatic]. The constructor runs Load
 * and then FullLog when LoggerFull is "1". LoggerCleaner reads the limits from here, and
 * CurrentFile works out the next archive number for it.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace valvivex.eNeschopenka.logger
{
    [ComVisible(false)]
    public sealed class LoggerSettings
    {
        /// <summary>
        /// Per-thread flag set by Release; each thread starts with false.
        /// </summary>
        [ThreadStatic] public static bool Disposed = false;

        /// <summary>
        /// Because of [ThreadStatic], each thread builds and keeps its own LoggerSettings, so
        /// runtime changes made on one thread are not visible on others.
        /// </summary>
        [ThreadStatic]
        private static LoggerSettings settings = null;

        /// <summary>
        /// A [ThreadStatic] initializer runs only on the thread that initializes the class; every
        /// other thread sees null here, and the Settings getter covers that by creating the lock
        /// object on demand. Being per thread, it is never shared between threads.
        /// </summary>
        [ThreadStatic]
        private static object padlock = new object();

        /// <summary>
        /// Load runs first, so when ConfigHelper.LoadString("LoggerFull", "0") returns "1", FullLog
        /// overrides the flags read from the file.
        /// </summary>
        private LoggerSettings()
        {
            this.Load();

            if (ConfigHelper.LoadString("LoggerFull", "0") == "1")
            {
                FullLog();
            }
        }

        /// <summary>
        /// Uvolní všechny proměnné.
        /// </summary>
        public static void Release()
        {
            // Acts once per thread: it clears this thread's instance and lock. A later Settings
            // read on the same thread still builds a new instance, since the getter only checks
            // settings for null.
            if (Disposed) return;
            Disposed = true;
            settings = null;
            padlock = null;
        }


        public static LoggerSettings Settings
        {
            get
            {
                if (padlock == null)
                {
                    padlock = new object();
                }

                lock (padlock)
                {
                    // First access on a thread builds the instance, which reads the configuration
                    // file.
                    if (settings == null)
                    {
                        settings = new LoggerSettings();
                    }

                    return settings;
                }
            }
        }

        /// <summary>
        /// Limit in MiB for all logs and archives together, used by ClearByAllSize; 0 or less turns
        /// that pass off. Load reads it from key SizeAllLogs.
        /// </summary>
        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "SizeAllLogs")]
        public int SizeMbAllLogs { get; private set; } = 256;

        /// <summary>
        /// Per-mask limit in MiB used by ClearByDailySize; Load reads it from key SizeLogsPerDay.
        /// </summary>
        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "MaxSizeLogsPerDay")]
        public int SizeMbLogsPerDay { get; private set; } = 128;

        /// <summary>
        /// Load reads this from key SizeOneLog.
        /// </summary>
        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "SizeOneLog")]
        public int SizeMbOneLog { get; private set; } = 64;

        /// <summary>
        /// Number of newest files per mask that ClearByDailyCount keeps; 0 or less turns the pass
        /// off.
        /// </summary>
        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "DayConfigFiles")]
        public int CountConfigPerDay { get; private set; } = 10;

        /// <summary>
        /// Age in days after which ClearByLongTime deletes files; it also sets how many past days
        /// FindAndCompressOldLogs sweeps.
        /// </summary>
        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "DeletesConfigAfterDay")]
        public int LogDeleteAfterDay { get; private set; } = 14;

        /// <summary>
        /// Gates archiving in LoggerCleaner and adds one to the number returned by CurrentFile.
        /// </summary>
        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "CompressUnusedLogs")]
        public bool CompressLog { get; private set; } = true;

        /// <summary>
        /// Default directory under the common application data folder; it is created only when
        /// PathLog is read.
        /// </summary>
        private string _pathLog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                  @"\VALVIVEX\Logs\";

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "DirectoryLogs")]
        public string PathLog
        {
            // Creates the directory on demand and, if that fails, returns the common application
            // data folder itself. An empty value also ends there, because creating a directory
            // from an empty path throws.
            get
            {
                if (!Directory.Exists(_pathLog))
                {
                    try
                    {
                        Directory.CreateDirectory(_pathLog);
                    }
                    catch
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\";
                    }
                }

                return _pathLog;
            }
            // Expands %VARIABLES% in the configured path and tries to create it; on failure the
            // field becomes empty, so the getter then returns the fallback folder.
            private set
            {
                _pathLog = Environment.ExpandEnvironmentVariables(value);
                if (!Directory.Exists(_pathLog))
                {
                    try
                    {
                        Directory.CreateDirectory(_pathLog);
                    }
                    catch (Exception)
                    {
                        _pathLog = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Assembly name plus '_logger'; Load turns its dots into underscores to form the config
        /// section name.
        /// </summary>
        public string Modulename { get; } =
            string.Concat(Assembly.GetExecutingAssembly().GetName().Name, "_logger");

        /// <summary>
        /// The default comes from a BooleanSwitch with default value "1", so it is on unless a
        /// switch of the same name in the system.diagnostics configuration turns it off; Load may
        /// override it afterwards.
        /// </summary>
        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedInputMethod")]
        public bool LoggedInputMethod { get; set; } =
            new BooleanSwitch("LoggedInputMethod", "Protokoluje se logování InputMethod", "1").Enabled;

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedParams")]
        public bool LoggedParams
        {
            get => loggedParams;
            // Turning LoggedParams on forces LoggedInputMethod on as well; turning it off leaves
            // LoggedInputMethod unchanged.
            set
            {
                loggedParams = value;
                if (value && !this.LoggedInputMethod)
                    this.LoggedInputMethod = value;
            }
        }

        /// <summary>
        /// Backing value, seeded from the LoggedParams BooleanSwitch without the coupling in the
        /// public setter.
        /// </summary>
        private bool loggedParams { get; set; } =
            new BooleanSwitch("LoggedParams", "Protokoluje se logování InputParams", "1").Enabled;


        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedResultMethod")]
        public bool LoggedResultMethod { get; set; } =
            new BooleanSwitch("LoggedResultMethod", "Protokoluje se logování ResultMethod", "1").Enabled;

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedHint")]
        public bool LoggedHint { get; set; }

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedInfo")]
        public bool LoggedInfo { get; set; }

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedWarning")]
        public bool LoggedWarning { get; set; }

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedException")]
        public bool LoggedException { get; set; } = true;

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedHttpRequest")]
        public bool LoggedHttpRequest { get; set; } = true;

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedHttpResponse")]
        public bool LoggedHttpResponse { get; set; } = true;

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggerResponseContentSize")]
        public int LoggerResponseContentSize { get; set; } = 262114;

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedSeparator")]
        public bool LoggedSeparator { get; set; }

        [XmlElement(ElementName = "add")]
        [XmlAttribute(AttributeName = "key", DataType = "LoggedMemory")]
        public bool LoggedMemory { get; set; } = true;

        /// <summary>
        /// Overrides the defaults from the executable's configuration file; keys that are missing
        /// or fail to parse keep their current value. Errors while opening the file or reading the
        /// section go to Logger.Exception, and the values set so far stay.
        /// </summary>
        public void Load()
        {
            // Example: assembly a.b gives Modulename 'a.b_logger' and section name 'a_b_logger'.
            string nameSection = Modulename.Replace(".", "_");

            try
            {
                System.Configuration.Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Refreshing first makes ConfigurationManager re-read the section from disk
                // instead of its cache, so an instance built after Release sees edits made while
                // running.
                ConfigurationManager.RefreshSection(configFile.GetSection(nameSection)?.SectionInformation.Name);
                SectionInformation sectionInformation = configFile.GetSection(nameSection)?.SectionInformation;
                NameValueCollection config = null;

                try
                {
                    if (sectionInformation != null)
                    {
                        // The section's handler must yield a NameValueCollection, for example
                        // NameValueSectionHandler; any other type gives null and nothing is
                        // changed.
                        config = ConfigurationManager.GetSection(nameSection) as NameValueCollection;
                        if (config != null)
                        {
                            int currentInt = 0;
                            string currentString = string.Empty;
                            bool currentBool = false;

                            if (LoggerEx.TryParseInt(config["SizeOneLog"], out currentInt))
                            {
                                this.SizeMbOneLog = currentInt;
                            }

                            if (LoggerEx.TryParseInt(config["SizeLogsPerDay"], out currentInt))
                            {
                                this.SizeMbLogsPerDay = currentInt;
                            }

                            if (LoggerEx.TryParseInt(config["SizeAllLogs"], out currentInt))
                            {
                                this.SizeMbAllLogs = currentInt;
                            }

                            if (LoggerEx.TryParseInt(config["DayConfigFiles"], out currentInt))
                            {
                                this.CountConfigPerDay = currentInt;
                            }

                            if (LoggerEx.TryParseInt(config["DeletesConfigAfterDay"], out currentInt))
                            {
                                this.LogDeleteAfterDay = currentInt;
                            }

                            // Any parsed integer other than 1 turns compression off.
                            if (LoggerEx.TryParseInt(config["CompressUnusedLogs"], out currentInt))
                            {
                                this.CompressLog = (currentInt == 1);
                            }

                            if (LoggerEx.TryParseString(config["DirectoryLogs"], out currentString))
                            {
                                // Goes through the private PathLog setter, which expands variables
                                // and creates the directory.
                                this.PathLog = currentString;
                            }

                            if (LoggerEx.TryParseInt(config["LoggerResponseContentSize"], out currentInt))
                            {
                                this.LoggerResponseContentSize = currentInt;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedHint"], out currentBool))
                            {
                                this.LoggedHint = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedInfo"], out currentBool))
                            {
                                this.LoggedInfo = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedWarning"], out currentBool))
                            {
                                this.LoggedWarning = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedException"], out currentBool))
                            {
                                this.LoggedException = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedHttpRequest"], out currentBool))
                            {
                                this.LoggedHttpRequest = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedHttpResponse"], out currentBool))
                            {
                                this.LoggedHttpResponse = currentBool;
                            }

                            // LoggedInputMethod is read before LoggedParams, so LoggedParams=true
                            // leaves LoggedInputMethod on even if the file turned it off.
                            if (LoggerEx.TryParseBool(config["LoggedInputMethod"], out currentBool))
                            {
                                this.LoggedInputMethod = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedParams"], out currentBool))
                            {
                                this.LoggedParams = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedResultMethod"], out currentBool))
                            {
                                this.LoggedResultMethod = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedSeparator"], out currentBool))
                            {
                                this.LoggedSeparator = currentBool;
                            }

                            if (LoggerEx.TryParseBool(config["LoggedMemory"], out currentBool))
                            {
                                this.LoggedMemory = currentBool;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, true);
                }
                finally
                {
                    config = null;
                    sectionInformation = null;
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e, true);
            }
        }

        /// <summary>
        /// Returns the highest number that follows the mask prefix in matching file names in
        /// filename's folder, plus one when compression is on; it returns 0 when the folder is
        /// missing. Only the folder part of filename is used. Example: mask 'app_X*' with extension
        /// '.zip' and files app_X_3.zip and app_X_7.zip gives 7, then 8.
        /// </summary>
        public int CurrentFile(string filename, string fileMask, string extension)
        {
            var result = 0;
            var masks = new System.Collections.Generic.List<string>();

            var folder = new DirectoryInfo(Path.GetDirectoryName(filename));
            try
            {
                if (folder.Exists)
                {
                    var intFile = 0;

                    var currentFile = folder.GetFiles(fileMask + extension);

                    if (currentFile.Length > 0)
                        foreach (var file in currentFile)
                        {
                            var baseFile = file.FullName;
                            // Strips the folder path and the mask without '*' from the full name,
                            // then removes underscores and the extension before parsing, so
                            // '...\app_X_7.zip' becomes '7'. Names whose remainder is not an
                            // integer are skipped.
                            if (int.TryParse(
                                Path.GetFileNameWithoutExtension(
                                    baseFile.Replace(folder + "\\" + fileMask.Replace("*", ""), "").Replace("_", "")),
                                out intFile))
                            {
                                if (intFile > result)
                                {
                                    result = intFile;
                                }
                            }
                        }

                    // With compression on the result is the next free number, so a folder with no
                    // matching archives yields 1.
                    if (Settings.CompressLog)
                    {
                        result = result + 1;
                    }
                }
            }
            finally
            {
                masks.Clear();
            }

            return result;
        }

        /// <summary>
        /// Nastaveni veskereho logovani na True
        /// </summary>
        public void FullLog()
        {
            this.LoggedException = true;
            this.LoggedHint = true;
            this.LoggedHttpRequest = true;
            this.LoggedHttpResponse = true;
            this.LoggedInfo = true;
            this.LoggedInputMethod = true;
            this.LoggedMemory = true;
            this.LoggedParams = true;
            this.LoggedResultMethod = true;
            this.LoggedSeparator = true;
            this.LoggedWarning = true;
        }

    }
}
