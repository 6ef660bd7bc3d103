namespace raldezo
{
    /// <summary>
    /// Metody startéru modulu, kterými mu klient předává své služby (volané reflexí podle jména).
    /// </summary>
    public interface IValvivexStart
    {
        void SetCustomerDataService(valvivex.lib.CustomerData.ICustomerDataService customerDataService);

        void SetCoreService(valvivex.lib.Common.ICoreService coreService);

        void SetServerCoreService(valvivex.lib.cgmserver.IServerCoreService serverCoreService);
    }
}
