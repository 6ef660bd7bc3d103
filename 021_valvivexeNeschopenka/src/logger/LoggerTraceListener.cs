/*
 * Writes text log messages to one LoggerStream shared through a static field and rolls it over to
 * a new file when it goes over quota or its opening date is no longer today. Each constructor
 * replaces that shared stream. When today's log did not exist yet, the constructor also starts a
 * LoggerCleaner sweep of earlier days, and the cleaner disposes itself when the sweep completes.
 * Write and WriteLine append encoded text at the end of the stream and then check for rollover.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.logger
{
    [ComVisible(false)]
    class LoggerTraceListener : IDisposable
    {
        public string DefaultTraceFile { get; private set; } = "{0}.log";

        /// <summary>
        /// Static, so every listener writes to and disposes the same stream, and the stream of the
        /// last constructed listener is the one in use.
        /// </summary>
        public static LoggerStream circularStream;

        public LoggerTraceListener(string file)
        {
            // Checked before the stream is created so it reflects whether a log for today existed
            // beforehand.
            var findFisrtTime = !File.Exists(LoggerStream.GetTodayLogPath(file));

            circularStream = new LoggerStream(file);
            circularStream.SwitchFiles(false);

            if (findFisrtTime)
            {
                var cleaner = new LoggerCleaner();
                cleaner.FindAndCompressOldLog(() => { cleaner.Dispose(); });
            }
        }

        /// <summary>
        /// Uses '&lt;assembly&gt;.log' with dots turned into underscores. While Logger.LoggerOff is
        /// set nothing is opened and the shared stream is left as it was.
        /// </summary>
        public LoggerTraceListener()
        {
            if (!Logger.LoggerOff)
            {
                var nameFile = string.Format(DefaultTraceFile, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name.ToString().Replace(".", "_"));

                var findFisrtTime = !File.Exists(LoggerStream.GetTodayLogPath(nameFile));

                circularStream = new LoggerStream(nameFile);
                circularStream.SwitchFiles(false);
                if (findFisrtTime)
                {
                    var cleaner = new LoggerCleaner();
                    cleaner.FindAndCompressOldLog(() => { cleaner.Dispose(); });
                }
            }
        }

        /// <summary>
        /// Vraci true, pokud se ma vytvorit novy log.
        /// Pokud se musel vytvorit novy log soubor, potom ~.ret obsahuje hodnotu 'true'.
        /// </summary>
        private bool DetermineOverQuota()
        {
            // The two checks are independent: one for quota and one comparing Opened with
            // DateTime.Today. Either one flushes the stream and switches it to a new file.
            var result = false;

            if (circularStream.IsOverQuota)
            {
                circularStream.Flush();
                circularStream.SwitchFiles(true);
                result = true;
            }

            if (circularStream.Opened != DateTime.Today)
            {
                circularStream.Flush();
                circularStream.SwitchFiles(true);
                result = true;
            }

            return result;
        }

        private void WriteToStream(string message, bool newLine = true)
        {
            if (Logger.LoggerOff) return;

            byte[] sendbuffer;

            if (newLine)
            {
                // Encoding.Default depends on the runtime and machine, so the bytes written for
                // non-ASCII text vary with them.
                sendbuffer = System.Text.Encoding.Default.GetBytes(message + Environment.NewLine);
            }
            else
            {
                sendbuffer = System.Text.Encoding.Default.GetBytes(message);
            }

            // Seeking to the end first makes every write an append. The rollover check runs after
            // writing, so the message that crosses the quota stays in the old file.
            circularStream.Seek(0, SeekOrigin.End);
            circularStream.Write(sendbuffer, 0, sendbuffer.Length);

            DetermineOverQuota();
        }

        public void WriteLine(object o)
        {
            // Formats as '<type name>,<ToString()>'; a null argument throws at GetType.
            this.WriteFormat("{0},{1}", new object[]
            {
                o.GetType().Name,
                o.ToString()
            });
        }

        public void WriteFormat(string message, params object[] args)
        {
            string printMessage = string.Format(message, args);
            // printMessage is a string, so this calls the string overload and does not recurse
            // into WriteLine(object).
            this.WriteLine(printMessage);
        }

        public void Write(string message)
        {
            WriteToStream(message, false);
        }

        public void WriteLine(string message)
        {

            WriteToStream(message, true);
        }

        public void Dispose()
        {
            //cross disposable 
            if (circularStream != null)
            {
                // Disposes the static stream, which ends logging for every listener, not just this
                // one.
                circularStream.Dispose();
            }
        }


    }
}
