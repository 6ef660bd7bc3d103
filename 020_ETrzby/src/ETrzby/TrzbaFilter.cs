/*
 * Holds the criteria for searching stored sales, where every criterion is optional and null means
 * "not set". Every property setter raises PropertyChanged and marks the filter Dirty, but only
 * when the value actually changes. Clear and ReadXml also assign through these setters, so loading
 * or clearing a filter counts as a change. CreateTrzbaFilterType copies the criteria into the
 * service's filter type and widens the dates to whole days. The explicit ITrzbaFilter members give
 * COM clients non-nullable views, where a sentinel date or a separate Specified flag stands in for
 * null.
 */
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.XML;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ETrzby
{
    [Serializable]
    [ComVisible(true)]
    [Guid("C14D3D99-5A39-4BD1-BE4B-1CA1EB6D0C3C")]
    [ClassInterface(ClassInterfaceType.None)]
    [XmlRoot("TrzbaFilter", Namespace = "", IsNullable = false)]
    public sealed class TrzbaFilter : ITrzbaFilter, INotifyPropertyChanged, IXmlSerializable
    {
        /// <summary>
        /// Each backing field is nullable, and null means the criterion is absent. WriteXml omits
        /// null criteria, and CreateTrzbaFilterType copies them through as null.
        /// </summary>
        private Guid? _GUID;
        private string _eic_popl;
        private int? _id_jednotky;
        private string _id_pokl;
        private DateTime? _dat_trzby_od;
        private DateTime? _dat_trzby_do;
        private bool? _Closed;
        private bool? _Suspended;
        private string _pok;
        private string _AuthUser;

        /// <summary>
        /// All setters in this class follow one pattern: they store the value and raise a change
        /// only when it differs from the current one. Assigning the same value therefore leaves
        /// Dirty and listeners untouched.
        /// </summary>
        public Guid? GUID
        {
            get { return _GUID; }
            set
            {
                if (this._GUID != value)
                {
                    this._GUID = value;
                    OnPropertyChanged("GUID");
                }
            }
        }

        public string eic_popl
        {
            get { return _eic_popl; }
            set
            {
                if (_eic_popl != value)
                {
                    _eic_popl = value;
                    OnPropertyChanged("eic_popl");
                }
            }
        }

        public int? id_jednotky
        {
            get { return _id_jednotky; }
            set
            {
                if (_id_jednotky != value)
                {
                    _id_jednotky = value;
                    OnPropertyChanged("id_jednotky");
                }
            }
        }

        public string id_pokl
        {
            get { return _id_pokl; }
            set
            {
                if (_id_pokl != value)
                {
                    _id_pokl = value;
                    OnPropertyChanged("id_pokl");
                }
            }
        }

        public DateTime? dat_trzby_od
        {
            get { return _dat_trzby_od; }
            set
            {
                if (this._dat_trzby_od != value)
                {
                    this._dat_trzby_od = value;
                    OnPropertyChanged("dat_trzby_od");
                }
            }
        }

        public DateTime? dat_trzby_do
        {
            get { return _dat_trzby_do; }
            set
            {
                if (this._dat_trzby_do != value)
                {
                    this._dat_trzby_do = value;
                    OnPropertyChanged("dat_trzby_do");
                }
            }
        }

        public bool? Closed
        {
            get { return _Closed; }
            set
            {
                if (_Closed != value)
                {
                    _Closed = value;
                    OnPropertyChanged("Closed");
                }
            }
        }

        public bool? Suspended
        {
            get { return _Suspended; }
            set
            {
                if (this._Suspended != value)
                {
                    this._Suspended = value;
                    OnPropertyChanged("Suspended");
                }
            }
        }

        public string pok
        {
            get { return _pok; }
            set
            {
                if (this._pok != value)
                {
                    this._pok = value;
                    OnPropertyChanged("pok");
                }
            }
        }

        public string AuthUser
        {
            get { return _AuthUser; }
            set
            {
                if (this._AuthUser != value)
                {
                    this._AuthUser = value;
                    OnPropertyChanged("AuthUser");
                }
            }
        }

        /// <summary>
        /// Becomes true on any effective property change, including those made by Clear and
        /// ReadXml. Only ClearDirty resets it, so a caller that loads a filter and wants it
        /// unmodified must call ClearDirty afterwards.
        /// </summary>
        public bool Dirty
        {
            get;
            private set;
        }

        public void ClearDirty()
        {
            Dirty = false;
        }

        /// <summary>
        /// Cuts dat_trzby_od to midnight of its day and moves dat_trzby_do to midnight of the
        /// following day. For example, a range from day D at 14:30 to day E at 09:00 is sent as D
        /// 00:00 to E+1 00:00, so all of day E is covered. Null dates stay null.
        /// </summary>
        internal ETrzbyServerServiceReference.TrzbaFilterType CreateTrzbaFilterType()
        {
            return new ETrzbyServerServiceReference.TrzbaFilterType
            {
                GUID = this.GUID,
                eic_popl = this.eic_popl,
                id_jednotky = this.id_jednotky,
                id_pokl = this.id_pokl,
                dat_trzby_od = this.dat_trzby_od?.Date,
                dat_trzby_do = this.dat_trzby_do?.Date.AddDays(1),
                Closed = this.Closed,
                Suspended = this.Suspended,
                pok = this.pok,
                AuthUser = this.AuthUser
            };
        }

        /// <summary>
        /// Resets every criterion through its setter, so each one that was set raises
        /// PropertyChanged and marks the filter dirty.
        /// </summary>
        internal void Clear()
        {
            GUID = null;
            eic_popl = null;
            id_jednotky = null;
            id_pokl = null;
            dat_trzby_od = null;
            dat_trzby_do = null;
            Closed = null;
            Suspended = null;
            pok = null;
            AuthUser = null;
        }

        #region File management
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
        public IXmlPersist GetXmlPersistor() => new XmlPersistor<TrzbaFilter>(this);
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The field-targeted NonSerialized attribute keeps subscribed handlers out of binary
        /// serialization. Without it, their target objects would be serialized along with the
        /// filter.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Dirty is set before listeners run, so a handler already sees the filter as changed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region SErializace
        XmlSchema IXmlSerializable.GetSchema() => null;

        /// <summary>
        /// Writes only the criteria that are set, so an empty filter produces a root element with
        /// no children. Unlike Trzba, no element is always written. Dates are written in local
        /// mode, with the machine's UTC offset.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            if (GUID.HasValue)
                writer.WriteElementString("GUID", XmlConvert.ToString(this.GUID.Value).ToUpperInvariant());

            if (!string.IsNullOrEmpty(eic_popl))
                writer.WriteElementString("eic_popl", eic_popl);

            if (id_jednotky.HasValue)
                writer.WriteElementString("id_jednotky", XmlConvert.ToString(id_jednotky.Value));

            if (!string.IsNullOrEmpty(id_pokl))
                writer.WriteElementString("id_pokl", id_pokl);

            if (dat_trzby_od.HasValue)
                writer.WriteElementString("dat_trzby_od", XmlConvert.ToString(dat_trzby_od.Value, XmlDateTimeSerializationMode.Local));

            if (dat_trzby_do.HasValue)
                writer.WriteElementString("dat_trzby_do", XmlConvert.ToString(dat_trzby_do.Value, XmlDateTimeSerializationMode.Local));

            if (Closed.HasValue)
                writer.WriteElementString("Closed", XmlConvert.ToString(Closed.Value));

            if (Suspended.HasValue)
                writer.WriteElementString("Suspended", XmlConvert.ToString(Suspended.Value));

            if (!string.IsNullOrEmpty(pok))
                writer.WriteElementString("pok", pok);

            if (!string.IsNullOrEmpty(AuthUser))
                writer.WriteElementString("AuthUser", AuthUser);
        }

        /// <summary>
        /// Reads a filter written by WriteXml and also accepts the older element names. Nothing is
        /// generated for missing elements, so a filter without a GUID element keeps GUID null.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            // Cyklus do prvni platne elementu a aktualni pozici pred prvnim tagem xml deklarace nebo na koren.
            XmlNodeType content = reader.MoveToContent();
            if (content != XmlNodeType.Element)
                throw new InvalidDataException(string.Format("Invalid start node type '{0}', name '{1}'.", content, reader.LocalName));

            // Both values are captured before ReadStartElement moves the reader off the root. A
            // self-closing root has no children and no end tag to consume.
            bool empty = reader.IsEmptyElement;
            int outerDepth = reader.Depth;

            // Clear drops the previous criteria, so the loaded filter holds only what the XML
            // contains. Because Clear and the assignments below go through the setters, a load
            // raises change events and leaves Dirty true.
            this.Clear();

            reader.ReadStartElement();

            if (!empty)
            {
                // Same traversal as in Trzba. The loop stops at the root's depth, steps over
                // non-element nodes, stops if Read fails at the end of the input, and skips
                // unknown elements together with their subtrees.
                while (reader.Depth > outerDepth)
                {
                    if (reader.NodeType != XmlNodeType.Element && !reader.Read())
                        break;

                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    switch (reader.LocalName)
                    {
                        case "GUID": GUID = XmlConvert.ToGuid(reader.ReadElementContentAsString()); break;
                        case "dic_popl": // kvuli zpetne kompatibilite
                        case "eic_popl": eic_popl = reader.ReadElementContentAsString(); break;
                        case "id_provoz": // kvuli zpetne kompatibilite
                        case "id_jednotky": id_jednotky = reader.ReadElementContentAsInt(); break;
                        case "id_pokl": id_pokl = reader.ReadElementContentAsString(); break;
                        case "dat_trzby_od": dat_trzby_od = reader.ReadElementContentAsDateTime(); break;
                        case "dat_trzby_do": dat_trzby_do = reader.ReadElementContentAsDateTime(); break;
                        case "Closed": Closed = reader.ReadElementContentAsBoolean(); break;
                        case "Suspended": Suspended = reader.ReadElementContentAsBoolean(); break;
                        case "fik": // kvuli zpetne kompatibilite
                        case "pok": pok = reader.ReadElementContentAsString(); break;
                        case "AuthUser": AuthUser = reader.ReadElementContentAsString(); break;
                        default: reader.Skip(); break;
                    }
                }

                // Consumes the root's end tag so the reader is left after this filter.
                content = reader.MoveToContent();
                if (content == XmlNodeType.EndElement)
                    reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Unlike Trzba, a blank string clears the criterion instead of throwing, and an unset GUID
        /// reads as null. Other text that is not a GUID makes XmlConvert.ToGuid throw.
        /// </summary>
        string ITrzbaFilter.GUID
        {
            get { return GUID.HasValue ? XmlConvert.ToString(GUID.Value).ToUpperInvariant() : null; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    GUID = null;
                else
                    GUID = XmlConvert.ToGuid(value);
            }
        }

        /// <summary>
        /// COM sees a plain DateTime, so "not set" is carried as the OLE Automation zero date. An
        /// unset date reads as that value, and writing that value or default(DateTime) stores null.
        /// Reading an unset date and writing the result back therefore leaves it unset.
        /// </summary>
        DateTime ITrzbaFilter.dat_trzby_od
        {
            get { return dat_trzby_od ?? DateTime.FromOADate(0); }
            set { dat_trzby_od = value == default(DateTime) || value == DateTime.FromOADate(0) ? (DateTime?)null : value; }
        }

        /// <summary>
        /// Same mapping as dat_trzby_od: the sentinel value and default(DateTime) stand for null in
        /// both directions.
        /// </summary>
        DateTime ITrzbaFilter.dat_trzby_do
        {
            get { return dat_trzby_do ?? DateTime.FromOADate(0); }
            set { dat_trzby_do = value == default(DateTime) || value == DateTime.FromOADate(0) ? (DateTime?)null : value; }
        }

        /// <summary>
        /// COM pair for a nullable flag: Closed reads false when unset, and ClosedSpecified tells
        /// whether it is set. Setting ClosedSpecified to false clears the criterion, while setting
        /// it to true changes nothing. A client therefore sets a value through Closed and removes
        /// it through ClosedSpecified.
        /// </summary>
        bool ITrzbaFilter.Closed { get => Closed.GetValueOrDefault(); set => Closed = value; }
        bool ITrzbaFilter.ClosedSpecified { get => Closed.HasValue; set { if (!value) Closed = null; } }

        /// <summary>
        /// Same pairing as Closed: Suspended reads false when unset, and only a false
        /// SuspendedSpecified clears it.
        /// </summary>
        bool ITrzbaFilter.Suspended { get => Suspended.GetValueOrDefault(); set => Suspended = value; }
        bool ITrzbaFilter.SuspendedSpecified { get => Suspended.HasValue; set { if (!value) Suspended = null; } }
        #endregion
    }
}
