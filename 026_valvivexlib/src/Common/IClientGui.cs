namespace valvivex.lib.Common
{
    /// <summary>
    /// Marks the user-interface part of the client facade.
    /// </summary>
    public interface IClientGui
    {
    }
}
