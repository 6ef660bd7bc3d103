using System;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;

namespace ETrzby
{
    /// <summary>COM interface of <see cref="TrzbaFilter"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITrzbaFilter
    {
        string GUID { get; set; }
        DateTime dat_trzby_od { get; set; }
        DateTime dat_trzby_do { get; set; }
        bool Closed { get; set; }
        bool ClosedSpecified { get; set; }
        bool Suspended { get; set; }
        bool SuspendedSpecified { get; set; }
        string eic_popl { get; set; }
        int? id_jednotky { get; set; }
        string id_pokl { get; set; }
        string pok { get; set; }
        string AuthUser { get; set; }
        bool Dirty { get; }
        void ClearDirty();
        void FillFromXml(string xml);
        string ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
