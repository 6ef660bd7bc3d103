/*
 * Declares the late-bound COM list of registrations. Callers append items with Add, passing the
 * four field values rather than a built item. They read items back by index, using Count, and
 * empty the list with Clear.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using VALVIVEX.Tools.Exceptions;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Reprezentuje zoznam registrácií pacienta ku PZS pre rôzne odbornosti.
    /// </summary>
    [ComVisible(true)]
    [Guid("F37B49E1-7DD3-46F2-BB37-941497206AD1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Description("Reprezentuje zoznam registrácií pacienta ku PZS pre rôzne odbornosti.")]
    public interface IPolozkaOdbornostiCollection
    {
        /// <summary>
        /// Gets the item at the given index.
        /// </summary>
        /// <param name="index">Index of the item.</param>
        /// <returns>Item at the given index.</returns>
        IPolozkaOdbornosti this[int index] { get; }

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        int Count
        {
            // Read-only; through this interface the list changes only by Add and Clear, so Count
            // moves only with those calls.
            [Description("Gets the number of elements contained in the collection.")]
            get;
        }

        /// <summary>
        /// Adds a new element to the collection.
        /// </summary>
        void Add(string newKodOdb, string newIcp, string newNazevIcp, DateTime newDatumReg);

        /// <summary>
        /// Removes all items from the list.
        /// </summary>
        void Clear();
    }
}
