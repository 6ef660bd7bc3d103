namespace valvivex.lib.Extensions
{
    /// <summary>
    /// Placeholder: 021 (CsszToolbox.cs, CsszOfflineModeWriter.cs, epnResult.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
