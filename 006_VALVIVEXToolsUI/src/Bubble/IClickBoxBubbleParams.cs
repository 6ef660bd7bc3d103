/*
 * Declares the late-bound COM object that carries the data for one ClickBox bubble. A caller gets
 * an empty instance from CreateEmptyClickBoxBubbleParams, sets its properties and passes it to
 * ShowClickBoxBubble, or serializes it with ToXml for ShowClickBoxBubbleXml. FillFromXml restores
 * the same state from such XML.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.XML;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Reprezentuje parametre bubliny pre ClickBox.
    /// </summary>
    [ComVisible(true)]
    [Guid("F146EEFB-3761-427C-BCA9-1B97FCC1F694")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Description("Reprezentuje parametre bubliny pre ClickBox.")]
    public interface IClickBoxBubbleParams
    {
        /// <summary>
        /// celé meno pacienta
        /// </summary>
        string CeleJmenoPacienta
        {
            [Description("celé meno pacienta")]
            get;
            set;
        }

        /// <summary>
        /// číslo poistenca
        /// </summary>
        string CisloPojistence
        {
            [Description("číslo poistenca")]
            get;
            set;
        }

        /// <summary>
        /// zoznam typov správ, hodnoty oddelené CRLF
        /// </summary>
        string TypZpravy
        {
            // Holds several values in one string, separated by CRLF; for example, two types are
            // sent as "A\r\nB".
            [Description("zoznam typov správ, hodnoty oddelené CRLF")]
            get;
            set;
        }

        /// <summary>
        /// počet správ
        /// </summary>
        int PocetZprav
        {
            // Set separately; nothing in this contract derives it from the number of lines in
            // TypZpravy.
            [Description("počet správ")]
            get;
            set;
        }

        /// <summary>
        /// chybová hláška, zobrazí sa na červeno
        /// </summary>
        string ErrorMessage
        {
            // ErrorMessage is the only status text here, while the eKontrol parameters also carry
            // warning and success texts.
            [Description("chybová hláška, zobrazí sa na červeno")]
            get;
            set;
        }

        /// <summary>
        /// Uloží stav objektu do XML.
        /// Vráti XML so stavom objektu.
        /// </summary>
        [Description("Uloží stav objektu do XML. Vráti XML so stavom objektu.")]
        string ToXml();

        /// <summary>
        /// Naplní objekt z XML.
        /// </summary>
        [Description("Naplní objekt z XML.")]
        void FillFromXml([Description("XML s uloženým stavom objektu.")] string xml);

        /// <summary>
        /// Vráti XML perzistor
        /// </summary>
        [Description("Vráti XML perzistor")]
        IXmlPersist GetXmlPersistor();
    }
}
