/*
 * Text sink over a shared LoggerStream. Each constructor opens the stream for a log name and
 * immediately calls SwitchFiles(false) to reopen it in shared mode without a backup. Each write
 * encodes the text with the system default encoding and appends it at the end of the file. It then
 * rotates when the quota is reached or the day has changed.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace valvivex.interaction.logger
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class LoggerTraceListener : IDisposable
    {
        /// <summary>
        /// Static, so each new listener replaces the stream that every instance writes to.
        /// </summary>
        public static LoggerStream circularStream;
        public string DefaultTraceFile { get; private set; } = "{0}.log";

        private bool DetermineOverQuota()
        {
            bool overQuota = false;

            if (circularStream.IsOverQuota)
            {
                circularStream.Flush();
                circularStream.SwitchFiles();
                overQuota = true;
            }

            // After a quota switch, the reopen stamps Opened with today, so this second check does
            // not switch again in the same call.
            if (circularStream.Opened != DateTime.Today)
            {
                circularStream.Flush();
                circularStream.SwitchFiles();
                overQuota = true;
            }

            return overQuota;
        }

        public LoggerTraceListener(string file)
        {
            circularStream = new LoggerStream(file);
            circularStream.SwitchFiles(false);
        }

        public LoggerTraceListener()
        {
            if (!Logger.LoggerOff)
            {
                // The log name comes from the assembly name with dots turned into underscores, so
                // "a.b" gives "a_b.log".
                circularStream = new LoggerStream(string.Format(DefaultTraceFile, Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace(".", "_")));
                circularStream.SwitchFiles(false);
            }
        }

        private void WriteToStream(string message, bool newLine = true)
        {
            if (Logger.LoggerOff)
                return;

            byte[] data;
            if (newLine)
                data = System.Text.Encoding.Default.GetBytes(message + System.Environment.NewLine);
            else
                data = System.Text.Encoding.Default.GetBytes(message);

            circularStream.Seek(0, System.IO.SeekOrigin.End);
            circularStream.Write(data, 0, data.Length);

            DetermineOverQuota();
        }

        #region methods for listeners

        public void WriteLine(object o)
        {

        }

        public void WriteFormat(string message, params object[] args)
        {
            string toWrite = string.Format(message, args);
            // toWrite is a string, so this calls the WriteLine(string) overload that writes, not
            // WriteLine(object).
            this.WriteLine(toWrite);
        }

        public void Write(string message)
        {
            this.WriteToStream(message, false);
        }

        public void WriteLine(string message)
        {
            this.WriteToStream(message);
        }

        #endregion methods for listeners

        /// <summary>
        /// Called through the LoggerStream type, so the stream's own Dispose runs.
        /// </summary>
        public void Dispose()
        {
            if (circularStream != null)
                circularStream.Dispose();
        }
    }
}
