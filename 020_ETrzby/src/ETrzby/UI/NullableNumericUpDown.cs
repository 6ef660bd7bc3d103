/*
 * Extends NumericUpDown with a nullable Value, where null is shown as an empty box. The nullable
 * value lives in _value beside the base decimal. _settingNull marks the stretch during which the
 * base is reset to Minimum for an empty text, so ValueChanged and nested TextChanged calls do not
 * overwrite the null.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ETrzby.UI
{
    //
    // The fix added NullableNumericUpDown.Value property proper handling of the empty value
    // 

    public class NullableNumericUpDown : NumericUpDown
    {
        private decimal? _value;

        /// <summary>
        /// True only inside the try block of OnTextChanged, while the base value is reset for an
        /// empty text.
        /// </summary>
        private bool _settingNull = false;

        //
        // constructor
        //

        public NullableNumericUpDown()
        {
            // sets default value and initializes Text property
            this.Value = null;  // fires set property below
        }

        //
        // properties
        //

        [Bindable(true), DefaultValue(null), Category("Appearance")]
        public new decimal? Value
        {
            get { return _value; }
            set
            {
                // Null only clears Text; OnTextChanged then records the null and resets the base
                // value.
                if (value == null)
                    this.Text = string.Empty;
                else
                {
                    base.Value = value.Value;
                    // If the base already held this number, no ValueChanged fires, so leaving null
                    // is recorded here and the text is redrawn. An example is setting Value to
                    // Minimum right after null.
                    if (_value == null && !_settingNull)
                    {
                        _value = value.Value;
                        UpdateEditText();
                    }
                }
            }
        }

        //
        // events
        //

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);

            if (!_settingNull)
                _value = base.Value;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!_settingNull)
            {
                // base code is source of empty string which is invalid after assignment
                if (String.IsNullOrEmpty(this.Text))
                {
                    try
                    {
                        _settingNull = true;
                        _value = null;
                        // Inside the flag, this assignment only sets base.Value. The text is
                        // cleared again afterwards because the base may have re-formatted it.
                        this.Value = this.Minimum;
                        this.Text = string.Empty;
                    }
                    finally
                    {
                        _settingNull = false;
                    }
                }

                // Nested text changes made while the flag is set skip this call, so only the outer
                // change raises TextChanged.
                base.OnTextChanged(e);
            }
        }
    }
}
