namespace DocumentServer
{
    /// <summary>
    /// Záměr skenování (WIA vlastnost 6146, Current Intent)
    /// </summary>
    public enum WiaIntent
    {
        Color = 1,
        Shadow = 2,
        BlackWhite = 4
    }

    /// <summary>
    /// Datový typ skenování (WIA vlastnost 4103, Data Type)
    /// </summary>
    public enum WiaColorDepth
    {
        BlackWhite = 0,
        B_A = 1,
        Shadow = 2,
        Color = 3
    }

    /// <summary>
    /// Formát stránky (WIA vlastnost 3097, Page Size)
    /// </summary>
    public enum WiaPageSize
    {
        A4 = 0,
        Letter = 1,
        Custom = 2,
        A5,
        A6,
        B5,
        B6
    }

    /// <summary>
    /// Formáty obrázků WIA
    /// </summary>
    public static class WiaFormatID
    {
        public const string wiaFormatJPEG = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";
    }
}
