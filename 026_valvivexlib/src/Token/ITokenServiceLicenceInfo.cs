using valvivex.lib.CustomerData;

namespace valvivex.lib.Token
{
    /// <summary>
    /// The licence a token service asks tokens for.
    /// </summary>
    public interface ITokenServiceLicenceInfo
    {
        ILicenceInfo LicenceInfo { get; }
    }
}
