namespace valvivex.lib.Converters
{
    /// <summary>
    /// Marks the first version of the stream converter.
    /// </summary>
    public interface IConverter_v1 : IConverter
    {
    }
}
