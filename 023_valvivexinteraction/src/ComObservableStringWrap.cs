/*
 * Exposes an IObservable<string> to COM by passing each Subscribe call straight to the wrapped
 * observable, so subscribers get the inner sequence without any added behaviour.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    /// <summary>
    /// Wrap pro IObservable kvůli error "Could not load type 'System.IObservable`1"
    /// </summary>
    [Guid("2F885450-50EA-494A-8212-B6CCE64ECC1B")]
    [ComVisible(true)]
    public class ComObservableStringWrap : IObservable<string>
    {
        private IObservable<string> inner;

        public ComObservableStringWrap(IObservable<string> inner)
        {
            this.inner = inner;
        }

        public IDisposable Subscribe(IObserver<string> observer)
        {
            // The disposable returned belongs to the inner subscription, so disposing it
            // unsubscribes from the inner source directly.
            return inner.Subscribe(observer);
        }
    }
}
