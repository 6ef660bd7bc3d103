using System;
using System.ComponentModel;
using VALVIVEX.Tools.Collections;

namespace ETrzby.UI.Trzba
{
  /// <summary>The sale records of the list screen (sortable, bindable).</summary>
  internal class TrzbaRecordCollection : SortedCollection<TrzbaRecord>
  {
    public TrzbaRecordCollection()
      : base()
    {
    }

    public TrzbaRecordCollection(IContainer container) {
      if (container == null) {
        throw new ArgumentNullException( nameof( container ) );
      }

      container.Add( this ); // Required by Designer
    }
  }
}
