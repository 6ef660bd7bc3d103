namespace valvivex.lib.Common
{
    /// <summary>
    /// Marks the client core service as the host hands it to modules.
    /// </summary>
    public interface ICoreServiceClient
    {
    }
}
