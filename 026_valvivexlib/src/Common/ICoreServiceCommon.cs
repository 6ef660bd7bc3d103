namespace valvivex.lib.Common
{
    /// <summary>
    /// Marks the common part of the client core service.
    /// </summary>
    public interface ICoreServiceCommon
    {
    }
}
