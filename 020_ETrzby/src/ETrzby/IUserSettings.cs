using System;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="UserSettings"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IUserSettings
    {
        void FillFromXml(string xml);
        String ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
