namespace valvivex.lib.cgmserver.post
{
    /// <summary>
    /// Placeholder: 017 (NCC/NccCore.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
