using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace VALVIVEX.Tools
{
    /// <summary>
    /// A "flight recorder" trace listener: it keeps the last <see cref="Capacity"/> trace lines in
    /// memory and writes them to the file <c>&lt;name&gt;.log</c> in the temporary folder when a
    /// failure is traced (<see cref="Trace.Fail(string)"/>) or the listener is flushed.
    /// Two listeners with the same name are equal, so adding a new one per start can be
    /// guarded with <see cref="TraceListenerCollection.Contains"/>.
    /// </summary>
    public class BlackBoxTraceListener : TraceListener
    {
        internal const int Capacity = 1000;

        private readonly Queue<string> _lines = new Queue<string>();
        private readonly StringBuilder _pending = new StringBuilder();
        private readonly object _sync = new object();

        public BlackBoxTraceListener(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The file the recorded lines are written to.
        /// </summary>
        internal string FilePath => Path.Combine(Path.GetTempPath(), Name + ".log");

        public override void Write(string message)
        {
            lock (_sync)
                _pending.Append(message);
        }

        public override void WriteLine(string message)
        {
            lock (_sync)
            {
                _pending.Append(message);
                Record(DateTime.Now.ToString("o") + "|" + _pending);
                _pending.Clear();
            }
        }

        public override void Fail(string message, string detailMessage)
        {
            base.Fail(message, detailMessage);
            Flush();
        }

        /// <summary>
        /// Writes the recorded lines to <see cref="FilePath"/>, replacing its content.
        /// </summary>
        public override void Flush()
        {
            string[] lines;
            lock (_sync)
                lines = _lines.ToArray();
            File.WriteAllLines(FilePath, lines, Encoding.UTF8);
        }

        private void Record(string line)
        {
            if (_lines.Count >= Capacity) _lines.Dequeue();
            _lines.Enqueue(line);
        }

        public override bool Equals(object obj)
        {
            return obj is BlackBoxTraceListener other && other.GetType() == GetType()
                && string.Equals(other.Name, Name, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode();
        }
    }
}
