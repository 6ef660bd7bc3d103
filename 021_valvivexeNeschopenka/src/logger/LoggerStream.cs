/*
 * Writes log output into one file per day, and per session on a terminal server, under the
 * configured log folder. LoggerStream opens or creates today's file in its constructor. It appends
 * under a lock, flushing after each write, and counts the bytes in DataWritten so IsOverQuota can
 * compare them with the per-file megabyte quota. SwitchFiles rotates one caller at a time: it
 * closes the file, copies it to a name built from LoggerSettings.Settings.CurrentFile, reopens the
 * daily file and passes the copy to LoggerCleaner. Errors are traced and swallowed rather than
 * thrown. ConfigHelper reads appSettings values, and LoggerEx adds parsing helpers and a
 * LoggerParams array append.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.logger
{
    internal class ConfigHelper
    {
        /// <summary>
        /// Returns the appSettings value for key, or defaultValue when the key is absent. If
        /// reading the configuration throws, null is returned rather than defaultValue.
        /// </summary>
        public static string LoadString(string key, string defaultValue = null)
        {
            string RetValue = null;
            try {
                RetValue = System.Configuration.ConfigurationManager.AppSettings[key] ?? defaultValue;
            } catch {
                RetValue = null;
            }
            return RetValue;
        }
    }

    [ComVisibleAttribute(false)]
    public static class LoggerEx
    {
        /// <summary>
        /// Pokud je obsah stringu 1, -1,  true => true
        /// </summary>
        public static bool TryParseBool(this string value, out bool stav)
        {
            // stav is true for "1", "-1" or any casing of "true". The return value is true only
            // for those and for "0", so "TRUE" gives true/true, "0" gives false/true, and "yes" or
            // null gives false/false.
            stav = false;
            bool parsed = false;

            if (!string.IsNullOrEmpty(value))
            {
                stav = (value == "1" || value == "-1" || value.ToLower() == true.ToString().ToLower());
                parsed = stav || value == "0";
            }

            return parsed;
        }

        public static bool TryParseInt(this string value, out int stav)
        {
            // int.MinValue marks null or empty input. For non-empty text int.TryParse overwrites
            // stav, leaving 0 when parsing fails.
            stav = int.MinValue;

            if (string.IsNullOrEmpty(value))
                return false;

            return int.TryParse(value, out stav);
        }

        public static bool TryParseString(this string value, out string returnString)
        {
            // Empty input is normalised to null, so the return value and returnString always
            // agree.
            returnString = !string.IsNullOrEmpty(value) ? value : null;

            return returnString != null;
        }

        public static TimeSpan Duration(this DateTime value, DateTime? fromTime)
        {
            // Subtracts fromTime from value, so a later fromTime gives a negative span and a
            // missing fromTime yields zero.
            if (fromTime.HasValue)
            {
                return value - fromTime.Value;
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Pole je zvětšeno a přídáno klíč/hodnota jako poslední.
        /// </summary>
        public static LoggerParams[] Add(this LoggerParams[] pars, string name, object o)
        {
            // A null value leaves the array unchanged and returns the same instance. Otherwise a
            // copy one element longer is built and the original is left untouched. pars itself
            // must not be null, since its Length is read.
            if (o == null)
            {
                return pars;
            }

            LoggerParams[] returnParams = new LoggerParams[pars.Length + 1];
            pars.CopyTo(returnParams, 0);

            
            // For example, two existing entries give a new array of three, with the new pair at
            // index 2.
            returnParams.SetValue(new LoggerParams(name, o), returnParams.Length - 1);

            return returnParams;
        }
    }


    /// <summary>
    ///     Представляет поток, переадресующий все записи в текстовый файл.
    /// Обладает возможностью ротации лог-файлов.
    /// </summary>
    [ComVisibleAttribute(false)]
    internal class LoggerStream : Stream
    {
        #region статические свойства, константы, методы

        /// <summary>
        /// Vrací cestu k dnešnímu log souboru pro aktuální session.
        /// </summary>
        internal static string GetTodayLogPath(string logFileName)
        {
            // Passes PathLog straight in as the folder, whereas the instance FileLogPath keeps
            // only the directory part of that same setting.
            return LoggerFileHelper.BuildTodayLogPath(LoggerSettings.Settings.PathLog, logFileName);
        }
        #endregion

        /// <summary>
        /// Guards inner during writes, SetLength and the close-and-reopen step of SwitchFiles, so
        /// no write lands on a stream that is being replaced.
        /// </summary>
        private object semafor = new object();

        /// <summary>
        /// SwitchFiles sets this to 1 through Interlocked.CompareExchange while a rotation runs. A
        /// concurrent call sees 1 and returns at once.
        /// </summary>
        private volatile int _switchingFlag;
        private int switchingFlag
        {
            get { return _switchingFlag; }
            set { _switchingFlag = value; }
        }
        /// <summary>
        /// After a failed reopen, SwitchFiles returns immediately until SwitchFailedUntil, one
        /// minute later, has passed. A successful reopen clears the deadline.
        /// </summary>
        private static readonly TimeSpan c_switchFailedCooldown = TimeSpan.FromMinutes(1d);
        private DateTime? SwitchFailedUntil { get; set; }

        public bool Disposed { get; private set; }

        #region свойства для работы с потоком

        private FileStream _inner;

        /// <summary>
        ///     Поток-обертка, выполняющий запись на диск.
        /// </summary>
        private FileStream inner
        {
            get { return _inner; }

            // Every assignment, null included, stamps Opened with today's date. That is why Close
            // clears Opened only after nulling inner.
            set
            {
                _inner = value;
                this.Opened = DateTime.Today;
            }
        }

        /// <summary>
        /// День, когда был открыт поток.
        /// </summary>
        public DateTime? Opened { get; private set; }

        private string CurrentLogPath
        {
            get
            {
                // Empty when FileLogPath yields nothing; otherwise the wildcard is dropped from
                // the mask. Folder "logs" and name "app.log" outside a terminal session give
                // "logs\app_" plus the yyyyMMdd day plus ".log". Because the mask uses today's
                // date, the path moves to a new file after midnight.
                string path = string.Empty;
                if (!string.IsNullOrEmpty(this.FileLogPath))
                {
                    path = Path.Combine(this.FileLogPath, this.FileLogMask.Replace("*", "")) + ".log";
                }

                return path;
            }
        }


        public string FileFullPath { get; set; } = string.Empty;

        public string FileLogName { get; private set; } = string.Empty;


        /// <summary>
        /// Bytes counted for the open file: the existing length at open, plus each written count.
        /// Close resets it to 0.
        /// </summary>
        private long DataWritten { get; set; }

        #region квота на размер выходного файла

        /// <summary>
        ///     Квота на размер одного лог-файла.
        /// </summary>
        private long FileQuota
        {
            // Converts megabytes to bytes, so a setting of 5 gives 5,242,880.
            get { return LoggerSettings.Settings.SizeMbOneLog * 1024 * 1024; }
        }

        #endregion

        #region адрес, имя и расширение выходного файла

        private string _filePath { get; set; }

        /// <summary>
        ///     Путь к выходному каталогу.
        /// </summary>
        public string FileLogPath
        {
            get
            {
                // With no stored value the application base folder is used. Otherwise
                // Path.GetDirectoryName keeps only what precedes the last separator, so a setting
                // ending in a separator names that folder and one without names its parent.
                if (string.IsNullOrEmpty(this._filePath))
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                else
                {
                    return Path.GetDirectoryName(_filePath);
                }
            }

            private set
            {
                this._filePath = value;
            }
        }

        /// <summary>
        /// Маска, по которой ищутся лог-файлы.
        /// </summary>
        public string FileLogMask
        {
            get
            {
                // The trailing * lets the same mask match rotated copies whose suffix follows the
                // day. A terminal server session adds the process's session id in parentheses, so
                // sessions write to separate files.
                string val = null;
                using (Process currentProcess = Process.GetCurrentProcess())
                {
                    if (SystemInformation.TerminalServerSession)
                    {
                        val = $"{this.FileLogBase}_{DateTime.Today.ToString("yyyyMMdd")}({currentProcess.SessionId})*";
                    }
                    else
                    {
                        val = $"{this.FileLogBase}_{DateTime.Today.ToString("yyyyMMdd")}*";
                    }
                }
                return val;
            }
        }

        /// <summary>
        /// Базовая часть имени файла.
        /// </summary>
        public string FileLogBase
        {
            get
            {
                // FileLogName's extension is dropped, so a name with any extension still yields a
                // .log file.
                return Path.GetFileNameWithoutExtension(this.FileLogName);
            }
        }
        #endregion

        #region восстановление выходного потока

        /// <summary>
        /// Запись прошла успешно, поток открыт.
        /// </summary>
        private bool CanOpen { get; set; }
        #endregion

        #endregion

        #region конструкторы и дисков.

        public LoggerStream(string FileName)
        {
            // When logging is switched off globally or LogOff is "1" in appSettings, inner stays
            // null. CanWrite is then false and every write does nothing.
            if (Logger.LoggerOff || ConfigHelper.LoadString("LogOff", "0") == "1")
            {
                return;
            }
            
            // FileLogPath and FileLogName must both be set before CurrentLogPath is read.
            LoadSettings();
            
            FileLogName = FileName;

            if (string.IsNullOrEmpty(CurrentLogPath))
            {
                return;
            }

            try
            {
                // An existing file is reopened for appending. Its length seeds DataWritten so
                // earlier content counts toward the quota, and the position moves to the end.
                if (File.Exists(CurrentLogPath))
                {
                    inner = new FileStream(CurrentLogPath, FileMode.Open);
                    DataWritten = inner.Length;
                    inner.Seek(0, SeekOrigin.End);
                }
                else
                {
                    // A new file gets the world full-control rule right after creation.
                    inner = new FileStream(CurrentLogPath, FileMode.Create);
                    SetFileEveryoneFullControl(CurrentLogPath);
                }

                this.FileFullPath = CurrentLogPath;
                CanOpen = true;
            }
            catch (Exception ex)
            {
                // On failure CanOpen stays false and FileFullPath stays empty. The stream can
                // write only after a later SwitchFiles succeeds.
                Trace.WriteLine("LoggerStream.ctor.Exception: " + ex.Message);                
            }
        }

        /// <summary>
        /// Hides Stream.Dispose rather than overriding it. The Disposed flag makes repeated calls
        /// return immediately, and base.Dispose then calls Close, which finds inner already null.
        /// </summary>
        public void Dispose()
        {
            if (this.Disposed)
            {
                return;
            }
            this.Disposed = true;

            if (this.CanOpen)
            {
                this.inner.Close();
                this.CanOpen = false;
            }
            this.inner = null;

            base.Dispose();
        }


        #endregion

        /// <summary>
        /// Нагружает параметры ротация лог-файлов в завсисмости от текщих настроек.
        /// </summary>
        private void LoadSettings()
        {
            // Only the folder is loaded here. The quota is read from LoggerSettings each time
            // FileQuota is used.
            this.FileLogPath = LoggerSettings.Settings.PathLog;
        }

        public bool IsOverQuota
        {
            // Write does not check this value, and SwitchFiles does not check it either; rotation
            // happens only when SwitchFiles is called.
            get { return this.DataWritten >= this.FileQuota; }
        }

        /// <summary>
        /// Ротация лог-файлов.
        /// </summary>
        public void SwitchFiles(bool compressCurrentFile = true)
        {
            // Only the caller that flips the flag from 0 to 1 proceeds; others return at once. The
            // finally block resets the flag even after an early return.
            if (Interlocked.CompareExchange(ref _switchingFlag, 1, 0) != 0)
            {
                return;
            }

            try
            {
                // Within the cooldown that follows a failed reopen, the call does nothing.
                if (SwitchFailedUntil.HasValue && DateTime.Now < SwitchFailedUntil.Value)
                {
                    return;
                }

                string backupFilePath = string.Empty;

                bool switchSucceeded = false;
                lock (this.semafor)
                {
                // If no stream is open, for example after a failed constructor, closing and
                // copying are skipped. Only the reopen is tried, and backupFilePath stays empty.
                if (this.CanWrite)
                {
                    this.inner.Flush();
                    // Close nulls inner and resets DataWritten, so the copy below reads a file
                    // this stream no longer holds open.
                    this.Close();

                    if (compressCurrentFile)
                    {
                        // The extension only guides the CurrentFile lookup; the copy itself is
                        // always named .log.
                        var fileExtension = LoggerSettings.Settings.CompressLog ? "zip" : "log";

                        // The wildcard is replaced by an underscore and the CurrentFile result.
                        // For example, mask "app_D*" and result 3 give "app_D_3.log" in the log
                        // folder.
                        backupFilePath = Path.Combine(this.FileLogPath, this.FileLogMask.Replace("*",
                                                  $"_{LoggerSettings.Settings.CurrentFile(this.FileLogPath + "\\" + this.FileLogMask, this.FileLogMask, fileExtension).ToString()}")
                                              )
                                           + ".log";

                        // An existing copy with that name is left as it is and not overwritten.
                        if (!File.Exists(backupFilePath))
                        {
                            File.Copy(this.FileFullPath, backupFilePath);
                            SetFileEveryoneFullControl(backupFilePath);
                        }
                    }
                }

                try
                {
                    // This is checked before opening, since FileMode.Create would make the file
                    // exist.
                    bool createdNewFile = compressCurrentFile && !File.Exists(this.CurrentLogPath);
                    // With compression, FileMode.Create truncates today's file after its copy was
                    // taken. Without it, FileMode.Open reuses the file and throws if it is
                    // missing. ReadWrite sharing lets other handles to the file stay open.
                    inner = new FileStream(this.CurrentLogPath
                                          , compressCurrentFile ? FileMode.Create : FileMode.Open
                                          , FileAccess.ReadWrite
                                          , FileShare.ReadWrite);
                    // Seek returns the new position, so DataWritten becomes the file length, which
                    // is 0 after truncation.
                    DataWritten = inner.Seek(0, SeekOrigin.End);

                    this.FileFullPath = CurrentLogPath;
                    CanOpen = inner.CanWrite;

                    if (createdNewFile)
                    {
                        SetFileEveryoneFullControl(this.CurrentLogPath);
                    }

                    this.SwitchFailedUntil = null;
                    switchSucceeded = true;
                }
                catch (Exception ex)
                {
                    // On failure, writes stay disabled, the file's rights are set if the file
                    // exists, and the one-minute cooldown starts.
                    CanOpen = false;
                    Trace.WriteLine("LoggerStream.SwitchFiles.FileStream.Exception: " + ex.Message);
                    if (File.Exists(this.CurrentLogPath))
                    {
                        SetFileEveryoneFullControl(this.CurrentLogPath);
                    }

                    this.Opened = DateTime.Today;
                    this.SwitchFailedUntil = DateTime.Now.Add(c_switchFailedCooldown);
                }
                }

                // The cleaner runs outside the lock, so writes can continue on the new file. Its
                // callback disposes the cleaner when it finishes.
                if (switchSucceeded)
                {
                    LoggerCleaner cleaner = new LoggerCleaner();
                    cleaner.CompressAndCleanLog(this, backupFilePath, compressCurrentFile, new Action(() =>
                    {
                        cleaner.Dispose();
                        return;
                    }));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LoggerStream.SwitchFiles.Exception: " + ex.Message);
            }
            finally
            {
                Interlocked.Exchange(ref _switchingFlag, 0);
            }
        }

        /// <summary>
        /// Nastaví práva každému do zapisovaného souboru.
        /// </summary>
        /// <param name="filePath"></param>
        private static void SetFileEveryoneFullControl(string filePath)
        {
            // The helper's result is dropped, since any failure was already traced there.
            LoggerFileHelper.SetFileEveryoneFullControl(filePath);
        }

        /// <summary>
        /// Получает список файлов.
        /// </summary>
        private Dictionary<DateTime, string> SortFilesDescMany(string fileMask, params string[] extension)
        {
            Dictionary<DateTime, string> files = new Dictionary<DateTime, string>();

            if (!string.IsNullOrEmpty(this.FileLogPath))
            {
                var tempFilesPath = new string[0];
                // Each extension pass replaces tempFilesPath, so only matches for the last
                // extension remain. A mask that already ends in the extension is used as is. No
                // matches give null, while an empty folder path gives an empty dictionary.
                foreach (var ext in extension)
                {
                    if (Path.GetExtension(fileMask) == ext)
                    {
                        tempFilesPath = Directory.GetFiles(this.FileLogPath, $"{fileMask}");
                    }
                    else
                    {
                        tempFilesPath = Directory.GetFiles(this.FileLogPath, $"{fileMask}{ext}");
                    }
                }

                if (tempFilesPath.Length == 0)
                {
                    return null;
                }

                foreach (var f in tempFilesPath)
                {
                    // Files are keyed by last write time, so two files with the same timestamp
                    // make Dictionary.Add throw. No ordering is applied here.
                    DateTime temp = File.GetLastWriteTime(f);
                    files.Add(temp, f);
                }
            }

            return files;
        }

        #region перегрузки методов для работы с Stream

        public override void Flush()
        {
            try
            {
                // Skipped when no writable stream is open. Errors are traced, not thrown.
                if (CanWrite)
                    inner.Flush();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LoggerStream.Flush.Exception: " + ex.Message);
            }
        }


        public override long Seek(long offset, SeekOrigin origin)
        {
            long RetPos = -1;

            try
            {
                // Returns -1 when no stream is open or the seek fails.
                RetPos = inner?.Seek(offset, origin) ?? -1;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LoggerStream.Seek.Exception: " + ex.Message);
            }

            return RetPos;
        }


        public override void SetLength(long value)
        {
            try
            {
                if (CanWrite)
                {
                    lock (this.semafor)
                    {
                        inner.SetLength(value);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LoggerStream.SetLength.Exception: " + ex.Message);
            }
        }


        public override void Write(byte[] buffer, int offset, int count)
        {
            try
            {
                if (CanWrite)
                {
                    lock (this.semafor)
                    {
                        // Each write is flushed at once, and DataWritten grows only after the
                        // write succeeds. A failed write is traced, and the caller gets no
                        // exception.
                        inner.Write(buffer, offset, count);
                        this.DataWritten += count;
                        inner.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LoggerStream.Write.Exception: " + ex.Message);
            }
        }


        public override int Read(byte[] buffer, int offset, int count)
        {
            // Stays -1 when the stream is not readable or the read throws.
            int ret = -1;
            try
            {
                if (CanRead)
                {
                    ret = inner.Read(buffer, offset, count);
                }
            }
            catch (Exception ex)
            {
                ret = -1;
                Trace.WriteLine("LoggerStream.Read.Exception: " + ex.Message);
            }
            return ret;
        }


        public override void Close()
        {
            try
            {
                // Flush runs first, while inner is still set. Disposed is not touched, so
                // SwitchFiles can open a new file afterwards.
                this.Flush();

                this.CanOpen = false;
                this.inner?.Close();
                this.inner?.Dispose();
                this.inner = null;

                // Cleared after inner is nulled, because the inner setter stamps today's date.
                this.Opened = null;
                this.DataWritten = 0;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LoggerStream.Close.Exception: " + ex.Message);
            }
        }


        public override bool CanRead
        {
            get
            {
                try
                {
                    return !Disposed && (this.inner?.CanRead ?? false);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return false;
                }
            }
        }


        public override bool CanSeek
        {
            get
            {
                try
                {
                    return !Disposed && (this.inner?.CanSeek ?? false);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return false;
                }
            }
        }


        public override long Length
        {
            get
            {
                try
                {
                    // Gives 0 once disposed or on error, and -1 when no file is open.
                    return !Disposed ? (this.inner?.Length ?? -1L) : 0;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return 0;
                }
            }
        }


        public override long Position
        {
            // Gives -1 without an open file, and setting the position is then ignored.
            get { return this.inner?.Position ?? -1; }
            set
            {
                if (this.inner != null)
                {
                    this.inner.Position = value;
                }
            }
        }


        public override bool CanWrite
        {
            // Acts as the gate for Write, Flush, SetLength and the close step in SwitchFiles. It
            // is false once disposed or when no file is open.
            get { return !Disposed && (this.inner?.CanWrite ?? false); }
        }

        /// <summary>
        /// Максимвальный размер файла для одного потока.File
        /// </summary>
        public long MaxQuotaSize
        {
            // Returns the same byte quota that IsOverQuota uses.
            get { return FileQuota; }
        }        
        #endregion
    }

}
