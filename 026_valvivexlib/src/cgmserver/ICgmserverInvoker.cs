namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Calls one function of the application server and returns the body of the answer.
    /// </summary>
    public interface ICgmserverInvoker
    {
        string Invoke(int hwnd, string baseUrl, string function, string body = null);
    }
}
