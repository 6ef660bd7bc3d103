/*
 * Extension methods on CancellationToken that let a caller write
 * token.Canceled(onCancel).Otherwise(onContinue) instead of branching on IsCancellationRequested.
 * Canceled runs its delegate only when cancellation was already requested and returns a chain
 * object that holds the token. Otherwise then runs its delegate only when that token is not
 * cancelled.
 */
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Forms;
using System;

namespace valvivex.eNeschopenka
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal static class CancellationTokenChain
    {
        /// <summary>
        /// The chain is returned whether or not the action ran, so Otherwise can always be called
        /// on the result.
        /// </summary>
        public static CancellationChain Canceled(this System.Threading.CancellationToken token, Action cancelationAction)
        {
            if (token.IsCancellationRequested && cancelationAction != null)
                cancelationAction();
            return new CancellationChain(token);

        }
        public static CancellationChain<T> Canceled<T>(this System.Threading.CancellationToken token, Func<T> cancelationFunc)
        {
            T retVal = default(T);
            if (token.IsCancellationRequested && cancelationFunc != null)
                retVal = cancelationFunc();
            return new CancellationChain<T>(token, retVal);
        }

        public static void Continue(this System.Threading.CancellationToken token, Action continuedAction)
        {
            if (!token.IsCancellationRequested && continuedAction != null)
                continuedAction();
        }
    }

	[System.Runtime.InteropServices.ComVisible(false)]
	internal class CancellationChain
    {
        public System.Threading.CancellationToken _token { get; protected set; }

        public CancellationChain(System.Threading.CancellationToken token)
        {
            _token = token;
        }

        public void Otherwise(Action continueAction)
        {
            if (!_token.IsCancellationRequested && continueAction != null && continueAction != null)
                continueAction();
        }
    }

	[System.Runtime.InteropServices.ComVisible(false)]
	internal class CancellationChain<T> : CancellationChain
    {
        T value { get; set; }

        public CancellationChain(System.Threading.CancellationToken token, T result) : base(token)
        {
            value = result;
        }

        /// <summary>
        /// Returns default(F) when the token is cancelled or no function is given; the value kept
        /// from Canceled is read only through GetValue.
        /// </summary>
        public F Otherwise<F>(Func<F> continueFunc)
        {
            if (_token.IsCancellationRequested || continueFunc == null)
                return default(F);
            return continueFunc();
        }

        /// <summary>
        /// A stored value equal to default(T) counts as absent, e.g. an int 0 or a false bool gives
        /// false just like a null reference.
        /// </summary>
        public bool HasValue()
        {
            return !(value == null || value.Equals(default(T)));
        }

        public T GetValue()
        {
            return value;
        }
    }
}
