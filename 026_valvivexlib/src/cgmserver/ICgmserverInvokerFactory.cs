namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Creates the invoker that calls the application server for a core.
    /// </summary>
    public interface ICgmserverInvokerFactory
    {
        ICgmserverInvoker CreateCgmserverInvoker(int hwnd, ICgmserverInvokerCore core);
    }
}
