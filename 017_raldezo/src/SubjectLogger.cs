/*
 * Wraps an ISubject<IProgress> and passes OnNext, OnError, OnCompleted and Subscribe to it
 * unchanged, with a trace line before and after each call. Entry lines carry "+" and exit lines
 * "-" after the switch name, followed by the qualified member name, a round-trip timestamp and the
 * argument or result, so a log shows nesting and timing. If the inner call throws, no exit line is
 * written and the exception propagates. Subscribe returns the inner subscription handle itself, so
 * disposing it unsubscribes from the inner subject directly.
 */
using System;
using System.Diagnostics;

namespace raldezo
{
    public class SubjectLogger : ISubject<IProgress>
    {
        #region Trace
        /// <summary>
        /// The switch takes its name from ComClient's type name, not this class, and its default
        /// "1" turns it on.
        /// </summary>
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComClient).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ComClient).ToString(), "1");
        #endregion Trace

        /// <summary>
        /// Receives every call. It is assigned once and never null-checked, so a null inner fails
        /// on the first forwarded call.
        /// </summary>
        private ISubject<IProgress> inner;

        public SubjectLogger(ISubject<IProgress> inner)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+{1}|{2:o}|{3}", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(SubjectLogger)}", DateTime.Now, inner));
            this.inner = inner;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-{1}|{2:o}", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(SubjectLogger)}", DateTime.Now));
        }

        public void OnCompleted()
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+{1}|{2:o}|", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(OnCompleted)}", DateTime.Now));
            inner.OnCompleted();
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-{1}|{2:o}|", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(OnCompleted)}", DateTime.Now));
        }

        public void OnError(Exception error)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+{1}|{2:o}|{3}", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(OnError)}", DateTime.Now, error));
            inner.OnError(error);
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-{1}|{2:o}", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(OnError)}", DateTime.Now));
        }

        public void OnNext(IProgress value)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+{1}|{2:o}|{3}", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(OnNext)}", DateTime.Now, value));
            inner.OnNext(value);
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-{1}|{2:o}", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(OnNext)}", DateTime.Now));
        }
        public System.IDisposable Subscribe(IObserver<IProgress> observer)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+{1}|{2:o}|{3}", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(Subscribe)}", DateTime.Now, observer));
            var disposable = inner.Subscribe(observer);
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-{1}|{2:o}|{3}", ssIntf.DisplayName, $"{nameof(raldezo)}.{nameof(SubjectLogger)}.{nameof(Subscribe)}", DateTime.Now, disposable));
            return disposable;
        }
    }

}
