namespace valvivex.lib
{
    /// <summary>
    /// Marks the client that asks the application server about the AIS it serves.
    /// </summary>
    public interface IValvivexServerClient
    {
    }
}
