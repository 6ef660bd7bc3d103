namespace valvivex.lib.CustomerData
{
    /// <summary>
    /// How the host hands its customer data service to a module.
    /// </summary>
    public interface ICustomerDataServiceClient : ICustomerDataService
    {
        void InvokeMember(object starter);
    }
}
