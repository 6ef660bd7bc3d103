/*
 * Declares the late-bound COM object with the data for one eKontrol bubble: patient and insurance
 * identifiers, the patient's registrations, and up to three status texts. It is created empty by
 * CreateEmptyEKontrolBubbleParams, filled, and passed to ShowEKontrolBubble. It can instead be
 * turned into XML with ToXml for ShowEKontrolBubbleXml, and FillFromXml reads that XML back.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.XML;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Reprezentuje parametre bubliny pre eKontrol.
    /// </summary>
    [ComVisible(true)]
    [Guid("E7830202-B030-43BA-9289-732708512136")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Description("Reprezentuje parametre bubliny pre eKontrol.")]
    public interface IEKontrolBubbleParams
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
        /// kód zdravotnej poisťovne
        /// </summary>
        string KodPojistovny
        {
            // Kept as a string like the other identifiers, so the code passes through as text.
            [Description("kód zdravotnej poisťovne")]
            get;
            set;
        }

        /// <summary>
        /// druh poistenia, '1', '2', '3', '4'
        /// </summary>
        string DruhPojisteni
        {
            // Declared as a string, not a number, so a client sends for example "2" rather than 2.
            [Description("druh poistenia, '1', '2', '3', '4'")]
            get;
            set;
        }

        /// <summary>
        /// Vráti zoznam registrácií pacienta k pracoviskám podľa odborností.
        /// </summary>
        IPolozkaOdbornostiCollection Registrace
        {
            // There is no setter: the collection belongs to this object, and callers fill it
            // through its Add and Clear methods instead of replacing it.
            [Description("Vráti zoznam registrácií pacienta k pracoviskám podľa odborností.")]
            get;
        }

        /// <summary>
        /// chybová hláška, zobrazí sa na červeno
        /// </summary>
        string ErrorMessage
        {
            // The error, warning and success texts are three independent properties rather than
            // one message with a level, so a single bubble can carry all three at once.
            [Description("chybová hláška, zobrazí sa na červeno")]
            get;
            set;
        }

        /// <summary>
        /// chybová hláška, zobrazí sa na žlto
        /// </summary>
        string WarningMessage
        {
            [Description("chybová hláška, zobrazí sa na žlto")]
            get;
            set;
        }

        /// <summary>
        /// hláška o úspechu, zobrazí sa na zeleno
        /// </summary>
        string SuccessMessage
        {
            [Description("hláška o úspechu, zobrazí sa na zeleno")]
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
        /// Vráti XML perzistor.
        /// </summary>
        [Description("Vráti XML perzistor")]
        IXmlPersist GetXmlPersistor();
    }
}
