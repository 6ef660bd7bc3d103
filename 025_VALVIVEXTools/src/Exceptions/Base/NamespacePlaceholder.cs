namespace VALVIVEX.Tools.Exceptions.Base
{
    /// <summary>
    /// Placeholder: 006 (Bubble/IBubbleComponent.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
