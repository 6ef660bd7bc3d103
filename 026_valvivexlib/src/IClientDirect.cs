namespace valvivex.lib
{
    /// <summary>
    /// Marks the client facade resolved as one instance for the process.
    /// </summary>
    public interface IClientDirect
    {
    }
}
