namespace valvivex.lib
{
    /// <summary>
    /// Marks the wait-form factory that a part provides to the container.
    /// </summary>
    public interface IWaitFormFactory
    {
    }
}
