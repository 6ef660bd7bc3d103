/*
 * Stream over a daily log file that the logger writes through. The file name is built in the
 * configured directory from the given name's base, today's date and, above session 2, the session
 * id. Bytes written are counted against a per-file quota from LoggerSettings. SwitchFiles rotates
 * the file: it closes it, copies it under a backup name, reopens the current path and hands the
 * backup to LoggerCleaner. Nearly every member traps exceptions and only traces them, so a failed
 * open leaves a stream that ignores writes. Read rethrows instead.
 */
using System;
using System.IO;
using System.Diagnostics;


namespace valvivex.interaction.logger
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class LoggerStream : System.IO.Stream
    {
        /// <summary>
        /// Declared with new, it hides Stream.Dispose and runs only through a LoggerStream-typed
        /// reference. The Disposed flag makes repeated calls do nothing. base.Dispose reaches the
        /// overridden Close, which by then finds no inner file.
        /// </summary>
        public new void Dispose()
        {
            if (Disposed)
                return;

            Disposed = true;

            if (CanOpen)
            {
                inner.Close();
                CanOpen = false;
            }
            inner = null;
            base.Dispose();
        }

        #region fields

        private System.IO.FileStream _inner;
        public bool Disposed { get; private set; }
        /// <summary>
        /// Every assignment, including null, stamps Opened with today's date. LoggerTraceListener
        /// compares that date to decide on a daily switch.
        /// </summary>
        private System.IO.FileStream inner
        {
            get => _inner;

            set
            {
                _inner = value;
                Opened = DateTime.Today;
            }
        }

        /// <summary>
        /// When logging is off, the constructor returns without a file, so CanWrite is false and
        /// writes are ignored. Settings load before the name is stored because CurrentLogPath needs
        /// both the directory and the mask.
        /// </summary>
        public LoggerStream(string FileName)
        {
            if (Logger.LoggerOff ||
                ConfigHelper.GetString("LogOff", "0") == "1")
                return;

            LoadSettings();
            FileLogName = FileName;
            if (string.IsNullOrEmpty(CurrentLogPath))
                return;

            try
            {
                if (System.IO.File.Exists(CurrentLogPath))
                {
                    // An existing file is appended to and its length counts toward the quota. A 3
                    // MB file under a 5 MB quota leaves 2 MB before the switch.
                    inner = new System.IO.FileStream(CurrentLogPath, System.IO.FileMode.Open);
                    DataWritten = inner.Length;
                    inner.Seek(0, System.IO.SeekOrigin.End);
                }
                else
                {
                    inner = new System.IO.FileStream(CurrentLogPath, System.IO.FileMode.Create);
                }
                FileFullPath = CurrentLogPath;
                CanOpen = true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("LoggerStream.ctor.Exception: " + e.Message);
            }
        }

        public DateTime? Opened { get; private set; }

        public string FileFullPath { get; set; } = string.Empty;
        public string FileLogName { get; private set; } = string.Empty;

        /// <summary>
        /// Posledni platny log soubor
        /// </summary>
        private string CurrentLogPath
        {
            get
            {
                string path = string.Empty;
                if (!string.IsNullOrEmpty(FileLogPath))
                {
                    // Removes the '*' from the mask and appends .log, so base "app" in session 1
                    // gives "app_<yyyyMMdd>.log" inside FileLogPath.
                    path = System.IO.Path.Combine(FileLogPath, FileLogMask.Replace("*", "")) + ".log";
                }
                return path;
            }
        }


        /// <summary>
        /// kolik bajtu je zapsano
        /// </summary>
        private long DataWritten { get; set; }

        /// <summary>
        /// maximalni velikost 1 log souboru
        /// </summary>
        private long FileQuota => LoggerSettings.Settings.SizeMbOneLog * 1024 * 1024;

        /// <summary>
        /// cesta k logum
        /// </summary>
        private string _filePath { get; set; } = null;
        /// <summary>
        /// Without a configured path, the application base directory is used. Otherwise only the
        /// directory part of the setting is taken, so "C:\logs\" gives "C:\logs" but "C:\logs"
        /// gives "C:\".
        /// </summary>
        public string FileLogPath
        {
            get
            {
                if (string.IsNullOrEmpty(_filePath))
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                else
                {
                    return System.IO.Path.GetDirectoryName(_filePath);
                }
            }
            private set => _filePath = value;
        }

        /// <summary>
        /// Recomputed on every read from the current date and session, so a switch after midnight
        /// opens a file named with the new date.
        /// </summary>
        public string FileLogMask
        {
            get
            {
                Process currentProcess = Process.GetCurrentProcess();
                // Sessions up to 2 share the plain name. Higher sessions add the id, as in
                // "app_<yyyyMMdd>(5)*", so they write to separate files.
                if (currentProcess.SessionId <= 2)
                    return string.Format("{0}_{1}*", FileLogBase, DateTime.Today.ToString("yyyyMMdd"));
                else
                    return string.Format("{0}_{1}({2})*", FileLogBase, DateTime.Today.ToString("yyyyMMdd"), currentProcess.SessionId);
            }
        }

        public string FileLogBase => System.IO.Path.GetFileNameWithoutExtension(FileLogName);

        /// <summary>
        /// true pokud aplikace muze zapisovat do souboru
        /// </summary>
        private bool CanOpen { get; set; } = false;

        /// <summary>
        /// SizeMbOneLog converted to bytes, so 5 gives 5 * 1024 * 1024 = 5,242,880. IsOverQuota
        /// turns true as soon as DataWritten reaches this value.
        /// </summary>
        public long MaxQuotaSize => FileQuota;

        /// <summary>
        /// Zjisti zda jsme presahli zadany limit
        /// </summary>
        public bool IsOverQuota => DataWritten >= FileQuota;

        #endregion

        #region streams

        /// <summary>
        /// False after disposal or when no file is open. An exception is traced and treated as
        /// false, and CanSeek follows the same pattern.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                try
                {
                    return (!Disposed) && (inner?.CanRead ?? false);

                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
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
                    return (!Disposed) && (inner?.CanSeek ?? false);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns -1 when no file is open, and 0 after disposal or on error.
        /// </summary>
        public override long Length
        {
            get
            {
                try
                {
                    return (!Disposed) ? (inner?.Length ?? -1) : 0;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    return 0;
                }
            }
        }

        public override long Position
        {
            // Reads -1 when there is no file, and setting it then does nothing.
            get => inner?.Position ?? -1; set {
                if (inner != null)
                {
                    inner.Position = value;
                }
            }
        }

        /// <summary>
        /// Gates Write, SetLength, Flush and the backup step of SwitchFiles.
        /// </summary>
        public override bool CanWrite => (!Disposed) && (inner?.CanWrite ?? false);

        #endregion

        #region funkce

        /// <summary>
        /// PathLog from LoggerSettings is stored as _filePath; FileLogPath later uses only its
        /// directory part.
        /// </summary>
        private void LoadSettings()
        {
            FileLogPath = LoggerSettings.Settings.PathLog;
        }

        private object semafor = new object();

        /// <summary>
        /// Zavre aktualni log, pripadne ho zazalohuje pod dalsim indexem
        /// a otevre soubor, do ktereho se dale zapisuje.
        /// </summary>
        public void SwitchFiles(bool compressCurrentFile = true)
        {
            // The steps run in a fixed order: flush and close the current file, copy it to the
            // backup name when asked, reopen the current path, then pass the backup name to
            // LoggerCleaner. resultFileName stays empty when nothing was backed up.
            try
            {
                string resultFileName = string.Empty;

                #region Zaloha puvodniho souboru
                // Nothing is backed up when no writable file is open, as after a failed open, but
                // the reopen below still runs.
                if (CanWrite)
                {
                    inner.Flush();
                    Close(); // musi se zavrit aktualni pred kopirovanim
                    System.Windows.Forms.Application.DoEvents();

                    if (compressCurrentFile)
                    {
                        string LogExtension = (LoggerSettings.Settings.CompressLog ? "zip" : "log");
                        // The backup name replaces the mask's '*' with "_" and the value returned
                        // by LoggerSettings.Settings.CurrentFile. That call receives the
                        // directory-qualified mask and "zip" or "log" depending on CompressLog,
                        // and .log is appended here regardless.
                        resultFileName =
                            System.IO.Path.Combine(FileLogPath, FileLogMask.Replace("*", "_" + LoggerSettings.Settings.CurrentFile(FileLogPath + "\\" + FileLogMask, FileLogMask, LogExtension))) + ".log";

                        // If a backup of that name already exists, it is left alone and the copy
                        // is skipped.
                        if (!System.IO.File.Exists(resultFileName))
                        {
                            System.IO.File.Copy(FileFullPath, resultFileName);
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                #endregion

                #region Otevirani

                try
                {
                    // With a backup, the current path is recreated empty. Without one, the file is
                    // reopened for appending, and Open fails if the file is missing. ReadWrite
                    // sharing lets other handles use the file while it stays open.
                    System.IO.FileMode FM = compressCurrentFile ? System.IO.FileMode.Create : System.IO.FileMode.Open;

                    inner = new System.IO.FileStream(CurrentLogPath, FM, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                    // Seeking to the end returns the existing length, which restarts the quota
                    // count for the reopened file.
                    DataWritten = inner.Seek(0, System.IO.SeekOrigin.End);
                    FileFullPath = CurrentLogPath;
                    CanOpen = inner.CanWrite;
                }
                catch (Exception e)
                {
                    CanOpen = false;
                    Trace.WriteLine("LoggerStream.SwitchFiles.FileStream.Exception: " + e.Message);
                }
                #endregion

                using (LoggerCleaner cm = new LoggerCleaner())
                {
                    cm.CompressAndCleanLog(this, resultFileName, compressCurrentFile);
                    cm.ReceiveResult(1);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("LoggerStream.SwitchFiles.Exception: " + e.Message);
                // Runs only when an exception escapes the steps above. If no file ended up
                // writable, a last OpenOrCreate attempt creates the file if needed and appends to
                // it.
                if (!CanOpen)
                {
                    try
                    {
                        inner = new System.IO.FileStream(CurrentLogPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                        DataWritten = inner.Seek(0, System.IO.SeekOrigin.End);
                        FileFullPath = CurrentLogPath;
                        CanOpen = true;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("LoggerStream.SwitchFiles.FileStream.Exception: " + ex.Message);
                    }
                }
            }
        }
                
        /// <summary>
        /// For each extension, searches FileLogPath with the mask, appending the extension unless
        /// the mask already ends with it; allfile holds the result of the last search. Files are
        /// keyed by last write time. Returns null when that search finds nothing and an empty map
        /// when FileLogPath is empty. Two files with the same write time make Add throw.
        /// </summary>
        private System.Collections.Generic.Dictionary<DateTime, string> SortFilesDescMany(string fileMask, params string[] extension)
        {
            System.Collections.Generic.Dictionary<DateTime, string> dff = new System.Collections.Generic.Dictionary<DateTime, string>();

            if (!string.IsNullOrEmpty(FileLogPath))
            {
                string[] allfile = new string[] { };
                foreach (string ext in extension)
                {
                    if (System.IO.Path.GetExtension(fileMask) == ext)
                    {
                        allfile = System.IO.Directory.GetFiles(FileLogPath, fileMask);
                    }
                    else
                    {
                        allfile = System.IO.Directory.GetFiles(FileLogPath, fileMask + ext);
                    }
                }
                if (allfile.Length == 0)
                    return null;

                foreach (var item in allfile)
                {
                    DateTime dt = System.IO.File.GetLastWriteTime(item);
                    dff.Add(dt, item);
                }
            }

            return dff;
        }

        #region streams

        public override void Flush()
        {
            try
            {
                if (CanWrite)
                    inner.Flush();
            }
            catch (Exception e)
            {
                Trace.WriteLine("LoggerStream.Flush.Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Returns -1 when no file is open or the seek fails.
        /// </summary>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            long ret = -1;
            try
            {
                return inner?.Seek(offset, origin) ?? -1;
            }
            catch (Exception e)
            {
                Trace.WriteLine("LoggerStream.Seek.Exception: " + e.Message);
            }
            return ret;
        }

        public override void SetLength(long value)
        {
            try
            {
                if (CanWrite)
                {
                    lock (semafor)
                    { inner.SetLength(value); }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("LoggerStream.SetLength.Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Holds semafor, the same lock SetLength takes, while it writes, adds count to the quota
        /// counter and flushes on every call. When the file is not writable the bytes are dropped
        /// silently.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            try
            {
                if (CanWrite)
                {
                    lock (semafor)
                    {
                        inner.Write(buffer, offset, count);
                        DataWritten += count;
                        inner.Flush(); // potřebujeme okamžitě zapsat
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("LoggerStream.Write.Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Returns -1 rather than 0 when the stream cannot read. Unlike the other members, it
        /// rethrows a read error after tracing it.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int ret = -1;
            try
            {
                if (CanRead)
                {
                    ret = inner.Read(buffer, offset, count);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("LoggerStream.Read.Exception: " + e.Message);
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Releases the file and resets Opened and the byte count but leaves Disposed unset, so
        /// SwitchFiles can reopen the stream afterwards.
        /// </summary>
        public override void Close()
        {
            try
            {
                Flush();
                CanOpen = false;
                inner?.Close();
                inner?.Dispose();
                inner = null;

                // Must come after inner = null, because that setter stamps Opened with today.
                Opened = null;
                DataWritten = 0;
            }
            catch (Exception e)
            {
                Trace.WriteLine("LoggerStream.Close.Exception: " + e.Message);
            }
        }

        #endregion

        #endregion
    }
}
