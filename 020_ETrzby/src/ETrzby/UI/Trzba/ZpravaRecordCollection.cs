/*
 * Holds ZpravaRecord items in a SortedCollection; the parameterless constructor orders them by the
 * dat_odesl property.
 */
using System;
using System.ComponentModel;
using VALVIVEX.Tools.Collections;

namespace ETrzby.UI.Trzba
{
  class ZpravaRecordCollection : SortedCollection<ZpravaRecord>
  {
    public ZpravaRecordCollection()
      : base()
    {
      Sort = "dat_odesl";
    }

    /// <summary>
    /// Registers the collection with the given container, throwing ArgumentNullException when it is
    /// null.
    /// </summary>
    public ZpravaRecordCollection(IContainer container) {
      if (container == null) {
        throw new ArgumentNullException( nameof( container ) );
      }

      container.Add( this ); // Required by Designer
    }
  }
}
