using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Skin of the bubble window.
    /// </summary>
    [ComVisible(true)]
    [Description("Skin of the bubble window.")]
    public enum BubbleSkin
    {
        /// <summary>
        /// Default skin.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Zavedení služby RSS
        /// </summary>
        RssMessage = 1,
        /// <summary>
        /// Zavedení služby e-Kontrol
        /// </summary>
        eKontrol = 2,
        /// <summary>
        /// Interní zprávy
        /// </summary>
        InternalInfo = 3,
        /// <summary>
        /// Partnerské zprávy
        /// </summary>
        PartnerMessage = 4,
        /// <summary>
        /// ClickBox
        /// </summary>
        ClickBox = 5,
        /// <summary>
        /// Red VALVIVEX News message.
        /// </summary>
        ValvivexNewsRed = 100,
        /// <summary>
        /// Green VALVIVEX News message.
        /// </summary>
        ValvivexNewsGreen = 101,
        /// <summary>
        /// Blue VALVIVEX News message.
        /// </summary>
        ValvivexNewsBlue = 102,
        /// <summary>
        /// Yellow VALVIVEX News message.
        /// </summary>
        ValvivexNewsYellow = 103
    }
}
