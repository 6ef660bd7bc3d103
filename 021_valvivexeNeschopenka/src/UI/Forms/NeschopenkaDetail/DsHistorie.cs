/*
 * Binding collection of history rows, used as the detail grid's data source.
 */
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.UI.Components;

namespace valvivex.eNeschopenka.UI.Forms.NeschopenkaDetail
{
    [ComVisible(false)]
    internal class DsHistorie : SortedCollection<IHistorieGridRecord>
    {
    }
}
