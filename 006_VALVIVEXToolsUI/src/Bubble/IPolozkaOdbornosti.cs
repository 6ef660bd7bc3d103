/*
 * Declares the late-bound COM record for one registration of a patient with a workplace for one
 * specialty. Items of this type are read from IPolozkaOdbornostiCollection, which
 * IEKontrolBubbleParams exposes through Registrace.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using VALVIVEX.Tools.Exceptions;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Reprezentuje záznam registrácie pacienta ku PZS pre konkrétnu odbornosť.
    /// </summary>
    [ComVisible(true)]
    [Guid("DA5DF142-BB7D-4E0B-8412-CF5F292D3EE3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Description("Reprezentuje záznam registrácie pacienta ku PZS pre konkrétnu odbornosť.")]
    public interface IPolozkaOdbornosti
    {
        /// <summary>
        /// Kód zmluvnej odbornosti pracoviska, napr. '014'
        /// </summary>
        string KodOdb
        {
            // Declared as a string, so codes such as '014' keep their leading zero.
            [Description("Kód zmluvnej odbornosti pracoviska, napr. '014'")]
            get;
            set;
        }

        /// <summary>
        /// Identifikačné číslo pracoviska, u ktorého je pacient registrovaný pre túto odbornosť
        /// </summary>
        string ICP
        {
            // Like KodOdb, this is plain text, and the interface does not check it.
            [Description("Identifikačné číslo pracoviska, u ktorého je pacient registrovaný pre túto odbornosť")]
            get;
            set;
        }

        /// <summary>
        /// Názov pracoviska (príp. zdravotníckeho zariadenia)
        /// </summary>
        string NazevICP
        {
            [Description("Názov pracoviska (príp. zdravotníckeho zariadenia)")]
            get;
            set;
        }

        /// <summary>
        /// Dátum registrácie pacienta u pracoviska
        /// </summary>
        DateTime DatumRegistrace
        {
            // A DateTime, which COM clients see as an automation DATE value.
            [Description("Dátum registrácie pacienta u pracoviska")]
            get;
            set;
        }

    }
}
