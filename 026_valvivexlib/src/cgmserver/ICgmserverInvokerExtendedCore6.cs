namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// The scheme (http or https) and the path of the server.
    /// </summary>
    public interface ICgmserverInvokerExtendedCore6
    {
        string ServerSchema { get; }
        string ServerPath { get; }
    }
}
