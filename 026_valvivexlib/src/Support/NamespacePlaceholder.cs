namespace valvivex.lib.Support
{
    /// <summary>
    /// Placeholder: 021 (UI/Tools/Helpers/ConfigurationHelper.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
