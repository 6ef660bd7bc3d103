namespace VALVIVEX.Tools.Alcatraz
{
    /// <summary>
    /// A login name and password kept in the Alcatraz credential store.
    /// </summary>
    public interface ISimpleCredential
    {
        string LoginName { get; }

        string Password { get; }
    }
}
