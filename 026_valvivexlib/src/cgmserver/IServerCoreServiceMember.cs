namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Marks a member of the server core service.
    /// </summary>
    public interface IServerCoreServiceMember
    {
    }
}
