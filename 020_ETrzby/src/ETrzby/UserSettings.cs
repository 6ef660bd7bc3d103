/*
 * Settings object exposed to COM with a fixed class GUID and no generated class interface, so COM
 * callers go through IUserSettings. It declares no data of its own here, and loading and saving
 * are handed to an XmlPersistor bound to this instance.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

using ETrzby.Properties;

using VALVIVEX.Tools.XML;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.Logging.Objects;

using System.Runtime.InteropServices;

namespace ETrzby
{
    [Serializable()]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("FD279006-0359-40A7-9AEE-E01C0D93E400")]
    [XmlRoot("UserSettings", Namespace = "", IsNullable = false)]
    public class UserSettings : IUserSettings
    {
        /// <summary>
        /// Whitespace-only text is rejected with ArgumentNullException before anything is parsed.
        /// </summary>
        public void FillFromXml(string xml)
        {
            if (String.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException("xml");

            GetXmlPersistor().FromXml(xml);
        }

        public String ToXml()
        {
            return GetXmlPersistor().ToXml();
        }
        public IXmlPersist GetXmlPersistor()
        {
            return new XmlPersistor<UserSettings>(this);
        }
    }
}
