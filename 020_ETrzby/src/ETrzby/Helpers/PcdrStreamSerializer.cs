/*
 * The XML forms of the COM stream calls: a filter (the TrzbaFilter element) or a list of GUIDs read from the
 * host's stream, and the sale records written into its output stream as <TrzbaRecords><TrzbaRecord>...</TrzbaRecords>.
 * Where the host asked by GUIDs, each record carries the GUID in the host's own spelling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using VALVIVEX.Tools.Helpers;

namespace ETrzby.Helpers
{
    internal static class PcdrStreamSerializer
    {
        internal const string RECORDS_ELEMENT = "TrzbaRecords";

        private static XDocument Load(VALVIVEX.Tools.ComTypes.IStream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            using (var input = new DataStreamFromComStream(stream))
            {
                // an empty document (nothing written into the host's stream) is no filter / no GUIDs
                if (input.Length == 0)
                    return new XDocument();
                using (var reader = XmlReader.Create(input, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    return XDocument.Load(reader);
            }
        }

        /// <summary>The filter the stream holds (an empty stream or root gives an empty filter).</summary>
        internal static TrzbaFilter ParseTrzbaFilter(VALVIVEX.Tools.ComTypes.IStream filterXml)
        {
            var filter = new TrzbaFilter();
            XDocument doc = Load(filterXml);
            if (doc.Root != null && doc.Root.HasElements)
                filter.FillFromXml(doc.Root.ToString(SaveOptions.DisableFormatting));
            return filter;
        }

        /// <summary>The GUID texts the stream lists: the text of each element without child elements.</summary>
        internal static IEnumerable<string> ParseGuidsFromIStream(VALVIVEX.Tools.ComTypes.IStream guidsXml)
        {
            XDocument doc = Load(guidsXml);
            return doc.Root == null
                ? new string[0]
                : doc.Root.Descendants().Where(e => !e.HasElements && !string.IsNullOrWhiteSpace(e.Value)).Select(e => e.Value.Trim()).Distinct().ToArray();
        }

        internal static void TrzbaRecords2IStream(VALVIVEX.Tools.ComTypes.IStream trzbaRecordsXml, TrzbaRecord[] trzbaRecords, Dictionary<Guid, string> guids)
        {
            if (trzbaRecordsXml == null) throw new ArgumentNullException(nameof(trzbaRecordsXml));
            var root = new XElement(RECORDS_ELEMENT);
            foreach (TrzbaRecord record in trzbaRecords ?? new TrzbaRecord[0])
            {
                XElement element = XElement.Parse(record.ToXml());
                if (guids != null && guids.TryGetValue(record.GUID, out string guidText))
                    element.SetElementValue("GUID", guidText);
                root.Add(element);
            }
            using (var output = new DataStreamFromComStream(trzbaRecordsXml))
            using (var writer = XmlWriter.Create(output, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                new XDocument(root).Save(writer);
        }
    }
}
