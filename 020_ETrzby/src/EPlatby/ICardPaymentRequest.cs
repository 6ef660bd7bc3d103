using System;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;

namespace EPlatby
{
    /// <summary>COM interface of <see cref="CardPaymentRequest"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICardPaymentRequest
    {
        string TotalAmount { get; set; }
        string Currency { get; set; }
        string InvoiceNumber { get; set; }
        string VariableSymbol { get; set; }
        string ClerkID { get; set; }
        string RequestID { get; set; }
        void FillFromXml(string xml);
        string ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
