namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// The library's own invoker factory, found by the container for ICgmserverInvokerFactory.
    /// </summary>
    public class CgmserverInvokerFactory : ICgmserverInvokerFactory
    {
        public ICgmserverInvoker CreateCgmserverInvoker(int hwnd, ICgmserverInvokerCore core)
        {
            return new CgmserverInvoker(core);
        }
    }
}
