namespace valvivex.lib.service
{
    /// <summary>
    /// The calling module's part of the login: its version.
    /// </summary>
    public interface ILoginInfo
    {
        string ClientVer { get; }
    }
}
