namespace valvivex.lib.Token
{
    /// <summary>
    /// Marks a module that takes the host's token service (the host looks for it by name).
    /// </summary>
    public interface ITokenClient
    {
    }
}
