using System.Threading;

namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Cancels a running request.
    /// </summary>
    public interface ICgmserverInvokerExtendedCore5
    {
        CancellationTokenSource CancellationTokenSource { get; }
    }
}
