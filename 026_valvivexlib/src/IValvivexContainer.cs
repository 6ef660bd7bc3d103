namespace valvivex.lib
{
    /// <summary>
    /// Finds the implementation of a service (see ValvivexContainer).
    /// </summary>
    public interface IValvivexContainer
    {
        T Resolve<T>();

        T Resolve<T>(string name);
    }
}
