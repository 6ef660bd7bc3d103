namespace valvivex.lib
{
    /// <summary>
    /// Tells the state of the application server's services (provided by the server's own library).
    /// </summary>
    public interface IValvivexServerServicesStatusAnalyzer
    {
        string GetServicesStatus();

        string WaitServicesStatus(int pauseForChange);
    }
}
