/*
 * Wraps an IObservable<string> so it can be exposed to COM. Subscribe is forwarded unchanged to
 * the inner sequence, and entry and exit are traced with ISO 8601 timestamps when the switch is
 * enabled. The optional name serves as the wrapper's text form and hash code.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace raldezo.pcdrctl
{
    [ComVisible(true)]
    [Guid("E13A1C56-2FEB-4475-866B-C1BB65D74A26")]
    public class ComObservableStringWrap2 : IObservable<string>
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComObservableStringWrap2).Name.ToLowerInvariant(), string.Concat("Protokoluje rozhranni ", typeof(ComObservableStringWrap2).ToString()), "1");

        private IObservable<string> inner;

        private string name;

        public ComObservableStringWrap2(IObservable<string> inner)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+raldezo.ComObservableStringWrap|{1}|{2}", new object[] { ssIntf.DisplayName, DateTime.Now.ToString("o"), inner }));
            this.inner = inner;
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-raldezo.ComObservableStringWrap|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Chains to the one-argument constructor, so inner is stored and traced before the name is
        /// set.
        /// </summary>
        public ComObservableStringWrap2(IObservable<string> inner, string name) : this(inner)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+raldezo.ComObservableStringWrap|{1}|{2}|{3}", new object[] { ssIntf.DisplayName, DateTime.Now.ToString("o"), inner, name }));
            this.name = name;
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-raldezo.ComObservableStringWrap|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Wrappers with the same name share a hash code; unnamed ones fall back to the default
        /// object hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode;
            if (name != null)
            {
                hashCode = name.GetHashCode();
            }
            else
            {
                hashCode = base.GetHashCode();
            }
            return hashCode;
        }

        public IDisposable Subscribe(IObserver<string> observer)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+raldezo.ComObservableStringWrap.Subscribe|{1}|{2}|{3}", new object[] { ssIntf.DisplayName, DateTime.Now.ToString("o"), name, observer }));
            // The disposable comes straight from the inner sequence, so unsubscribing does not
            // pass through this wrapper.
            IDisposable disposable = inner.Subscribe(observer);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-raldezo.ComObservableStringWrap.Subscribe|{1}|{2}|{3}", new object[] { ssIntf.DisplayName, DateTime.Now.ToString("o"), name, disposable }));
            return disposable;
        }

        /// <summary>
        /// Null for a wrapper built without a name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
