using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.XML;

namespace EPlatby
{
    /// <summary>COM interface of <see cref="PrintRequest"/> (its members as the class implements them).</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPrintRequest
    {
        void AddTextLine(string line);
        List<TextLine> Lines { get; }
        void FillFromXml(string xml);
        string ToXml();
        IXmlPersist GetXmlPersistor();
    }
}
