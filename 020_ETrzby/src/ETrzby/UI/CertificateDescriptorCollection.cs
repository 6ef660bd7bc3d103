using System;
using VALVIVEX.Tools.Collections;
using ETrzby.ETrzbyServerServiceReference;

namespace ETrzby.UI
{
  /// <summary>The server certificates shown by <see cref="SelectServerCertificateForm"/> (sortable, bindable).</summary>
  internal class CertificateDescriptorCollection : SortedCollection<CertificateDescriptorType>
  {
    public int FindIndex(Predicate<CertificateDescriptorType> match)
    {
      for (int i = 0; i < Count; i++)
        if (match(this[i]))
          return i;
      return -1;
    }
  }
}
