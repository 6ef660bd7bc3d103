namespace raldezo.Tokeny
{
    /// <summary>
    /// Modul (licence produktu) uvedený v tokenu.
    /// </summary>
    public interface ITokenModule
    {
        string Product { get; }

        string Code { get; }

        int Count { get; }
    }
}
