using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Color of the VALVIVEX News message bubble window.
    /// </summary>
    [ComVisible(true)]
    [Description("Color of the VALVIVEX News message bubble window.")]
    public enum ValvivexNewsColor
    {
        /// <summary>
        /// Red color.
        /// </summary>
        Red,
        /// <summary>
        /// Green color.
        /// </summary>
        Green,
        /// <summary>
        /// Blue color.
        /// </summary>
        Blue,
        /// <summary>
        /// Yellow color.
        /// </summary>
        Yellow
    }
}
