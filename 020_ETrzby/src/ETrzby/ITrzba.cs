using System;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="Trzba"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITrzba
    {
        string GUID { get; set; }
        string celk_trzba { get; set; }
        string urceno_cerp_zuct { get; set; }
        string cerp_zuct { get; set; }
        bool overeni { get; set; }
        string eic_popl { get; set; }
        string eic_poverujiciho { get; set; }
        bool povereni_vice_popl { get; set; }
        int id_jednotky { get; set; }
        string id_pokl { get; set; }
        string porad_cis { get; set; }
        DateTime dat_trzby { get; set; }
        bool UseTestPortal { get; set; }
        void FillFromXml(string xml);
        string ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
