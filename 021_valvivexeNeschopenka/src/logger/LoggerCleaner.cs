/*
 * Compresses finished log files into numbered zip archives and deletes logs and archives that
 * break the retention limits in LoggerSettings. CompressAndCleanLog archives one file and then
 * runs four cleanup passes (age, count per mask, total size, size per mask) through a delegate's
 * asynchronous invocation. FindAndCompressOldLog sweeps earlier days' logs on a background task.
 * Both return at once and report completion through an optional callback. LoggerSettings keeps one
 * instance per thread, so this background work reads its own freshly loaded settings, and runtime
 * changes made on the caller's thread are not seen there. The cleanup passes share
 * SortFilesDescMany to collect candidate files with their last write times.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace valvivex.eNeschopenka.logger
{
    [ComVisible(false)]
    class LoggerCleaner : IDisposable
    {
        /// <summary>
        /// Task started by FindAndCompressOldLog, kept only as a reference until Dispose clears it.
        /// </summary>
        private Task _findTask;
        /// <summary>
        /// Async result and delegate of the last CompressAndCleanLog call, held until Dispose
        /// clears them; nothing in the class waits on them.
        /// </summary>
        private IAsyncResult asynchResultCompress { get; set; }
        private object callback { get; set; }

        /// <summary>
        /// Signature used to run CompressAndClean through BeginInvoke/EndInvoke.
        /// </summary>
        private delegate void CompressLogCallback(string filename, LoggerStream stream, bool compressCurrentFile = true);

        /// <summary>
        /// Returns true when compression is enabled and the work has been queued, false otherwise.
        /// In the false case onCompleted runs synchronously before returning. In the true case it
        /// runs on the pool thread after CompressAndClean finishes, whether or not that threw.
        /// </summary>
        public bool CompressAndCleanLog(LoggerStream logStream, string logFile, bool compressCurrentFile = true, Action onCompleted = null)
        {
            if (LoggerSettings.Settings.CompressLog)
            {
                var asyncCallBack = new CompressLogCallback(CompressAndClean);
                this.callback = asyncCallBack;
                // BeginInvoke runs CompressAndClean on a thread-pool thread; the completion
                // callback is attached only when onCompleted is given.
                this.asynchResultCompress = asyncCallBack.BeginInvoke(logFile, logStream, compressCurrentFile,
                    onCompleted != null
                        ? new AsyncCallback(ar =>
                        {
                            try
                            {
                                // EndInvoke rethrows any exception from CompressAndClean; catching
                                // it here lets the callback go on so onCompleted still runs.
                                asyncCallBack.EndInvoke(ar);
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(
                                    string.Format("LoggerCleaner.CompressAndCleanLog: chyba v EndInvoke: {0}", e.Message));
                            }

                            onCompleted();
                        })
                        : null, null);
                return true;
            }
            onCompleted?.Invoke();
            return false;
        }

        /// <summary>
        /// With compression off, onCompleted runs at once. With it on, onCompleted runs as a
        /// continuation on the thread that finishes the task, even if the task faulted, and without
        /// a callback the task simply runs on its own.
        /// </summary>
        public void FindAndCompressOldLog(Action onCompleted = null)
        {
            if (LoggerSettings.Settings.CompressLog)
            {
                // LongRunning hints to the scheduler that the sweep may take a while, so it should
                // not tie up a regular pool thread.
                this._findTask = Task.Factory.StartNew(FindAndCompressOldLogs, CancellationToken.None,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);

                if (onCompleted != null)
                {
                    this._findTask.ContinueWith(t => onCompleted(), TaskContinuationOptions.ExecuteSynchronously);
                    return;
                }
            }
            else
            {
                onCompleted?.Invoke();
            }
        }

        /// <summary>
        /// For each day from 1 to LogDeleteAfterDay back (today is never included), finds
        /// '&lt;base&gt;_&lt;yyyyMMdd&gt;*.log' in PathLog and compresses each match into
        /// '&lt;dir&gt;\&lt;base&gt;_&lt;yyyyMMdd&gt;_&lt;N&gt;.zip', with N from CurrentFile. The
        /// base is the assembly name with dots turned into underscores, so assembly a.b gives
        /// 'a_b'. With LogDeleteAfterDay 0 or less the loop does not run.
        /// </summary>
        private static void FindAndCompressOldLogs()
        {
            if (string.IsNullOrEmpty(LoggerSettings.Settings.PathLog))
            {
                return;
            }

            var basefilename = string.Format("{0}.log", Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace(".", "_"));
            for (var days = 1; days <= LoggerSettings.Settings.LogDeleteAfterDay; days++)
            {
                // A failure aborts the remaining files of that day only; it is traced and the loop
                // moves on to the next day.
                try
                {
                    var pattern = string.Format("{0}_{1}*", Path.GetFileNameWithoutExtension(basefilename),
                        DateTime.Today.AddDays(-days).ToString("yyyyMMdd"));
                    var files = Directory.GetFiles(LoggerSettings.Settings.PathLog, pattern + ".log");
                    foreach (var file in files)
                    {
                        var patOne = Path.GetFileNameWithoutExtension(string.Format("{0}.log", Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace(".", "_")));
                        var maskFile = string.Format("{0}_{1}",
                            patOne, DateTime.Today.AddDays(-days).ToString("yyyyMMdd"));
                        var r = maskFile.Replace("*", "");
                        var dir = Path.GetDirectoryName(file);
                        // The number is recomputed for every file, so logs of the same day get
                        // consecutive archives: with _1.zip and _2.zip present the first log goes
                        // to _3.zip and the next to _4.zip.
                        r = string.Format("{0}\\{1}_{2}.zip", dir, r, LoggerSettings.Settings.CurrentFile(dir + "\\" + r, maskFile, ".zip"));
                        CompressLog(file, r);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("LoggerCleaner.FindAndCompressOldLogs: chyba pro den -{0}: {1}", days, e.Message));
                }
            }
        }

        /// <summary>
        /// Does nothing while Logger.LoggerOff is set. Otherwise it optionally archives filename
        /// under the stream's mask and then runs each cleanup pass whose limit is above zero, in
        /// the order age, daily count, total size, daily size. Later passes see only the files that
        /// earlier passes left.
        /// </summary>
        private static void CompressAndClean(string filename, LoggerStream loggerStream, bool compressCurrentFile = true)
        {
            if (Logger.LoggerOff) return;

            if (!string.IsNullOrEmpty(filename) && LoggerSettings.Settings.CompressLog)
            {
                if (compressCurrentFile)
                {
                    // Example: mask 'app_X*' gives the prefix 'app_X'; with app_X_1.zip and
                    // app_X_2.zip present CurrentFile returns 3, so the log goes into
                    // '<dir>\app_X_3.zip'.
                    var r = loggerStream.FileLogMask.Replace("*", "");
                    var dir = Path.GetDirectoryName(filename);
                    r = string.Format("{0}\\{1}_{2}.zip", dir, r, LoggerSettings.Settings.CurrentFile(dir + "\\" + r, loggerStream.FileLogMask, ".zip"));
                    CompressLog(filename, r);
                }
            }

            if (LoggerSettings.Settings.LogDeleteAfterDay > 0)
            {
                ClearByLongTime(loggerStream);
            }

            if (LoggerSettings.Settings.CountConfigPerDay > 0)
            {
                ClearByDailyCount(loggerStream);
            }

            if (LoggerSettings.Settings.SizeMbAllLogs > 0)
            {
                ClearByAllSize(loggerStream);
            }

            if (LoggerSettings.Settings.SizeMbLogsPerDay > 0)
            {
                ClearByDailySize(loggerStream);
            }
        }

        /// <summary>
        /// Komprimuje log file do zadaneho zip file, smaze log file
        /// </summary>
        /// <param name="fileLog">Soubor, ktery bude komprimovany</param>
        /// <param name="fileZip">Vystupni zip soubor</param>
        private static void CompressLog(string fileLog, string fileZip)
        {
            if (Logger.LoggerOff) return;

            ZipArchive archive;
            // An existing archive is opened in Update mode so the log is added beside earlier
            // entries; a missing one is created.
            if (!File.Exists(fileZip))
            {
                archive = ZipFile.Open(fileZip, ZipArchiveMode.Create);
            }
            else
            {
                archive = ZipFile.Open(fileZip, ZipArchiveMode.Update);
            }

            // Disposing in finally writes and closes the archive before the source is deleted; if
            // adding the entry throws, the exception propagates after disposal and the log file is
            // kept.
            try
            {
                archive.CreateEntryFromFile(fileLog, Path.GetFileName(fileLog), CompressionLevel.Optimal);
            }
            finally
            {
                archive.Dispose();
            }

            File.Delete(fileLog);
            Logger.Info(string.Format("Smazání logu '{0}' po jeho archivaci {1}.", Path.GetFileName(fileLog), fileZip));
        }

        /// <summary>
        /// Deletes .log and .zip files starting with '&lt;FileLogBase&gt;_' whose last write date
        /// is earlier than today minus LogDeleteAfterDay. With 14, a file last written 15 days ago
        /// is deleted, while one from exactly 14 days ago is kept because the comparison is strict.
        /// </summary>
        private static void ClearByLongTime(LoggerStream loggerStream)
        {
            if (LoggerSettings.Settings.LogDeleteAfterDay < 1) return;

            //Pokud je 'mask' soubor, potom vrací pole s jedním souborem.
            var files = SortFilesDescMany(loggerStream, loggerStream.FileLogBase + "_*", ".log", ".zip");
            var sortedFiles = files?.OrderByDescending(k => k.Key);

            if (sortedFiles != null)
            {
                foreach (var item in sortedFiles)
                {
                    var lastTime = File.GetLastWriteTime(item.Value);

                    if (lastTime.Date < DateTime.Today.Add(-TimeSpan.FromDays(LoggerSettings.Settings.LogDeleteAfterDay)))
                    {
                        try
                        {
                            File.Delete(item.Value);
                            Logger.Info("CleanOldFiles.ClearByLongTime " + item.Value);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Access-denied failures are logged and reported through
                            // Logger.RaiseFileDeleteFailed; any other failure goes to
                            // Logger.Exception. In both cases the loop continues with the next
                            // file.
                            Logger.Info($"CleanOldFiles.ClearByLongTime – nelze smazat '{item.Value}': nedostatečná oprávnění.");
                            Logger.RaiseFileDeleteFailed(item.Value);
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the CountConfigPerDay newest files matching the stream's mask, counting .log and
        /// .zip together, and deletes the rest; with 10, the 11th newest and all older files go.
        /// </summary>
        private static void ClearByDailyCount(LoggerStream loggerStream)
        {
            if (LoggerSettings.Settings.CountConfigPerDay < 1) return;

            //Pokud je 'mask' soubor, potom vrací pole s jedním souborem.
            var files = SortFilesDescMany(loggerStream, loggerStream.FileLogMask, ".log", ".zip");
            var sortedFiles = files?.OrderByDescending(k => k.Key);

            var countFile = 0;

            if (sortedFiles != null)
            {
                foreach (var item in sortedFiles)
                {
                    countFile++;

                    if (countFile > LoggerSettings.Settings.CountConfigPerDay)
                    {
                        try
                        {
                            File.Delete(item.Value);
                            Logger.Info("CleanOldFiles.ClearByDailyCount " + item.Value);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            Logger.Info($"CleanOldFiles.ClearByDailyCount – nelze smazat '{item.Value}': nedostatečná oprávnění.");
                            Logger.RaiseFileDeleteFailed(item.Value);
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks all '&lt;FileLogBase&gt;_*' logs and archives newest first, summing their sizes.
        /// Once the running total passes SizeMbAllLogs MiB, that file and every older one are
        /// deleted. Example with limit 256: sizes 200, 50 and 10 MiB give totals 200, 250 and 260,
        /// so only the third is removed. Deleted files stay in the total, and the byte limit is
        /// computed in int, which holds for limits up to 2047.
        /// </summary>
        private static void ClearByAllSize(LoggerStream loggerStream)
        {
            if (LoggerSettings.Settings.SizeMbAllLogs < 1) return;

            //Pokud je 'mask' soubor, potom vrací pole s jedním souborem.
            var files = SortFilesDescMany(loggerStream, loggerStream.FileLogBase + "_*", ".log", ".zip");
            var sortedFiles = files?.OrderByDescending(k => k.Key);

            var currentSize = (long)0;

            if (sortedFiles != null)
            {
                foreach (var item in sortedFiles)
                {
                    var file = new FileInfo(item.Value);
                    currentSize += file.Length;

                    if (currentSize > LoggerSettings.Settings.SizeMbAllLogs * 1024 * 1024)
                    {
                        try
                        {
                            File.Delete(item.Value);
                            Logger.Info("CleanOldFiles.ClearByAllSize " + item.Value);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            Logger.Info($"CleanOldFiles.ClearByAllSize – nelze smazat '{item.Value}': nedostatečná oprávnění.");
                            Logger.RaiseFileDeleteFailed(item.Value);
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same running-total rule as ClearByAllSize, but only over files matching the stream's
        /// mask and against SizeMbLogsPerDay.
        /// </summary>
        private static void ClearByDailySize(LoggerStream loggerStream)
        {
            if (LoggerSettings.Settings.SizeMbLogsPerDay < 1) return;

            //Pokud je 'mask' soubor, potom vrací pole s jedním souborem.
            var currentSize = (long)0;

            var files = SortFilesDescMany(loggerStream, loggerStream.FileLogMask, ".log", ".zip");
            var sortedFiles = files?.OrderByDescending(k => k.Key);

            if (sortedFiles != null)
            {
                foreach (var item in sortedFiles)
                {
                    var file = new FileInfo(item.Value);
                    currentSize += file.Length;

                    if (currentSize > LoggerSettings.Settings.SizeMbLogsPerDay * 1024 * 1024)
                    {
                        try
                        {
                            File.Delete(item.Value);
                            Logger.Info("CleanOldFiles.ClearByDailySize " + item.Value);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            Logger.Info($"CleanOldFiles.ClearByDailySize – nelze smazat '{item.Value}': nedostatečná oprávnění.");
                            Logger.RaiseFileDeleteFailed(item.Value);
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Získá pole souborů podle dané masky s datem jejich poslední změny.
        /// </summary>
        /// <param name="fileMask">Maska nebo název souboru.</param>
        /// <returns>Null, pokud soubor neexistuje.</returns>
        private static List<KeyValuePair<DateTime, string>> SortFilesDescMany(LoggerStream loggerStream, string fileMask, params string[] extension)
        {
            // Returns an empty list when FileLogPath is empty, null when no file matches any
            // extension, and otherwise unsorted pairs of last write time and path; callers order
            // them themselves. A mask that already ends with an extension is used as is, otherwise
            // the extension is appended, so 'app_X*' with '.log' and '.zip' searches 'app_X*.log'
            // and 'app_X*.zip'.
            var result = new List<KeyValuePair<DateTime, string>>();

            if (!string.IsNullOrEmpty(loggerStream.FileLogPath))
            {
                string[] getFiles = { };

                foreach (var ext in extension)
                {
                    try
                    {
                        string[] files = { };
                        //Maska již obsahuje příponu.
                        if (Path.GetExtension(fileMask) == ext)
                        {
                            files = Directory.GetFiles(loggerStream.FileLogPath, fileMask);
                        }
                        else //Jinak se přípona doplní.
                        {
                            files = Directory.GetFiles(loggerStream.FileLogPath, fileMask + ext);
                        }

                        // Union drops paths already collected, and a failed search for one
                        // extension is traced and skipped without losing the other results.
                        getFiles = getFiles.Union(files).ToArray();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(string.Format("LoggerCleaner.SortFilesDescMany: chyba při hledání souborů '{0}': {1}", fileMask + ext, e.Message));
                    }

                }

                if (getFiles.Count() == 0)
                {
                    return null;
                }

                foreach (var file in getFiles)
                {
                    var lastTime = File.GetLastWriteTime(file);
                    result.Add(new KeyValuePair<DateTime, string>(lastTime, file));
                }

            }
            return result;
        }

        /// <summary>
        /// Only drops the stored references; running compression or sweep work is neither awaited
        /// nor cancelled.
        /// </summary>
        public void Dispose()
        {
            this.asynchResultCompress = null;
            this._findTask = null;
            this.callback = null;
        }
    }
}
