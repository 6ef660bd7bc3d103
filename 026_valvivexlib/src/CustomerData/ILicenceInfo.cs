namespace valvivex.lib.CustomerData
{
    /// <summary>
    /// The licence of the customer.
    /// </summary>
    public interface ILicenceInfo
    {
        string CustomerID { get; }
        string Serial { get; }
        string Licence { get; }
        string LsmClid { get; }
    }
}
