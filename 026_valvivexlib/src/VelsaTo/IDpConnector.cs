namespace valvivex.lib.VelsaTo
{
    /// <summary>
    /// Marks the COM face of the assist connector.
    /// </summary>
    public interface IDpConnector
    {
    }
}
