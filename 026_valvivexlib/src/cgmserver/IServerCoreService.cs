namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Marks the server core service that the host hands to the modules.
    /// </summary>
    public interface IServerCoreService
    {
    }
}
