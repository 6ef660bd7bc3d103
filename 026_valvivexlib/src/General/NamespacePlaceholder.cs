namespace valvivex.lib.General
{
    /// <summary>
    /// Placeholder: 023 (ComStarter.cs, JsonBuilder.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
