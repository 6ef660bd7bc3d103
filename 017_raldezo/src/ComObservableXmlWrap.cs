/*
 * Gives COM clients an IObservable<XmlElement> that forwards every Subscribe call to the wrapped
 * source. It traces entry and exit when the shared switch is enabled. The optional name is the
 * wrapper's ToString result and, when set, its hash code.
 */
using System;
using System.Xml;
using System.Diagnostics;

namespace raldezo
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("AEB052A1-87F1-418D-B5C3-727E930A28B7")]
    public class ComObservableXmlWrap : IObservable<XmlElement>
    {
        private IObservable<XmlElement> inner;
        private String name;
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComClient).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ComObservableXmlWrap).ToString(), "1");
        
        public ComObservableXmlWrap(IObservable<XmlElement> inner)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComObservableXmlWrap|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), inner));
            this.inner = inner;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComObservableXmlWrap|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Chains to the one-argument constructor, so inner is stored before name and both pairs of
        /// trace lines are written.
        /// </summary>
        public ComObservableXmlWrap(IObservable<XmlElement> inner, String name):this(inner)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComObservableXmlWrap|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), inner, name));
            this.name = name;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComObservableXmlWrap|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Wrappers with the same name get the same hash code. An unnamed wrapper falls back to the
        /// default object hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (name != null) return name.GetHashCode();
            return base.GetHashCode();
        }

        
        public IDisposable Subscribe(IObserver<XmlElement> observer)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComObservableXmlWrap.Subscribe|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), name, observer));
            // If the source's Subscribe throws, the exception propagates and the exit trace line
            // is not written.
            var result = inner.Subscribe(observer);
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComObservableXmlWrap.Subscribe|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), name, result));
            return result;
        }

        public override string ToString()
        {
            // Null when the wrapper was built without a name.
            return name;
        }
    }
}
