namespace valvivex.lib.Ws
{
    /// <summary>
    /// Placeholder: 021 (UI/Forms/CtnSeznamFiltr.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
