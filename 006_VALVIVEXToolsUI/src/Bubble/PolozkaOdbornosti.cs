/*
 * One registration of the patient with a workplace for one specialty (see IPolozkaOdbornosti).
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VALVIVEX.Tools.UI.Bubble
{
    [ComVisible(true)]
    [Guid("5B1E2C3D-7A44-4F0B-9C1D-2E3F4A5B6C02")]
    [ClassInterface(ClassInterfaceType.None)]
    [Description("Reprezentuje záznam registrácie pacienta ku PZS pre konkrétnu odbornosť.")]
    public class PolozkaOdbornosti : IPolozkaOdbornosti
    {
        public string KodOdb { get; set; }

        public string ICP { get; set; }

        public string NazevICP { get; set; }

        public DateTime DatumRegistrace { get; set; }
    }
}
