using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// Converts window geometry and simple values to culture-independent strings (e.g. for user
    /// preferences) and back. Each ToXxx parse reverses the matching ToString.
    /// </summary>
    public static class ConversionHelper
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private const char Separator = ';';

        /// <summary>Rectangle as "x;y;width;height".</summary>
        public static string ToString(Rectangle value)
        {
            return string.Join(Separator.ToString(),
                value.X.ToString(Invariant), value.Y.ToString(Invariant),
                value.Width.ToString(Invariant), value.Height.ToString(Invariant));
        }

        public static Rectangle ToRectangle(string value)
        {
            int[] parts = Split(value, 4, s => int.Parse(s, NumberStyles.Integer, Invariant));
            return new Rectangle(parts[0], parts[1], parts[2], parts[3]);
        }

        /// <summary>SizeF as "width;height".</summary>
        public static string ToString(SizeF value)
        {
            return value.Width.ToString("R", Invariant) + Separator + value.Height.ToString("R", Invariant);
        }

        public static SizeF ToSizeF(string value)
        {
            float[] parts = Split(value, 2, s => float.Parse(s, NumberStyles.Float, Invariant));
            return new SizeF(parts[0], parts[1]);
        }

        /// <summary>FormWindowState by its name, e.g. "Maximized".</summary>
        public static string ToString(FormWindowState value)
        {
            return value.ToString();
        }

        public static FormWindowState ToFormWindowState(string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            FormWindowState result = (FormWindowState)Enum.Parse(typeof(FormWindowState), value.Trim(), true);
            if (!Enum.IsDefined(typeof(FormWindowState), result))
                throw new FormatException(string.Format("Invalid window state '{0}'.", value));
            return result;
        }

        /// <summary>Boolean as "True" or "False".</summary>
        public static string ToString(bool value)
        {
            return value.ToString(Invariant);
        }

        public static bool ToBoolean(string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            return bool.Parse(value.Trim());
        }

        private static T[] Split<T>(string value, int count, Func<string, T> parse)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            string[] parts = value.Split(Separator);
            if (parts.Length != count)
                throw new FormatException(string.Format("'{0}' does not have {1} parts separated by '{2}'.", value, count, Separator));
            T[] result = new T[count];
            for (int i = 0; i < count; i++)
                result[i] = parse(parts[i].Trim());
            return result;
        }
    }
}
