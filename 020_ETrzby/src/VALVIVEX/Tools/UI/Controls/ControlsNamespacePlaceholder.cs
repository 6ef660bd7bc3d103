namespace VALVIVEX.Tools.UI.Controls
{
    /// <summary>
    /// Placeholder: ETrzby/UI/Trzba/TrzbaFilterCtr.cs imports this namespace but uses no type from it (its controls are
    /// this part's own); a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
