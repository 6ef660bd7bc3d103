/*
 * Describes one column's saved layout: name, visibility, width and display position; header text
 * is carried for display only. Every setter raises PropertyChanged only when the value really
 * changes, so bound views refresh without redundant notifications. -1 for Width and DisplayIndex
 * means "not set"; DefaultValue(-1) marks it as the default, and ApplyColumnInfo leaves the column
 * unchanged for it.
 */
using System;
using System.ComponentModel;
using VALVIVEX.Tools.Helpers;
using System.Xml.Serialization;

namespace ETrzby.UI.GridSupport
{
	[Serializable]
	public class ColumnInfoObj : INotifyPropertyChanged
	{
		public ColumnInfoObj() { _visible = true; _width = -1; _displayIndex = -1; }

        private string _name;
        // not persisted, Name is saved instead

        private string _headerName;

		/// <summary>
		/// Name is the key ApplyColumnInfo uses to find the grid column.
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get { return _name; }
			set
			{
				if (_name != value)
				{
					_name = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Name"));
				}
			}
		}

        /// <summary>
        /// XmlIgnore keeps the header text out of the XML; it is refilled from the grid each time
        /// GetColumnInfo runs.
        /// </summary>
        [XmlIgnore]
        public string HeaderName
        {
            get { return _headerName; }
            set
            {
                if (_headerName != value)
                {
                    _headerName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("HeaderName"));
                }
            }
        }

		private int _width = -1;

		[XmlAttribute]
		[DefaultValue(-1)]
		public int Width
		{
			get { return _width; }
			set
			{
				if (_width != value)
				{
					_width = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Width"));
				}
			}
		}

		private bool _visible = true;

		[XmlAttribute]
		public bool Visible
		{
			get { return _visible; }
			set
			{
				if (_visible != value)
				{
					_visible = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Visible"));
				}
			}
		}

		private int _displayIndex = -1;

		[XmlAttribute]
		[DefaultValue(-1)]
		public int DisplayIndex
		{
			get { return _displayIndex; }
			set
			{
				if (_displayIndex != value)
				{
					_displayIndex = value;
					OnPropertyChanged(new PropertyChangedEventArgs("DisplayIndex"));
				}
			}
		}

		#region INotifyPropertyChanged Members

		/// <summary>
		/// The field target keeps the subscribed handlers out of binary serialization of this
		/// [Serializable] type.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null) PropertyChanged(this, e);
		}

		#endregion
	}
}
