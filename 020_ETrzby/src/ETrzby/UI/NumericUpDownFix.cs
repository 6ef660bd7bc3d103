/*
 * Makes NumericUpDown commit typed text before validation, and refills an empty box with the
 * formatted Value when focus leaves.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace ETrzby.UI
{
    public class NumericUpDownFix : NumericUpDown
    {
        protected override void OnValidating(CancelEventArgs e)
        {
            // UpdateEditText parses a pending user edit into Value, so Validating handlers see the
            // typed number.
            if (this.UserEdit)
                this.UpdateEditText();

            base.OnValidating(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // powinien jiz byt nastaven, ale pro pripad, kdy se hodnota nastavi jako value
            if (String.IsNullOrEmpty(this.Text))
                this.Text = GetNumberText(this.Value);
        }

        /// <summary>
        /// Formats like the base display: with 2 decimal places and the thousands separator on,
        /// 1234.5 becomes "1,234.50" in an English culture. Hexadecimal mode truncates to a whole
        /// number first.
        /// </summary>
        private string GetNumberText(decimal num)
        {
            string txt;

            if (this.Hexadecimal)
                txt = ((Int64)num).ToString("X", CultureInfo.InvariantCulture);
            else
                txt = num.ToString((this.ThousandsSeparator ? "N" : "F") + this.DecimalPlaces.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);

            return txt;
        }
    }
}
