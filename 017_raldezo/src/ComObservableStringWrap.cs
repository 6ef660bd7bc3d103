/*
 * Wraps an IObservable<String> so it can be handed to COM clients. Each Subscribe call goes
 * straight to the wrapped source, with entry and exit lines written to Trace when the switch is
 * on. An optional name supplies the hash code and the ToString result, so wrappers can be told
 * apart in logs and hashed collections.
 */
using System;
using System.Diagnostics;

namespace raldezo
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("853C4FF0-87C4-43EB-BF2C-09DEF1F596BB")]
    public class ComObservableStringWrap : IObservable<String>
    {
        private IObservable<String> inner;
        private String name;
        /// <summary>
        /// The switch is named after the lower-cased ComClient type name and defaults to "1", so
        /// tracing is on unless configuration turns it off. The XML wrapper uses the same switch
        /// name, so one setting controls both.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComClient).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ComObservableStringWrap).ToString(), "1");

        public ComObservableStringWrap(IObservable<String> inner)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComObservableStringWrap|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), inner));
            this.inner = inner;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComObservableStringWrap|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Runs the one-argument constructor first, so a named wrapper writes two pairs of trace
        /// lines.
        /// </summary>
        public ComObservableStringWrap(IObservable<String> inner, String name):this(inner)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComObservableStringWrap|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), inner, name));
            this.name = name;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComObservableStringWrap|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        public override int GetHashCode()
        {
            if (name != null) return name.GetHashCode();
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns the source's own subscription unchanged, so disposing it unsubscribes directly
        /// from the source.
        /// </summary>
        public IDisposable Subscribe(IObserver<String> observer)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComObservableStringWrap.Subscribe|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), name, observer));
            var result = inner.Subscribe(observer);
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComObservableStringWrap.Subscribe|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), name, result));
            return result;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
