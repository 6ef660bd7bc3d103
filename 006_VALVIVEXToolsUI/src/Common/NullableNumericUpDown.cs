/*
 * Numeric box whose Value can be null, shown as empty text. _value mirrors the base value, except
 * that empty text makes it null while the base resets to Minimum under _settingNull, which stops
 * OnValueChanged copying Minimum back and suppresses the nested TextChanged events.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Common {
	public class NullableNumericUpDown : NumericUpDown {
		private decimal? _value;
		private bool _settingNull;

		public NullableNumericUpDown() {
			Value = null;
		}

		[Bindable( true ), Category( "Appearance" ), DefaultValue( null )]
		public new decimal? Value {
			get {
				return _value;
			}
			set {
				if( value == null ) {
					Text = string.Empty;
				}
				else {
					base.Value = value.Value;
					if( _value == null ) {
						_value = value.Value;
						Text = Hexadecimal
							? ( (long)value.Value ).ToString( "X", CultureInfo.CurrentCulture )
							: value.Value.ToString( ( ThousandsSeparator ? "N" : "F" ) + DecimalPlaces.ToString( CultureInfo.CurrentCulture ), CultureInfo.CurrentCulture );
					}
				}
			}
		}

		protected override void UpdateEditText() {
			base.UpdateEditText();

			if( !_settingNull && _value == null && !string.IsNullOrEmpty( Text ) ) {
				_value = base.Value;
			}
		}

		protected override void OnValueChanged( EventArgs e ) {
			base.OnValueChanged( e );

			if( !_settingNull ) {
				_value = base.Value;
			}
		}

		protected override void OnTextChanged( EventArgs e ) {
			if( !_settingNull ) {
				if( string.IsNullOrEmpty( Text ) ) {
					try {
						_settingNull = true;
						_value = null;
						base.Value = Minimum;
						// Assigning base.Value rewrites the text, so it is cleared again.
						Text = string.Empty;
					}
					finally {
						_settingNull = false;
					}
				}

				base.OnTextChanged( e );
			}
		}
	}
}
