/*
 * The patient's registrations (see IPolozkaOdbornostiCollection), in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VALVIVEX.Tools.UI.Bubble
{
    [ComVisible(true)]
    [Guid("6C2F3D4E-8B55-4A1C-8D2E-3F4A5B6C7D03")]
    [ClassInterface(ClassInterfaceType.None)]
    [Description("Reprezentuje zoznam registrácií pacienta ku PZS pre rôzne odbornosti.")]
    public class PolozkaOdbornostiCollection : IPolozkaOdbornostiCollection
    {
        internal readonly List<PolozkaOdbornosti> Items = new List<PolozkaOdbornosti>();

        public IPolozkaOdbornosti this[int index] => Items[index];

        public int Count => Items.Count;

        public void Add(string newKodOdb, string newIcp, string newNazevIcp, DateTime newDatumReg)
        {
            Items.Add(new PolozkaOdbornosti { KodOdb = newKodOdb, ICP = newIcp, NazevICP = newNazevIcp, DatumRegistrace = newDatumReg });
        }

        public void Clear() => Items.Clear();
    }
}
