namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Where the application server runs.
    /// </summary>
    public interface IGlobalApplicationConfiguration
    {
        string ServerName { get; }
        string ServerPort { get; }
    }
}
