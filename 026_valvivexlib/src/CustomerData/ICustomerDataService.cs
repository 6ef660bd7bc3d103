namespace valvivex.lib.CustomerData
{
    /// <summary>
    /// Marks the customer data service of the host.
    /// </summary>
    public interface ICustomerDataService
    {
    }
}
