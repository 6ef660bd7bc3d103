namespace valvivex.lib.Common
{
    /// <summary>
    /// Marks the client core service that the host hands to modules.
    /// </summary>
    public interface ICoreService
    {
    }
}
