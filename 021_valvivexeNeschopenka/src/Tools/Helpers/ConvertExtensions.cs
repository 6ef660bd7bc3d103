using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;

namespace valvivex.eNeschopenka.Tools.Helpers
{
    /// <summary>
    /// Převody vstupů COM rozhraní (IStream).
    /// </summary>
    [ComVisible(false)]
    public static class ConvertExtensions
    {
        /// <summary>Načte XML dokument z IStream.</summary>
        public static XmlDocument ToXml(this IStream stream)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(new StreamAdaptor(stream));
            return doc;
        }

        /// <summary>Zapíše data do výstupního IStream.</summary>
        public static void ToIStream(this byte[] data, IStream stream)
        {
            StreamConventor.ToIStream(data, stream);
        }
    }
}
