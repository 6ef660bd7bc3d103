namespace valvivex.lib.Helpers
{
    /// <summary>
    /// Placeholder: 017 (Goblin/GoblinController.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
