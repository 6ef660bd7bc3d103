/*
 * Sortable bindable list of ISeznamGridRecord items that adds no behaviour of its own.
 */
using valvivex.eNeschopenka.UI.Components;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.UI.Forms
{
  [ComVisible(false)]
  class DsNeschopenka : SortedCollection<ISeznamGridRecord>
  {
    public DsNeschopenka() : base() { }
  }
}
