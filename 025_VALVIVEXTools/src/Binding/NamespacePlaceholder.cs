namespace VALVIVEX.Tools.Binding
{
    /// <summary>
    /// Placeholder: 020 (ETrzby/UI/CertificateDescriptorCmp.cs) imports this namespace but uses no type from it
    /// (its BindableComponent is 006's VALVIVEX.Tools.UI.Common one); a namespace exists for the compiler only
    /// when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
