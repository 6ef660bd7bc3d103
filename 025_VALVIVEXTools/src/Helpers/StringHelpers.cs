namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringHelpers
    {
        /// <summary>
        /// True when the text is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
