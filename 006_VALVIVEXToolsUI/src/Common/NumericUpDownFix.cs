/*
 * Keeps the spin box text in step with Value: a pending typed edit is committed before validation,
 * and if the box is empty when focus leaves, the current Value is written back as text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

namespace VALVIVEX.Tools.UI.Common
{
    public class NumericUpDownFix : NumericUpDown
    {
        protected override void OnValidating(CancelEventArgs e)
        {
            if (UserEdit)
                UpdateEditText();
            base.OnValidating(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (string.IsNullOrEmpty(Text))
                Text = GetNumberText(Value);
        }

        private string GetNumberText(decimal num)
        {
            string formattedNumber;

            if (Hexadecimal)
            {
                formattedNumber = ((long)num).ToString("X", CultureInfo.InvariantCulture);
            }
            else
            {
                // Example: DecimalPlaces 2 with ThousandsSeparator builds the format "N2", so
                // 1234.5 shows as 1,234.50 in an English culture; in hexadecimal mode the value is
                // truncated to long, so 255 gives FF.
                formattedNumber = num.ToString(
                    (ThousandsSeparator ? "N" : "F") + DecimalPlaces.ToString(CultureInfo.InvariantCulture),
                    CultureInfo.CurrentCulture);
            }

            return formattedNumber;
        }
    }
}
