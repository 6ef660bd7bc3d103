namespace valvivex.lib.Token
{
    /// <summary>
    /// The answer of the server to a token validation.
    /// </summary>
    public enum TokenStatus
    {
        Valid,
        Expired,
        Invalid,
        Malformed,
        Failed,
        Internal
    }
}
