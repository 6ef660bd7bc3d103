using System;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;

namespace EPlatby
{
    /// <summary>COM interface of <see cref="ReconciliationResponse"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IReconciliationResponse
    {
        DateTime TimeStamp { get; }
        bool WithClosure { get; }
        string TerminalID { get; }
        string STAN { get; }
        byte[] EFTPOSResponseBytes { get; }
        string EFTPOSResponseXml { get; }
        void FillFromXml(string xml);
        string ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
