/*
 * Declares the late-bound COM object holding module configuration that the end user does not set:
 * a scaling factor and identifying data about the user, the facility and the host product. A host
 * gets it empty from CreateEmptyInitParams, fills it and passes it to Init. It can also be
 * serialized with ToXml, and FillFromXml reads such XML back.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.XML;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Obsahuje konfiguráciu modulu, ktorú nenastavuje používateľ.
    /// </summary>
    [ComVisible(true)]
    [Guid("C6CF6B39-3D11-4D23-B722-54521E28309A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Description("Obsahuje konfiguráciu modulu, ktorú nenastavuje používateľ.")]
    public interface IInitParams
    {
        /// <summary>
        /// Škálovací faktor pre formuláre modulu.
        /// Ak sa nezadá, použije sa default hodnota 100.
        /// Povolené hodnoty od 60 do 160.
        /// </summary>
        int FormScalingFactor
        {
            // Uses the same percentage rule as the bubble component's FormScalingFactor. An unset
            // value falls back to 100, and 80 shows the forms at four fifths of their normal size.
            [Description("Škálovací faktor pre formuláre modulu. Ak sa nezadá, použije sa default hodnota 100. Povolené hodnoty od 60 do 160.")]
            get;
            set;
        }

        /// <summary>
        /// Ľudsky čitateľné meno používateľa (lekára).
        /// Pre potreby odoslania v kritickej výnimke.
        /// </summary>
        string EmployeeName
        {
            // This and the identifying properties below are free strings; nothing in the interface
            // checks their format.
            [Description("Ľudsky čitateľné meno používateľa (lekára), napríklad MUDr. Peter Vzorový. Pre potreby odoslania v kritickej výnimke.")]
            get;
            set;
        }

        /// <summary>
        /// E-mail používateľa (lekára).
        /// Pre potreby odoslania v kritickej výnimke.
        /// </summary>
        string EmployeeEmail
        {
            // Typed as a plain string rather than a mail-address type, so the interface accepts
            // any text.
            [Description("E-mail používateľa (lekára), napríklad lekar@ambulancia.example. Pre potreby odoslania v kritickej výnimke.")]
            get;
            set;
        }

        /// <summary>
        /// IČZ zariadenia.
        /// Pre potreby odoslania v kritickej výnimke.
        /// </summary>
        string HcpCode
        {
            // Kept as text, like the other identifiers in this object.
            [Description("IČZ zariadenia. Pre potreby odoslania v kritickej výnimke.")]
            get;
            set;
        }

        /// <summary>
        /// Sériové číslo licencie AIS.
        /// Pre potreby odoslania v kritickej výnimke.
        /// </summary>
        string LicenceSerial
        {
            // Typed as a plain string, so any serial format passes through the interface.
            [Description("Sériové číslo licencie AIS. Pre potreby odoslania v kritickej výnimke.")]
            get;
            set;
        }

        /// <summary>
        /// Názov AIS, napríklad GALNOBEX, AMICUS.
        /// Pre potreby odoslania v kritickej výnimke.
        /// </summary>
        string ProductName
        {
            // The declared examples show that this is a product name, not the name of this module.
            [Description("Názov AIS, napríklad GALNOBEX, AMICUS. Pre potreby odoslania v kritickej výnimke.")]
            get;
            set;
        }

        /// <summary>
        /// Verzia AIS.
        /// Pre potreby odoslania v kritickej výnimke.
        /// </summary>
        string ProductVersion
        {
            // Declared as a string rather than a version type, so the interface does not parse or
            // compare it.
            [Description("Verzia AIS. Pre potreby odoslania v kritickej výnimke.")]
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
