namespace VALVIVEX.Tools.EET.BasicModels
{
    /// <summary>
    /// Placeholder: 004 (Persistence/DbZpravaRecord.cs) imports this namespace but uses no type from it
    /// (its ProcessingResultEnumType is ETrzbyServer's own); a namespace exists for the compiler only when
    /// it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
