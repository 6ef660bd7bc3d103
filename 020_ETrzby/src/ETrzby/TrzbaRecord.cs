/*
 * Holds one sale record that raises a change notification for each property. It is loaded in bulk
 * either from the service's TrzbaRecordType through Fill or from XML through an XmlPersistor bound
 * to this instance, and ToXml uses the same persistor. The shared _initializing flag lets Fill and
 * ReadXml set many values without raising events: each brackets its work with BeginInit and
 * EndInit, and EndInit then raises one notification with a null name. The IXmlSerializable members
 * set the element layout, and the explicit ITrzbaRecord members give string or non-nullable forms
 * of some values.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;

using VALVIVEX.Tools.XML;
using VALVIVEX.Tools.Helpers;

namespace ETrzby
{
    /// <summary>
	/// Záznam o tržbě
	/// </summary>
    [Serializable()]
	[XmlRoot("TrzbaRecord", Namespace = "", IsNullable = false)]
    public sealed class TrzbaRecord : ITrzbaRecord, INotifyPropertyChanged, IXmlSerializable
    {
        #region Properties
        /// <summary>
        /// While true, OnPropertyChanged raises nothing. BeginInit sets it and EndInit clears it,
        /// always inside a finally so an exception cannot leave events muted.
        /// </summary>
        private Boolean _initializing = false;
        
        private System.Guid _GUID;
        /// <summary>
        /// Like every property below, the setter raises PropertyChanged only when the value
        /// actually differs, so assigning the same value again is silent.
        /// </summary>
        public System.Guid GUID
        {
            get { return _GUID; }
            set
            {
                if (_GUID != value)
                {
                    _GUID = value;
                    OnPropertyChanged("GUID");
                }
            }
        }
        
        private bool _overeni;
        public bool overeni
        {
            get { return _overeni; }
            set
            {
                if (_overeni != value)
                {
                    _overeni = value;
                    OnPropertyChanged("overeni");
                }
            }
        }
        
        private string _eic_popl;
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
        
        private string _eic_poverujiciho;
        public string eic_poverujiciho
        {
            get { return _eic_poverujiciho; }
            set
            {
                if (_eic_poverujiciho != value)
                {
                    _eic_poverujiciho = value;
                    OnPropertyChanged("eic_poverujiciho");
                }
            }
        }
        
        private bool _povereni_vice_popl;
        public bool povereni_vice_popl
        {
            get { return _povereni_vice_popl; }
            set
            {
                if (povereni_vice_popl != value)
                {
                    _povereni_vice_popl = value;
                    OnPropertyChanged("povereni_vice_popl");
                }
            }
        }
        
        private int _id_jednotky;
        public int id_jednotky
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
        
        private string _id_pokl;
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
        
        private string _porad_cis;
        public string porad_cis
        {
            get { return _porad_cis; }
            set
            {
                if (_porad_cis != value)
                {
                    _porad_cis = value;
                    OnPropertyChanged("porad_cis");
                }
            }
        }
        
        /// <summary>
        /// FromOADate(0) is the OLE Automation base date. Here it serves as the "no date" marker:
        /// WriteXml omits the element when the value equals this or DateTime.MinValue, and ReadXml
        /// resets to it.
        /// </summary>
        private System.DateTime _dat_trzby = System.DateTime.FromOADate(0);
        public System.DateTime dat_trzby
        {
            get { return _dat_trzby; }
            set
            {
                if (_dat_trzby != value)
                {
                    _dat_trzby = value;
                    OnPropertyChanged("dat_trzby");
                }
            }
        }
        
        /// <summary>
        /// Always written by WriteXml, even when zero, so the element is present in every
        /// serialized record.
        /// </summary>
        private decimal _celk_trzba = 0.00M;
        public decimal celk_trzba
        {
            get { return _celk_trzba; }
            set
            {
                if (_celk_trzba != value)
                {
                    _celk_trzba = value;
                    OnPropertyChanged("celk_trzba");
                }
            }
        }

        /// <summary>
        /// Null means the amount is absent: the element is not written, and ITrzbaRecord returns
        /// null instead of a string.
        /// </summary>
        private Nullable<decimal> _urceno_cerp_zuct;
        public Nullable<decimal> urceno_cerp_zuct
        {
            get { return _urceno_cerp_zuct; }
            set
            {
                if (_urceno_cerp_zuct != value)
                {
                    _urceno_cerp_zuct = value;
                    OnPropertyChanged("urceno_cerp_zuct");
                }
            }
        }

        private Nullable<decimal> _cerp_zuct;
        public Nullable<decimal> cerp_zuct
        {
            get { return _cerp_zuct; }
            set
            {
                if (_cerp_zuct != value)
                {
                    _cerp_zuct = value;
                    OnPropertyChanged("cerp_zuct");
                }
            }
        }

        private string _pok;
        public string pok
        {
            get { return _pok; }
            set
            {
                if (_pok != value)
                {
                    _pok = value;
                    OnPropertyChanged("pok");
                }
            }
        }

        /// <summary>
        /// Nullable, unlike dat_trzby; ITrzbaRecord.dat_prij turns null into the OLE Automation
        /// base date.
        /// </summary>
        private Nullable<System.DateTime> _dat_prij;
        public Nullable<System.DateTime> dat_prij
        {
            get { return _dat_prij; }
            set
            {
                if (_dat_prij != value)
                {
                    _dat_prij = value;
                    OnPropertyChanged("dat_prij");
                }
            }
        }

        /// <summary>
        /// Uses the same OLE Automation base-date marker as dat_trzby and is omitted from XML in
        /// the same two cases.
        /// </summary>
        private System.DateTime _Created = System.DateTime.FromOADate(0);
        public System.DateTime Created
        {
            get { return _Created; }
            set
            {
                if (_Created != value)
                {
                    _Created = value;
                    OnPropertyChanged("Created");
                }
            }
        }
        
        private bool _Closed;
        public bool Closed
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
        
        private bool _Suspended;
        public bool Suspended
        {
            get { return _Suspended; }
            set
            {
                if (_Suspended != value)
                {
                    _Suspended = value;
                    OnPropertyChanged("Suspended");
                }
            }
        }

        private string _AuthUser;
        public string AuthUser
        {
            get { return _AuthUser; }
            set
            {
                if (_AuthUser != value)
                {
                    _AuthUser = value;
                    OnPropertyChanged("AuthUser");
                }
            }
        }

        private string _ClientMachineName;
        public string ClientMachineName
        {
            get { return _ClientMachineName; }
            set
            {
                if (_ClientMachineName != value)
                {
                    _ClientMachineName = value;
                    OnPropertyChanged("ClientMachineName");
                }
            }
        }

        /// <summary>
        /// Always serialized, so a false value is written out rather than implied by absence.
        /// </summary>
        private bool _UseTestPortal = false;
        public bool UseTestPortal
        {
            get { return _UseTestPortal; }
            set
            {
                if (_UseTestPortal != value)
                {
                    _UseTestPortal = value;
                    OnPropertyChanged("UseTestPortal");
                }
            }
        }
        #endregion

        #region Constructors
        public TrzbaRecord()
        {
            _initializing = false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Assigns backing fields directly, so no per-property events fire. The finally block's
        /// EndInit raises one PropertyChanged with a null name instead. A null record fails on the
        /// first read, and the flag is still cleared.
        /// </summary>
        internal void Fill(ETrzbyServerServiceReference.TrzbaRecordType record)
        {
            try
            {
                BeginInit();

                this._GUID = record.GUID;
                this._overeni = record.overeni;
                this._eic_popl = record.eic_popl;
                this._eic_poverujiciho = record.eic_poverujiciho;
                this._povereni_vice_popl = record.povereni_vice_popl;
                this._id_jednotky = record.id_jednotky;
                this._id_pokl = record.id_pokl;
                this._porad_cis = record.porad_cis;
                this._dat_trzby = record.dat_trzby;
                this._celk_trzba = record.celk_trzba;
                this._urceno_cerp_zuct = record.urceno_cerp_zuct;
                this._cerp_zuct = record.cerp_zuct;
                this._pok = record.pok;
                this._dat_prij = record.dat_prij;
                this._Created = record.Created;
                this._Closed = record.Closed;
                this._Suspended = record.Suspended;
                this._AuthUser = record.AuthUser;
                this._ClientMachineName = record.ClientMachineName;
                this._UseTestPortal = record.UseTestPortal;
            }
            finally
            {
                EndInit();
            }
        }
        /// <summary>
        /// Whitespace-only text is rejected as well as null, using ArgumentNullException in both
        /// cases; the persistor does the parsing.
        /// </summary>
        internal void FillFromXml(string xml)
        {
            if (String.IsNullOrWhiteSpace(xml))
                throw new ArgumentNullException("xml");

            GetXmlPersistor().FromXml(xml);
        }

        public string ToXml()
        {
            return GetXmlPersistor().ToXml();
        }
        /// <summary>
        /// A new persistor is created on each call, bound to this instance, so it keeps no state
        /// between calls.
        /// </summary>
        internal IXmlPersist GetXmlPersistor()
	    {
            return new XmlPersistor<TrzbaRecord>(this);
	    }
        #endregion

		#region INotifyPropertyChanged Members
        /// <summary>
        /// Keeps the event's delegate field out of binary serialization, so subscribers are not
        /// serialized together with the record.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A null propertyName, sent by EndInit, is the usual signal to bound listeners that every
        /// property may have changed.
        /// </summary>
        void OnPropertyChanged(String propertyName)
        {
            if (!_initializing && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        void BeginInit()
        {
            _initializing = true;
        }
        /// <summary>
        /// The flag is cleared before raising the event; in the reverse order, OnPropertyChanged
        /// would suppress the event.
        /// </summary>
        void EndInit()
        {
            _initializing = false;
            OnPropertyChanged(null);
        }
        #endregion

        #region IXmlSerializable Members
        System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Writes only child elements; the caller writes the enclosing root element. Optional
        /// values are left out when null, empty, false or the date marker. ReadXml resets every
        /// property before reading, so an omitted element reads back as its default.
        /// </summary>
        void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            // XmlConvert gives the hyphenated lowercase form, which is upper-cased here to match
            // ITrzbaRecord.GUID.
            writer.WriteElementString("GUID", XmlConvert.ToString(GUID).ToUpperInvariant());
            writer.WriteElementString("overeni", XmlConvert.ToString(overeni));
            if (!String.IsNullOrEmpty(eic_popl))
                writer.WriteElementString("eic_popl", eic_popl);
            if (!String.IsNullOrEmpty(eic_poverujiciho))
                writer.WriteElementString("eic_poverujiciho", eic_poverujiciho);
            // Written only when true; an absent element reads back as false.
            if (povereni_vice_popl)
                writer.WriteElementString("povereni_vice_popl", XmlConvert.ToString(true));
            writer.WriteElementString("id_jednotky", XmlConvert.ToString(id_jednotky));
            if (!String.IsNullOrEmpty(id_pokl))
                writer.WriteElementString("id_pokl", id_pokl);
            if (!String.IsNullOrEmpty(porad_cis))
                writer.WriteElementString("porad_cis", porad_cis);
            // Both MinValue and the OLE Automation base date count as "unset". Local mode writes
            // the time with the local UTC offset.
            if (dat_trzby != default(DateTime) && dat_trzby != System.DateTime.FromOADate(0))
                writer.WriteElementString("dat_trzby", XmlConvert.ToString(dat_trzby, XmlDateTimeSerializationMode.Local));
            writer.WriteElementString("celk_trzba", XmlConvert.ToString(celk_trzba));
            if (urceno_cerp_zuct.HasValue)
                writer.WriteElementString("urceno_cerp_zuct", XmlConvert.ToString(urceno_cerp_zuct.Value));
            if (cerp_zuct.HasValue)
                writer.WriteElementString("cerp_zuct", XmlConvert.ToString(cerp_zuct.Value));
            if (!String.IsNullOrEmpty(pok))
                writer.WriteElementString("pok", pok);
            if (dat_prij.HasValue)
                writer.WriteElementString("dat_prij", XmlConvert.ToString(dat_prij.Value, XmlDateTimeSerializationMode.Local));
            if (Created != default(DateTime) && Created != System.DateTime.FromOADate(0))
                writer.WriteElementString("Created", XmlConvert.ToString(Created, XmlDateTimeSerializationMode.Local));
            writer.WriteElementString("Closed", XmlConvert.ToString(Closed));
            writer.WriteElementString("Suspended", XmlConvert.ToString(Suspended));
            if (!String.IsNullOrEmpty(AuthUser))
                writer.WriteElementString("AuthUser", AuthUser);
            if (!String.IsNullOrEmpty(ClientMachineName))
                writer.WriteElementString("ClientMachineName", ClientMachineName);
            writer.WriteElementString("UseTestPortal", XmlConvert.ToString(UseTestPortal));
        }

        /// <summary>
        /// All properties are reset through their setters, with events muted, before any element is
        /// read. Elements missing from the input therefore end up at their defaults and not at
        /// values left over from an earlier load.
        /// </summary>
        void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // MoveToContent skips the declaration, whitespace and comments; anything other than an
            // element at this point is rejected.
            XmlNodeType nodeType = reader.MoveToContent();
            if (nodeType != System.Xml.XmlNodeType.Element)
                throw new System.IO.InvalidDataException(String.Format("Invalid start node type '{0}', name '{1}'.", nodeType, reader.LocalName));

            // Both values are captured before ReadStartElement moves the reader. depth is the
            // root's own depth, which the loop uses to know when it has left the record.
            Boolean wasEmpty = reader.IsEmptyElement;
            Int32 depth = reader.Depth;

            try
            {
                BeginInit();

                GUID = Guid.Empty;
                overeni = false;
                eic_popl = null;
                eic_poverujiciho = null;
                povereni_vice_popl = false;
                id_jednotky = 0;
                id_pokl = null;
                porad_cis = null;
                dat_trzby = System.DateTime.FromOADate(0);
                celk_trzba = 0.00M;
                urceno_cerp_zuct = null;
                cerp_zuct = null;
                pok = null;
                dat_prij = null;
                Created = System.DateTime.FromOADate(0);
                Closed = false;
                Suspended = false;
                AuthUser = null;
                ClientMachineName = null;
                UseTestPortal = false;

                // For an empty root such as <TrzbaRecord/>, this consumes the whole element, which
                // is why the loop and end-tag handling are skipped when wasEmpty is true.
                reader.ReadStartElement();

                if (!wasEmpty)
                {
                    // ReadElementContentAs* and Skip already leave the reader on the following
                    // node. Read is therefore called only when the current node is not an element,
                    // such as whitespace or text, or else the next sibling would be skipped. The
                    // loop stops at the root's end tag (depth back to depth) or when Read reports
                    // the end of input.
                    while (reader.Depth > depth && (reader.NodeType == XmlNodeType.Element || reader.Read()))
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.LocalName)
                            {
                                case "GUID":
                                    GUID = XmlConvert.ToGuid(reader.ReadElementContentAsString());
                                    break;
                                case "overeni":
                                    overeni = reader.ReadElementContentAsBoolean();
                                    break;
                                // Each alias pair maps an older element name to the current
                                // property: dic_popl, dic_poverujiciho, id_provoz and fik fill
                                // eic_popl, eic_poverujiciho, id_jednotky and pok. If both names
                                // are present, the one that appears later in the input wins.
                                case "dic_popl":
                                case "eic_popl":
                                    eic_popl = reader.ReadElementContentAsString();
                                    break;
                                case "dic_poverujiciho":
                                case "eic_poverujiciho":
                                    eic_poverujiciho = reader.ReadElementContentAsString();
                                    break;
                                case "povereni_vice_popl":
                                    povereni_vice_popl = reader.ReadElementContentAsBoolean();
                                    break;
                                case "id_provoz":
                                case "id_jednotky":
                                    id_jednotky = reader.ReadElementContentAsInt();
                                    break;
                                case "id_pokl":
                                    id_pokl = reader.ReadElementContentAsString();
                                    break;
                                case "porad_cis":
                                    porad_cis = reader.ReadElementContentAsString();
                                    break;
                                case "dat_trzby":
                                    dat_trzby = reader.ReadElementContentAsDateTime();
                                    break;
                                case "celk_trzba":
                                    celk_trzba = reader.ReadElementContentAsDecimal();
                                    break;
                                case "urceno_cerp_zuct":
                                    urceno_cerp_zuct = reader.ReadElementContentAsDecimal();
                                    break;
                                case "cerp_zuct":
                                    cerp_zuct = reader.ReadElementContentAsDecimal();
                                    break;
                                case "fik":
                                case "pok":
                                    pok = reader.ReadElementContentAsString();
                                    break;
                                case "dat_prij":
                                    dat_prij = reader.ReadElementContentAsDateTime();
                                    break;
                                case "Created":
                                    Created = reader.ReadElementContentAsDateTime();
                                    break;
                                case "Closed":
                                    Closed = reader.ReadElementContentAsBoolean();
                                    break;
                                case "Suspended":
                                    Suspended = reader.ReadElementContentAsBoolean();
                                    break;
                                case "AuthUser":
                                    AuthUser = reader.ReadElementContentAsString();
                                    break;
                                case "ClientMachineName":
                                    ClientMachineName = reader.ReadElementContentAsString();
                                    break;
                                case "UseTestPortal":
                                    UseTestPortal = reader.ReadElementContentAsBoolean();
                                    break;
                                // An unknown element is skipped together with its whole subtree,
                                // so extra content does not stop the read.
                                default:
                                    reader.Skip();
                                    break;
                            }
                        }
                    }
                    // Consumes the root end tag so the caller's reader continues after this
                    // record.
                    nodeType = reader.MoveToContent();
                    if (nodeType == XmlNodeType.EndElement)
                        reader.ReadEndElement();
                }
                // A record whose XML carries no GUID, or an all-zero one, gets a freshly generated
                // GUID, so every loaded record has a non-empty identifier.
                if (GUID == Guid.Empty)
                    GUID = Guid.NewGuid();
            }
            finally
            {
                EndInit();
            }
        }
        #endregion

        #region ITrzbaRecord Members
        /// <summary>
        /// XmlConvert formats numbers with invariant culture and keeps the decimal's scale, for
        /// example 1234.50M becomes "1234.50" whatever the user's locale.
        /// </summary>
        string ITrzbaRecord.GUID
        {
            get { return XmlConvert.ToString(GUID).ToUpperInvariant(); }
        }

        string ITrzbaRecord.celk_trzba
        {
            get { return System.Xml.XmlConvert.ToString(celk_trzba); }
        }

        string ITrzbaRecord.urceno_cerp_zuct
        {
            get { return ToString(urceno_cerp_zuct); }
        }

        string ITrzbaRecord.cerp_zuct
        {
            get { return ToString(cerp_zuct); }
        }

        DateTime ITrzbaRecord.dat_prij
        {
            get { return dat_prij ?? System.DateTime.FromOADate(0); }
        }

        /// <summary>
        /// Null maps to null, so an absent amount stays absent in the string form.
        /// </summary>
        private static string ToString(decimal? value)
        {
            if (!value.HasValue)
                return null;
            return System.Xml.XmlConvert.ToString(value.Value);
        }
        #endregion
    }
}
