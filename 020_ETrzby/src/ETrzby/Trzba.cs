/*
 * Holds one sale record and converts it to and from XML element by element. FillFromXml and ToXml
 * both work through a persistor built around this instance. The IXmlSerializable methods define
 * the element layout: WriteXml leaves out unset values, and ReadXml resets every field before
 * filling it from the elements it recognises. COM clients reach the amounts and the GUID as
 * strings through the explicit ITrzba properties, which parse and format them in the
 * culture-independent XML form.
 */
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ETrzby
{
    [Serializable]
    [ComVisible(true)] // C ComVisible(false) zavola COM do metody get_DefaultInterface() a ta v kombinaci s ClassInterface(ClassInterfaceType.None) v C++ konci vyjimkou...
    [Guid("E261F41B-5120-42A6-BEDF-458CF93F9A38")]
    [ClassInterface(ClassInterfaceType.None)]
    [XmlRoot("Trzba", Namespace = "", IsNullable = false)]
    public sealed class Trzba : ITrzba, IXmlSerializable
    {
        /// <summary>
        /// Identity of the sale. Each new instance gets a fresh random value, and so does each
        /// ReadXml call whose input has no GUID element. COM clients see it as an upper-case string
        /// through ITrzba.GUID.
        /// </summary>
        public Guid GUID { get; set; }
        public bool overeni { get; set; }
        public string eic_popl { get; set; }
        public string eic_poverujiciho { get; set; }
        public bool povereni_vice_popl { get; set; }
        public int id_jednotky { get; set; }
        public string id_pokl { get; set; }
        public string porad_cis { get; set; }
        /// <summary>
        /// Both default(DateTime) and the OLE Automation zero date mean "not set". WriteXml omits
        /// the element for either value, and ReadXml starts from the latter.
        /// </summary>
        public DateTime dat_trzby { get; set; }
        public decimal celk_trzba { get; set; }
        /// <summary>
        /// Null means the amount is absent. WriteXml writes the element only when the amount has a
        /// value.
        /// </summary>
        public decimal? urceno_cerp_zuct { get; set; }
        public decimal? cerp_zuct { get; set; }
        public bool UseTestPortal { get; set; }

        public Trzba()
        {
            this.GUID = Guid.NewGuid();
            celk_trzba = 0.00m;
        }

        /// <summary>
        /// Rejects null, empty or whitespace input with ArgumentNullException before handing the
        /// text to a persistor built around this instance.
        /// </summary>
        public void FillFromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException(nameof(xml));

            var persistor = GetXmlPersistor();
            persistor.FromXml(xml);
        }

        public string ToXml() => GetXmlPersistor().ToXml();
        public IXmlPersist GetXmlPersistor() => new XmlPersistor<Trzba>(this);

        XmlSchema IXmlSerializable.GetSchema() => null;

        /// <summary>
        /// Writes a child element only for values that differ from their defaults, so false flags,
        /// empty strings, a zero id_jednotky and null amounts leave no element. celk_trzba is the
        /// one element always written, even when it is 0.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            // XmlConvert gives the lower-case hyphenated form; upper-casing it matches the text
            // that the COM GUID getter returns.
            writer.WriteElementString("GUID", XmlConvert.ToString(this.GUID).ToUpperInvariant());

            if (overeni)
                writer.WriteElementString("overeni", XmlConvert.ToString(overeni));

            if (!string.IsNullOrEmpty(eic_popl))
                writer.WriteElementString("eic_popl", eic_popl);

            if (!string.IsNullOrEmpty(eic_poverujiciho))
                writer.WriteElementString("eic_poverujiciho", eic_poverujiciho);

            if (povereni_vice_popl)
                writer.WriteElementString("povereni_vice_popl", XmlConvert.ToString(true));

            if (id_jednotky != 0)
                writer.WriteElementString("id_jednotky", XmlConvert.ToString(id_jednotky));

            if (!string.IsNullOrEmpty(id_pokl))
                writer.WriteElementString("id_pokl", id_pokl);

            if (!string.IsNullOrEmpty(porad_cis))
                writer.WriteElementString("porad_cis", porad_cis);

            // Local mode writes the time with the machine's UTC offset.
            if (dat_trzby != default(DateTime) && dat_trzby != DateTime.FromOADate(0))
                writer.WriteElementString("dat_trzby", XmlConvert.ToString(dat_trzby, XmlDateTimeSerializationMode.Local));
                
            writer.WriteElementString("celk_trzba", XmlConvert.ToString(celk_trzba));

            if (urceno_cerp_zuct.HasValue)
                writer.WriteElementString("urceno_cerp_zuct", XmlConvert.ToString(urceno_cerp_zuct.Value));

            if (cerp_zuct.HasValue)
                writer.WriteElementString("cerp_zuct", XmlConvert.ToString(cerp_zuct.Value));

            if (UseTestPortal)
                writer.WriteElementString("UseTestPortal", XmlConvert.ToString(UseTestPortal));
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            // Cyklus do prvni platne elementu a aktualni pozici pred prvnim tagem xml deklarace nebo na koren.
            XmlNodeType content = reader.MoveToContent();
            if (content != XmlNodeType.Element)
                throw new InvalidDataException($"Invalid start node type '{content}', name '{reader.LocalName}'.");

            // Both values are captured before ReadStartElement moves the reader off the root. A
            // self-closing root has no children and no end tag to consume.
            bool empty = reader.IsEmptyElement;
            int outerDepth = reader.Depth;

            // Every field is reset first, so values missing from the XML come back as defaults
            // instead of keeping the previous state.
            this.GUID = Guid.NewGuid();
            overeni = false;
            eic_popl = null;
            eic_poverujiciho = null;
            povereni_vice_popl = false;
            id_jednotky = 0;
            id_pokl = null;
            porad_cis = null;
            dat_trzby = DateTime.FromOADate(0);
            celk_trzba = 0.00m;
            urceno_cerp_zuct = null;
            cerp_zuct = null;
            UseTestPortal = false;

            reader.ReadStartElement();

            if (!empty)
            {
                // The loop ends when the reader returns to the root's depth, that is, at its end
                // tag. Each ReadElementContentAs call already moves past the element it read, so
                // the reader is advanced explicitly only when it rests on whitespace, text or a
                // comment. If Read fails at the end of the input, the loop stops.
                while (reader.Depth > outerDepth)
                {
                    if (reader.NodeType != XmlNodeType.Element && !reader.Read())
                        break;

                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    switch (reader.LocalName)
                    {
                        case "GUID": this.GUID = XmlConvert.ToGuid(reader.ReadElementContentAsString()); break;
                        case "overeni": overeni = reader.ReadElementContentAsBoolean(); break;
                        // The dic_ and id_provoz names fill the same fields as their eic_ and
                        // id_jednotky counterparts, so input with either name loads. WriteXml
                        // emits only the latter names.
                        case "dic_popl":
                        case "eic_popl": eic_popl = reader.ReadElementContentAsString(); break;
                        case "dic_poverujiciho":
                        case "eic_poverujiciho": eic_poverujiciho = reader.ReadElementContentAsString(); break;
                        case "povereni_vice_popl": povereni_vice_popl = reader.ReadElementContentAsBoolean(); break;
                        case "id_provoz":
                        case "id_jednotky": id_jednotky = reader.ReadElementContentAsInt(); break;
                        case "id_pokl": id_pokl = reader.ReadElementContentAsString(); break;
                        case "porad_cis": porad_cis = reader.ReadElementContentAsString(); break;
                        case "dat_trzby": dat_trzby = reader.ReadElementContentAsDateTime(); break;
                        case "celk_trzba": celk_trzba = reader.ReadElementContentAsDecimal(); break;
                        case "urceno_cerp_zuct": urceno_cerp_zuct = reader.ReadElementContentAsDecimal(); break;
                        case "cerp_zuct": cerp_zuct = reader.ReadElementContentAsDecimal(); break;
                        case "UseTestPortal": UseTestPortal = reader.ReadElementContentAsBoolean(); break;
                        // Unknown elements are skipped together with their whole subtree, so extra
                        // content does not stop the load.
                        default: reader.Skip(); break;
                    }
                }

                // Consumes the root's end tag so the reader is left after this record.
                content = reader.MoveToContent();
                if (content == XmlNodeType.EndElement)
                    reader.ReadEndElement();
            }
        }

        /// <summary>
        /// String view for COM clients. The getter returns the upper-case form, and the setter
        /// rejects blank input with ArgumentNullException. Any other text that is not a GUID makes
        /// XmlConvert.ToGuid throw.
        /// </summary>
        string ITrzba.GUID
        {
            get { return XmlConvert.ToString(this.GUID).ToUpperInvariant(); }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentNullException(nameof(value));

                this.GUID = XmlConvert.ToGuid(value);
            }
        }

        string ITrzba.celk_trzba
        {
            // Uses the culture-independent XML decimal form: 12.50m reads as "12.50", and the
            // setter accepts only a point as separator. Blank input throws instead of becoming
            // zero.
            get { return XmlConvert.ToString(this.celk_trzba); }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentNullException(nameof(value));

                this.celk_trzba = XmlConvert.ToDecimal(value);
            }
        }

        string ITrzba.urceno_cerp_zuct
        {
            // Unlike celk_trzba, a null amount reads as null and a null or blank string sets null,
            // through the two helpers below.
            get { return ToString(this.urceno_cerp_zuct); }
            set { this.urceno_cerp_zuct = ToDecimal(value); }
        }

        string ITrzba.cerp_zuct
        {
            get { return ToString(this.cerp_zuct); }
            set { this.cerp_zuct = ToDecimal(value); }
        }

        private static string ToString(decimal? value) => value == null ? null : XmlConvert.ToString(value.Value);
        private static decimal? ToDecimal(string value) => !string.IsNullOrWhiteSpace(value) ? (decimal?)XmlConvert.ToDecimal(value) : null;
    }
}
