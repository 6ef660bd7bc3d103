/*
 * Compresses finished log files into numbered zip archives and deletes logs that break the age,
 * count or size limits in LoggerSettings.Settings. The two public entry points start their work on
 * a background thread through delegate BeginInvoke. Each one stores the started delegate and its
 * IAsyncResult, and ReceiveResult later waits on whichever operation was started last and calls
 * EndInvoke. CompressAndClean zips the current file and then runs four clearing passes in a fixed
 * order. Each pass lists the matching .log and .zip files through SortFilesDescMany and walks them
 * newest first. CompressLog is the shared step that adds one file to an archive and then removes
 * the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace valvivex.interaction.logger
{
   [ComVisible(false)]
   internal class LoggerCleaner : IDisposable
   {
      /// <summary>
      /// These delegate types let the static workers run in the background with BeginInvoke and be
      /// finished later with EndInvoke.
      /// </summary>
      delegate void CompressLogCallback( string filename, LoggerStream stream, bool compressCurrentFile = true );
      delegate void FindOldLogsCallback();

      /// <summary>
      /// These hold the results of the most recent compress run and find run; ReceiveResult picks
      /// one of them by the type stored in callback.
      /// </summary>
      IAsyncResult asynchResultCompress { get; set; }
      IAsyncResult asynchResultFind { get; set; }
      /// <summary>
      /// Holds whichever delegate was started last. Each public call overwrites it, so
      /// ReceiveResult can only wait for the latest operation.
      /// </summary>
      Object callback { get; set; }

      #region .  Public  .

      /// <summary>
      /// Queues CompressAndClean on a background thread and returns at once. When CompressLog is
      /// off nothing is started, so the clearing passes don't run from here either.
      /// </summary>
      public void CompressAndCleanLog( LoggerStream logStream, string logFile, bool compressCurrentFile = true )
      {
         if ( LoggerSettings.Settings.CompressLog )
         {
            // na pozadi (rucni zavreni)
            var cbcompress = new CompressLogCallback( CompressAndClean );
            callback = cbcompress;
            asynchResultCompress = cbcompress.BeginInvoke( logFile, logStream, compressCurrentFile, null, null );
         }
      }

      /// <summary>
      /// Queues FindAndCompressOldLogs in the background when compression is on; call ReceiveResult
      /// afterwards to wait for it and to see its exceptions.
      /// </summary>
      public void FindAndCompressOldLog()
      {
         if ( LoggerSettings.Settings.CompressLog )
         {
            var cblog = new FindOldLogsCallback( FindAndCompressOldLogs );
            callback = cblog;
            asynchResultFind = cblog.BeginInvoke( null, null );
         }
      }

      #endregion

      #region .  Private metody  .

      /// <summary>
      /// Komprimace vsech starych logu
      /// </summary>
      static void FindAndCompressOldLogs()
      {
         // Without a log directory there is nothing to search.
         if ( string.IsNullOrEmpty( LoggerSettings.Settings.PathLog ) )
            return;

         // The base log name comes from the executing assembly with its dots replaced by
         // underscores; for example, assembly My.App gives My_App.log.
         string name = string.Format( "{0}.log", Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace( ".", "_" ) );
         // Walks back one day at a time, from yesterday to LogDeleteAfterDay days ago, so today's
         // logs are not touched here. With a limit of 0 or less the loop doesn't run.
         for ( int i = 1; i <= LoggerSettings.Settings.LogDeleteAfterDay; i++ )
         {
            // The mask is base_yyyyMMdd*, so once ".log" is appended it matches that day's log and
            // every numbered split of it, for example My_App_<day>.log.
            string loggerFileName = string.Format( "{0}_{1}*", Path.GetFileNameWithoutExtension( name ), DateTime.Today.AddDays( -i ).ToString( "yyyyMMdd" ) );
            var logFileName = Directory.GetFiles( LoggerSettings.Settings.PathLog, loggerFileName + ".log" );
            foreach ( string fileName in logFileName )
            {
               string tiffName = Path.GetFileNameWithoutExtension( string.Format( "{0}.log", Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace( ".", "_" ) ) );
               // The archive stem is base_yyyyMMdd; each old log of that day goes into stem_n.zip
               // in the log's own directory, with n taken from CurrentFile.
               string zipName = string.Format( "{0}_{1}", tiffName, DateTime.Today.AddDays( -i ).ToString( "yyyyMMdd" ) ).Replace( "*", "" );
               string path = Path.GetDirectoryName( fileName );
               zipName = string.Format( "{0}\\{1}_{2}.zip", path, zipName, LoggerSettings.Settings.CurrentFile( path + "\\" + zipName, zipName, ".zip" ) );
               CompressLog( fileName, zipName );
            }
         }
      }

      /// <summary>
      /// Runs on a background thread. Age clearing comes first, so expired files are already gone
      /// when the count and size limits are applied to what remains.
      /// </summary>
      static void CompressAndClean( string filename, LoggerStream loggerStream, bool compressCurrentFile = true )
      {
         if ( Logger.LoggerOff )
            return;

         if ( LoggerSettings.Settings.CompressLog )
         {
            if ( compressCurrentFile )
            {
               // aktualni logfile archivuji
               string zipName = loggerStream.FileLogMask.Replace( "*", "" );
               string path = Path.GetDirectoryName( filename );
               zipName = string.Format( "{0}\\{1}_{2}.zip", path, zipName, LoggerSettings.Settings.CurrentFile( path + "\\" + zipName, loggerStream.FileLogMask, ".zip" ) );
               CompressLog( filename, zipName );
            }
         }
         // vyhod starsi logy
         if ( LoggerSettings.Settings.LogDeleteAfterDay > 0 )
            ClearByLongTime( loggerStream );

         // vyhod novejsi logy jak limit
         if ( LoggerSettings.Settings.CountConfigPerDay > 0 )
            ClearByDailyCount( loggerStream );

         // vyhod logy podle velikosti vsech logu dohromady celkem
         if ( LoggerSettings.Settings.SizeMbAllLogs > 0 )
            ClearByAllSize( loggerStream );

         // vyhod logy podle velikosti vsech logu dohromady denne
         if ( LoggerSettings.Settings.SizeMbLogsPerDay > 0 )
            ClearByDailySize( loggerStream );
      }

      /// <summary>
      /// Opens the archive in Create mode when it doesn't exist yet and in Update mode otherwise,
      /// so later logs go into an existing zip. The entry is named after the log's file name. The
      /// log is deleted only after the archive has been disposed.
      /// </summary>
      static void CompressLog( string fileLog, string fileZip )
      {
         if ( Logger.LoggerOff )
            return;

         using ( var archive = !File.Exists( fileZip )
                  ? ZipFile.Open( fileZip, ZipArchiveMode.Create )
                  : ZipFile.Open( fileZip, ZipArchiveMode.Update ) )
         {
            archive.CreateEntryFromFile( fileLog, Path.GetFileName( fileLog ), CompressionLevel.Optimal );
         }
         File.Delete( fileLog );
         Logger.Info( String.Format( "Smazání logu '{0}' po jeho archivaci {1}.", Path.GetFileName( fileLog ), fileZip ) );
      }

      /// <summary>
      /// Cekani na dokonceni komprimace
      /// </summary>
      /// <param name="timeout">Pockat max zadany cas (ms)</param>
      /// <returns>true - bylo dokonceno</returns>
      public bool ReceiveResult( int timeout )
      {
         // pockam na dokonceni zpracovani asynchronniho volani
         var asynchResult = callback is FindOldLogsCallback ? asynchResultFind : asynchResultCompress;
         // WaitOne blocks for up to timeout milliseconds (-1 waits with no limit). On timeout it
         // returns false, EndInvoke is not called, and false is returned.
         var result = asynchResult.AsyncWaitHandle.WaitOne( timeout );
         if ( result )
            if ( callback is CompressLogCallback )
            {
               ( ( CompressLogCallback )callback ).EndInvoke( asynchResult );
               return result;
            }
            else if ( callback is FindOldLogsCallback )
            {
               (( FindOldLogsCallback)callback).EndInvoke( asynchResult );
               return result;
            }
            else
               throw new InvalidOperationException( String.Format( "[{0}]|Neocekavany typ callbacku {1}", LoggerSettings.Settings.modulename, callback.GetType().ToString() ) );
         return result;
      }

      /// <summary>
      /// Vymazani starych logu
      /// </summary>
      static void ClearByLongTime( LoggerStream loggerStream )
      {
         if ( LoggerSettings.Settings.LogDeleteAfterDay < 1 )
            return;

         // The mask FileLogBase_* covers the logs and archives of every day, not only the current
         // day's.
         var sortFilesDesc = SortFilesDescMany( loggerStream, loggerStream.FileLogBase + "_*", ".log", ".zip" );
         var orderByDescending = sortFilesDesc?.OrderByDescending( key => key.Key );
         if ( orderByDescending != null )
            foreach ( var logg in orderByDescending )
            {
               // vsechny zkontroluji na datum; ty starsi smazu
               var logDate = File.GetLastWriteTime( logg.Value );
               // A file is removed when its last write date is strictly before today minus the
               // limit. With 14 days, a file written 15 days ago is deleted, while one written
               // exactly 14 days ago stays.
               if ( logDate.Date < DateTime.Today.Add( -TimeSpan.FromDays( LoggerSettings.Settings.LogDeleteAfterDay ) ) )
               {
                  File.Delete( logg.Value );
                  Logger.Info( "CleanOldFiles.ClearByLongTime " + logg.Value );
               }
            }
      }

      /// <summary>
      /// Vymazani novejsich logu
      /// </summary>
      static void ClearByDailyCount( LoggerStream loggerStream )
      {
         if ( LoggerSettings.Settings.CountConfigPerDay < 1 )
            return;

         // FileLogMask limits this pass to the current log's files. Going newest first, the first
         // CountConfigPerDay files are kept and every later one is deleted; for example, 12 files
         // with a limit of 10 lose the 2 oldest.
         var sortFilesDesc = SortFilesDescMany( loggerStream, loggerStream.FileLogMask, ".log", ".zip" );
         var orderByDescending = sortFilesDesc?.OrderByDescending( key => key.Key );
         int fileCount = 0;
         if ( orderByDescending != null )
            foreach ( var logg in orderByDescending )
            {
               fileCount++;
               if ( fileCount > LoggerSettings.Settings.CountConfigPerDay )
               {
                  File.Delete( logg.Value );
                  Logger.Info( "CleanOldFiles.ClearByDailyCount " + logg.Value );
               }
            }
      }

      /// <summary>
      /// Vymazani logu s omezenim velikosti (celkem logy ze vsech dnu)
      /// </summary>
      static void ClearByAllSize( LoggerStream loggerStream )
      {
         if ( LoggerSettings.Settings.SizeMbAllLogs < 1 )
            return;

         var sortFilesDesc = SortFilesDescMany( loggerStream, loggerStream.FileLogBase + "_*", ".log", ".zip" );
         var orderByDescending = sortFilesDesc?.OrderByDescending( key => key.Key );
         long sumLogSize = 0;
         if ( orderByDescending != null )
            foreach ( var logg in orderByDescending )
            {
               // The running total also counts files already deleted, so once the limit is crossed
               // every older file is removed too. The 1024L factor keeps the byte limit in long,
               // so 1024 MB becomes 1073741824 bytes.
               sumLogSize += new FileInfo( logg.Value ).Length;
               if ( sumLogSize > ( LoggerSettings.Settings.SizeMbAllLogs * 1024L * 1024 ) )
               {
                  File.Delete( logg.Value );
                  Logger.Info( "CleanOldFiles.ClearByAllSize " + logg.Value );
               }
            }
      }

      /// <summary>
      /// Vymazani logu s omezenim velikosti (logy dneska)
      /// </summary>
      static void ClearByDailySize( LoggerStream loggerStream )
      {
         if ( LoggerSettings.Settings.SizeMbLogsPerDay < 1 )
            return;

         long sumLogSize = 0;
         var sortFilesDesc = SortFilesDescMany( loggerStream, loggerStream.FileLogMask, ".log", ".zip" );
         var orderByDescending = sortFilesDesc?.OrderByDescending( key => key.Key );
         if ( orderByDescending != null )
            foreach ( var logg in orderByDescending )
            {
               // Uses the same cumulative rule as ClearByAllSize, but only over files matching the
               // current mask; the default 500 MB allows 524288000 bytes.
               sumLogSize += new FileInfo( logg.Value ).Length;
               if ( sumLogSize > ( LoggerSettings.Settings.SizeMbLogsPerDay * 1024L * 1024 ) )
               {
                  File.Delete( logg.Value );
                  Logger.Info( "CleanOldFiles.ClearByDailySize " + logg.Value );
               }
            }
      }

      /// <summary>
      /// Nalezeni souboru logu podle masky
      /// </summary>
      /// <param name="loggerStream">Stream logu s cestou k souborum</param>
      /// <param name="fileMask">maska souboru</param>
      /// <returns>klic - datum, hodnota - jmeno souboru</returns>
      static Dictionary<DateTime, String> SortFilesDescMany( LoggerStream loggerStream, string fileMask, params string[] extension )
      {
         // Returns an empty dictionary when FileLogPath is empty and null when no file matches;
         // callers handle both through ?. and a null check. The dictionary keeps no order, so
         // callers sort by key.
         var dictNameDate = new Dictionary<DateTime, String>();
         if ( !String.IsNullOrEmpty( loggerStream.FileLogPath ) )
         {
            string[] mFiles = new string[0];
            // Each extension is appended to the mask unless the mask already ends with it. For
            // example, mask App_* with .log and .zip searches App_*.log and App_*.zip.
            foreach ( string ext in extension )
               if ( Path.GetExtension( fileMask ) == ext )
                  mFiles = mFiles.Concat( Directory.GetFiles( loggerStream.FileLogPath, fileMask ) ).ToArray();
               else
                  mFiles = mFiles.Concat( Directory.GetFiles( loggerStream.FileLogPath, fileMask + ext ) ).ToArray();
            if ( mFiles.Count() == 0 )
               return null;

            foreach ( string file in mFiles )
            {
               DateTime fileDate = File.GetLastWriteTime( file );
               // Files with the same last write time are moved forward one tick at a time until
               // the key is free, so none is dropped. Their order then follows the order of the
               // search.
               while ( dictNameDate.ContainsKey( fileDate ) )
                  fileDate = fileDate.AddTicks( 1 );
               dictNameDate.Add( fileDate, file );
            }
         }
         return dictNameDate;
      }

      #endregion

      #region IDisposable Members

      /// <summary>
      /// Only drops the references; a background run still in progress is neither awaited nor
      /// stopped.
      /// </summary>
      public void Dispose ()
      {
         asynchResultCompress = null;
         asynchResultFind = null;
         callback =  null;
         GC.SuppressFinalize ( this );
      }

      #endregion
   }
}
