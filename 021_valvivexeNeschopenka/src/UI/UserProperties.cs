/*
 * Plain mutable holder of a user's ids, name, and the filter and sort choices kept separately for
 * the Fronta and Sklad lists; every field starts at zero, empty, Vse or None.
 */
using System.Windows.Forms;
using valvivex.eNeschopenka.UI.Components;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.UI {
  [ComVisible(false)]
  class UserProperties {
    #region Public fields

    internal int Icpe = 0;
    internal int UserId = 0;
    internal int PacientId = 0;

    internal string UserJmeno = "";

    internal RdbFilter RdbFilterFronta = RdbFilter.Vse;
    internal RdbFilter RdbFilterSklad = RdbFilter.Vse;

    /// <summary>
    /// Grid.Sort treats any order other than Descending, None included, as ascending, and ignores
    /// an empty column name, sorting by its default column instead.
    /// </summary>
    internal SortOrder SortColumnOrderFronta = SortOrder.None;
    internal SortOrder SortColumnOrderSklad = SortOrder.None;

    internal string SortColumnNameFronta = "";
    internal string SortColumnNameSklad = "";
    #endregion
  }

}
