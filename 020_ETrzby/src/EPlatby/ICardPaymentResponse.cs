using System;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;

namespace EPlatby
{
    /// <summary>COM interface of <see cref="CardPaymentResponse"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICardPaymentResponse
    {
        DateTime TimeStamp { get; }
        string TotalAmount { get; }
        string TerminalID { get; }
        string STAN { get; }
        string Currency { get; }
        bool IsPaymentRefund { get; }
        byte[] EFTPOSResponseBytes { get; }
        string EFTPOSResponseXml { get; }
        void FillFromXml(string xml);
        string ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
