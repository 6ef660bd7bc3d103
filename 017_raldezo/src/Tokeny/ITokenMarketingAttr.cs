namespace raldezo.Tokeny
{
    /// <summary>
    /// Marketingový atribut uvedený v tokenu.
    /// </summary>
    public interface ITokenMarketingAttr
    {
        string Name { get; }

        string Value { get; }
    }
}
