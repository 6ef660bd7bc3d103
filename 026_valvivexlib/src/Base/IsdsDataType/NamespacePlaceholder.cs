namespace valvivex.lib.Base.IsdsDataType
{
    /// <summary>
    /// Placeholder: 021 (the UI/Forms/DetailPodaniView/*.xaml.cs views) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
