using VALVIVEX.Tools.Collections;

namespace VALVIVEX.Tools.Certificates
{
    /// <summary>
    /// A sortable, bindable list of certificates (e.g. of one store, for a selection dialog).
    /// </summary>
    public class CertificateCollection : SortedCollection<Certificate>
    {
    }
}
