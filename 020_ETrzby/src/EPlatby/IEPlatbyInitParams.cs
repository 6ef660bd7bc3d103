using System;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;
using VALVIVEX.Tools;

namespace EPlatby
{
    /// <summary>COM interface of <see cref="EPlatbyInitParams"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEPlatbyInitParams
    {
        int FormScalingFactor { get; set; }
        string DefaultHelpUrl { get; set; }
        ICriticalExceptionResolver CriticalExceptionResolver { get; set; }
        string EmployeeName { get; set; }
        string EmployeeEmail { get; set; }
        string HcpCode { get; set; }
        string LicenceSerial { get; set; }
        string ProductName { get; set; }
        string ProductVersion { get; set; }
        void FillFromXml(string xml);
        string ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
