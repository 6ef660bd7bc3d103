/*
 * The module configuration a host fills and hands to IBubbleComponent.Init (see IInitParams). Its
 * XML form is <InitParams><FormScalingFactor>100</FormScalingFactor><EmployeeName>...</EmployeeName>...</InitParams>.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;

namespace VALVIVEX.Tools.UI.Bubble
{
    [ComVisible(true)]
    [Guid("3E0F7C7A-6C55-4B63-9A53-6A2B6E1D9C01")]
    [ClassInterface(ClassInterfaceType.None)]
    [Description("Obsahuje konfiguráciu modulu, ktorú nenastavuje používateľ.")]
    public class InitParams : IInitParams
    {
        public int FormScalingFactor { get; set; } = 100;

        public string EmployeeName { get; set; }

        public string EmployeeEmail { get; set; }

        public string HcpCode { get; set; }

        public string LicenceSerial { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string ToXml() => GetXmlPersistor().ToXml();

        public void FillFromXml(string xml) => GetXmlPersistor().FromXml(xml);

        public IXmlPersist GetXmlPersistor() => new XmlPersistor<InitParams>(this);

        public override string ToString() => $"{ProductName} {ProductVersion} ({FormScalingFactor} %)";
    }
}
