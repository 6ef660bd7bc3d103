using System;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;
using VALVIVEX.Tools;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="InitParams"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IInitParams
    {
        DateTime TrialExpiration { get; set; }
        string ServerName { get; set; }
        string AisType { get; set; }
        string AisUrl { get; set; }
        Guid? GUID_Company { get; set; }
        string Username { get; set; }
        void SetPassword(string value);
        bool UseDefaultCredentials { get; set; }
        int FormScalingFactor { get; set; }
        string DefaultHelpUrl { get; set; }
        VALVIVEX.Tools.ICriticalExceptionResolver CriticalExceptionResolver { get; set; }
        string EmployeeName { get; set; }
        string EmployeeEmail { get; set; }
        string HcpCode { get; set; }
        string LicenceSerial { get; set; }
        string ProductName { get; set; }
        string ProductVersion { get; set; }
        string TrialOrderUrl { get; set; }
        void FillFromXml(string xml);
        string ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
