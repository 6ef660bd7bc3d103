namespace valvivex.lib.Converters
{
    /// <summary>
    /// Marks a converter that a part provides to the container.
    /// </summary>
    public interface IConverter
    {
    }
}
