namespace valvivex.lib
{
    /// <summary>
    /// Where the application server is installed on this computer.
    /// </summary>
    public interface IValvivexServerConfig
    {
        string ResolveValvivexServerRootDir();

        string ResolvePostgressPort();
    }
}
