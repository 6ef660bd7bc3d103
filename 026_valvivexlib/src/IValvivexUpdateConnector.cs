namespace valvivex.lib
{
    /// <summary>
    /// Finds installed products of the program.
    /// </summary>
    public interface IValvivexUpdateConnector
    {
        string GetProductCodeByProductName(string productName);
    }
}
