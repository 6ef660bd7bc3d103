namespace valvivex.lib.Token
{
    /// <summary>
    /// The token service the host hands to modules: gets and validates licence tokens of the application server.
    /// </summary>
    public interface ITokenService
    {
        string DejToken(bool productionServer = true);

        string VyzadejToken(bool productionServer = true);

        TokenStatus Validate(string token, bool productionServer = true);
    }
}
