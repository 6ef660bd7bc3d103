using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace valvivex.eNeschopenka.UI.Components {
    /// <summary>
    /// Collection of DataGridViewColumn information
    /// </summary>
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    [Serializable()]
    public class ColumnInfoCol : SortedCollection<ColumnInfoObj> {
        #region public methods
        /// <summary>Checks if paramter exists in the list already.</summary>
        /// <param name="name">The parameter to locate.</param>
        /// <returns><c>true</c> if an item with the given name exists, otherwise <c>false</c>.</returns>
        internal bool Exists(string name) {
            foreach (ColumnInfoObj item in this) {
                if (item.Name == name) {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Holder for DataGridViewColumn information
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    [ComVisible(false)]
    [Serializable()]
    public class ColumnInfoObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Internal
        /// </summary>
        private string _name;
        /// <summary>
        /// Internal
        /// </summary>
        private string _headerName;
        /// <summary>
        /// Internal
        /// </summary>
        private int _width = -1;
        /// <summary>
        /// Internal
        /// </summary>
        private bool _visible = true;
        /// <summary>
        /// Internal
        /// </summary>
        private int _displayIndex = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnInfoObj"/> class.
        /// </summary>
        public ColumnInfoObj() {
            _visible = true;
            _width = -1;
            _displayIndex = -1;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [XmlAttribute()]
        public string Name {
            get { return _name; }
            set {
                if (_name != value) {
                    _name = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the header.
        /// </summary>
        /// <value>
        /// The name of the header.
        /// </value>
        [XmlIgnore]
        public string HeaderName {
            get { return _headerName; }
            set {
                if (_headerName != value) {
                    _headerName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(HeaderName)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        [XmlAttribute()]
        [DefaultValue(-1)]
        public int Width {
            get { return _width; }
            set {
                if (_width != value) {
                    _width = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Width)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the visible.
        /// </summary>
        /// <value>
        /// The visible.
        /// </value>
        [XmlAttribute()]
        public bool Visible {
            get { return _visible; }
            set {
                if (_visible != value) {
                    _visible = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Visible)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the display index.
        /// </summary>
        /// <value>
        /// The display index.
        /// </value>
        [XmlAttribute()]
        [DefaultValue(-1)]
        public int DisplayIndex {
            get { return _displayIndex; }
            set {
                if (_displayIndex != value) {
                    _displayIndex = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayIndex)));
                }
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
            if (PropertyChanged != null) {
                PropertyChanged(this, e);
            }
        }

    }
}
