namespace VALVIVEX.Tools.Logging.Objects
{
    /// <summary>
    /// Placeholder: 020 (ETrzby/UserSettings.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
