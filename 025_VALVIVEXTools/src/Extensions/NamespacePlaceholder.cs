namespace VALVIVEX.Tools.Extensions
{
    /// <summary>
    /// Placeholder: 004 (PortalEET/SoapOutgoingMessage.cs) imports this namespace but uses no type from it;
    /// a namespace exists for the compiler only when it holds a type.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
