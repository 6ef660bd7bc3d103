namespace valvivex.lib.Common
{
    /// <summary>
    /// Marks the client facade of the host.
    /// </summary>
    public interface IClient
    {
    }
}
