/*
 * Keeps certificate wrappers sorted by Subject and adds FindIndex, a linear scan returning the
 * position of the first item the predicate accepts, or -1 when none does, including for an empty
 * list.
 */
using System;

namespace VALVIVEX.Tools.UI.Certificates
{
    using VALVIVEX.Tools.Collections;

    class CertificateDescriptorWrapperCollection : SortedCollection<CertificateDescriptorWrapper>
    {
        public CertificateDescriptorWrapperCollection()
        {
            Sort = "Subject";
        }

        public int FindIndex(Predicate<CertificateDescriptorWrapper> predicate)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (predicate(this[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
