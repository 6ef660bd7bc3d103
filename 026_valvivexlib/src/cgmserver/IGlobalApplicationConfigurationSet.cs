namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Lets a module point the core at another application server.
    /// </summary>
    public interface IGlobalApplicationConfigurationSet
    {
        string ServerName { set; }
        string ServerPort { set; }
    }
}
