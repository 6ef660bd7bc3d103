/*
 * Holds the logger configuration: limits on file size, count and age, the log directory, and flags
 * that choose which kinds of entries are written. Settings creates one instance per thread. Its
 * constructor calls Load, which reads a configuration section named after the assembly, and then
 * may switch every flag on. Values that are missing or fail to parse keep their defaults.
 * CurrentFile computes the next archive number that LoggerCleaner puts into zip names.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace valvivex.interaction.logger
{
   [ComVisible(false)]
   public sealed class LoggerSettings
   {
      /// <summary>
      /// Load turns the dots into underscores to get the section name; for example, assembly My.App
      /// gives section My_App_logger.
      /// </summary>
      public string         modulename { get; } = Assembly.GetExecutingAssembly().GetName().Name + "_logger";

      /// <summary>
      /// Backing value for LoggedParams.
      /// </summary>
      private bool          loggedParams { get; set; } = true;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "SizeAllLogs")]
      public int            SizeMbAllLogs { get; private set; } = 1024;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "MaxSizeLogsPerDay")]
      public int            SizeMbLogsPerDay { get; private set; } = 500;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "SizeOneLog")]
      public int            SizeMbOneLog { get; private set; } = 100;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "DayConfigFiles")]
      public int            CountConfigPerDay { get; private set; } = 10;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "DeletesConfigAfterDay")]
      public int            LogDeleteAfterDay { get; private set; } = 14;
      
      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "CompressUnusedLogs")]
      public bool           CompressLog { get; private set; } = true;

      /// <summary>
      /// The default directory sits under the common application data folder and keeps a trailing
      /// backslash.
      /// </summary>
      private String        _pathLog = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VALVIVEX\\Logs\\";

      [XmlElement(ElementName = "add")]
      [XmlAttribute( AttributeName = "key", DataType = "DirectoryLogs" )]
      public string         PathLog
      {
         get
         {
            // A missing directory is created on every read. If that fails, the getter returns the
            // common application data root and leaves the stored path unchanged. An empty stored
            // path also lands here, because creating it throws.
            if ( !Directory.Exists( _pathLog ) )
            {
               try{
                  Directory.CreateDirectory(_pathLog);
               }
               catch{
                  return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\";
               }
            } 
            return _pathLog;
         }
         private set
         {
            // Environment variables such as %TEMP% are expanded. If the directory can't be
            // created, the stored path becomes empty and the getter falls back as described above.
            _pathLog = Environment.ExpandEnvironmentVariables( value );
            if ( !Directory.Exists( _pathLog ) )
               try
               {
                  Directory.CreateDirectory( _pathLog );
               }
               catch ( Exception )
               {
                  _pathLog = string.Empty;
               }
         }
      }

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedParams")]
      public bool LoggedParams
      {
         get { return loggedParams; }
         set
         {
            loggedParams = value;
            // metody s parametry logovat nemusim
            if ( value && !LoggedInputMethod )
               LoggedInputMethod = value;
         }
      }

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedHint")]
      public bool LoggedHint { get; set; }
      
      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedInfo")]
      public bool LoggedInfo { get; set; }

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedInputMethod")]
      public bool LoggedInputMethod { get; set; } = true;
      
      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedResultMethod")]
      public bool LoggedResultMethod { get; set; } = true;
      
      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedException")]
      public bool LoggedException { get; set; } = true;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedWarning")]
      public bool LoggedWarning { get; set; }

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedHttpRequest")]
      public bool LoggedHttpRequest { get; set; } = true;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedHttpResponse")]
      public bool LoggedHttpResponse { get; set; } = true;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedSeparator")]
      public bool LoggedSeparator { get; set; } = false;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggerResponseContentSize")]
      public int LoggerResponseContentSize { get; set; } = 262114;

      [XmlElement(ElementName = "add")]
      [XmlAttribute(AttributeName = "key", DataType = "LoggedMemory")]
      public bool LoggedMemory { get; set; } = true;

      #region .  SINGLETON   .

      /// <summary>
      /// ThreadStatic gives each thread its own Disposed, settings and padlock, so each thread
      /// builds its own LoggerSettings.
      /// </summary>
      [ThreadStatic]
      public static bool Disposed = false;

      [ThreadStatic]
      private static LoggerSettings settings = null;
      [ThreadStatic]
      private static object padlock = new Object( );
      public static LoggerSettings Settings
      {
         get
         {
            // A ThreadStatic initializer runs only on the first thread that touches the type.
            // Other threads find padlock null and create their own here.
            if ( padlock == null ) padlock = new Object( );
            lock ( padlock )
               if ( settings == null )
                  settings = new LoggerSettings( );

            return settings;
         }
      }
      #endregion

      /// <summary>
      /// Soukromý konstruktor
      /// </summary>
      private LoggerSettings ()
      {
         Load( );
         if ( ConfigHelper.GetString( "LoggerFull", "0" ) == "1" )
            FullLog( );
      }

      /// <summary>
      /// Uvolnění třídy
      /// </summary>
      public static void Release ()
      {
         // Affects only the calling thread. Disposed then stays true on that thread, so later
         // Release calls there return early, while Settings builds a fresh instance on its next
         // access.
         if ( Disposed )
            return;

         Disposed = true;
         settings = null;
         padlock = null;
      }

      private bool SectionAsString(NameValueCollection moduleSection, string key, out string returnString)
      {
         // Returns true whenever the key is present, even when its value is empty, so an empty
         // DirectoryLogs still reaches the PathLog setter.
         returnString = string.Empty;
         bool exist = false;
         if (moduleSection[key] != null)
         {
            returnString = moduleSection[key];
            exist = true;
         }
         return exist;
      }

      internal static bool ParseFlag(string input,out bool stav)
      {
         stav=false;
         bool parsed = false;
         if(!String.IsNullOrEmpty(input))
         {
            // "1" and "-1" mean true and "0" means false. Any other text, such as "true", returns
            // false and leaves the caller's property unchanged.
            stav = ( input == "1" || input == "-1" );
            parsed = stav || input == "0";
         }
         return parsed;
      }

      /// <summary>
      /// Načtení nastavení z konfigurace
      /// </summary>
      public void Load()
      {
         string sectioningName = modulename.Replace(".", "_");
         try
         {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // RefreshSection makes the next GetSection read the file again instead of using a
            // cached copy.
            ConfigurationManager.RefreshSection(config.GetSection(sectioningName)?.SectionInformation.Name);
            SectionInformation SectionInfo = config.GetSection(sectioningName)?.SectionInformation;
            NameValueCollection moduleSection = null;
            try
            {
               if ( SectionInfo != null )
               {
                  // Values are read only when the section's handler yields a NameValueCollection;
                  // otherwise every default stays.
                  moduleSection = ConfigurationManager.GetSection(sectioningName) as NameValueCollection;
                  if (moduleSection != null)
                  {
                     int valueParam;
                     string valueString=string.Empty;
                     bool valueBool;
                     // Each key is applied only when it parses, so a bad or missing value keeps
                     // the current setting.
                     if ( int.TryParse( moduleSection["SizeOneLog"], out valueParam ) )
                        SizeMbOneLog = valueParam;
                     if ( int.TryParse( moduleSection["SizeLogsPerDay"], out valueParam ) )
                        SizeMbLogsPerDay = valueParam;
                     if ( int.TryParse( moduleSection["SizeAllLogs"], out valueParam ) )
                        SizeMbAllLogs = valueParam;
                     if ( int.TryParse(moduleSection["DayConfigFiles"], out valueParam))
                        CountConfigPerDay = valueParam;
                     if (int.TryParse(moduleSection["DeletesConfigAfterDay"], out valueParam))
                        LogDeleteAfterDay = valueParam;
                     // Any integer other than 1 turns compression off; non-numeric text keeps the
                     // default.
                     if (int.TryParse(moduleSection["CompressUnusedLogs"], out valueParam))
                        CompressLog = valueParam==1;
                     if (SectionAsString(moduleSection, "DirectoryLogs", out valueString))
                        PathLog = valueString;
                     if ( int.TryParse( moduleSection["LoggerResponseContentSize"], out valueParam ) )
                        LoggerResponseContentSize = valueParam;
                     if ( ParseFlag( moduleSection["LoggedHint"], out valueBool ) )
                        LoggedHint = valueBool;
                     if ( ParseFlag( moduleSection["LoggedInfo"], out valueBool ) )
                        LoggedInfo = valueBool;
                     if ( ParseFlag( moduleSection["LoggedWarning"], out valueBool ) )
                        LoggedWarning = valueBool;
                     if ( ParseFlag( moduleSection["LoggedException"], out valueBool ) )
                        LoggedException = valueBool;
                     if ( ParseFlag( moduleSection["LoggedHttpRequest"], out valueBool ) )
                        LoggedHttpRequest = valueBool;
                     if ( ParseFlag( moduleSection["LoggedHttpResponse"], out valueBool ) )
                        LoggedHttpResponse = valueBool;
                     if ( ParseFlag( moduleSection["LoggedInputMethod"], out valueBool ) )
                        LoggedInputMethod = valueBool;
                     if ( ParseFlag( moduleSection["LoggedParams"], out valueBool ) )
                        LoggedParams = valueBool;
                     if ( ParseFlag( moduleSection["LoggedResultMethod"], out valueBool ) )
                        LoggedResultMethod = valueBool;
                     if ( ParseFlag( moduleSection["LoggedSeparator"], out valueBool ) )
                        LoggedSeparator = valueBool;
                     if ( ParseFlag( moduleSection["LoggedMemory"], out valueBool ) )
                        LoggedMemory = valueBool;
                  }

               }
            }
            catch ( Exception ex )
            {
               // Errors are logged and not rethrown, so the constructor still completes, and keys
               // not yet applied keep their defaults.
               Logger.Exception( ex, true );
            }
            finally { moduleSection = null; SectionInfo = null; }

         }
         catch ( Exception ex )
         {
            Logger.Exception( ex, true );
         }
      }

      /// <summary>
      /// Returns the next archive number for a mask: the largest number parsed from matching file
      /// names, plus one when compression is on. With no parsable match the result is 0, or 1 with
      /// compression on.
      /// </summary>
      public int CurrentFile(string filename, string fileMask, string extension)
      {
         int dayLogCount = 0;
         var filesLogs = new System.Collections.Generic.List<string>();
         var dir = new DirectoryInfo(Path.GetDirectoryName(filename));

         try
         {
            if ( dir.Exists )
            {
               int fileLogCount = 0;
               var pathLogFiles = dir.GetFiles( fileMask + extension );
               if ( pathLogFiles.Length > 0 )
               {
                  foreach ( var fileNumber in pathLogFiles )
                     if ( int.TryParse( Path.GetFileNameWithoutExtension( fileNumber.FullName.Replace( dir + "\\" + fileMask.Replace( "*", "" ), "" ).Replace( "_", "" ) ),
                           out fileLogCount ) )
                     {
                        if ( fileLogCount > dayLogCount )
                           dayLogCount = fileLogCount;
                     }
               }
               // pokud je komprimace zapnuta, navysim krok
               if ( Settings.CompressLog )
                  dayLogCount++;
            }
         }
         finally
         {
            filesLogs.Clear( );
         }

         return dayLogCount;

      }

      /// <summary>
      /// Turns every logging flag on; the constructor calls it when ConfigHelper returns "1" for
      /// LoggerFull.
      /// </summary>
      public void FullLog( )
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
