/*
 * Binding component typed for CertificateDescriptorType; it declares no members, so all of its
 * behaviour comes from its generic base.
 */
using System.Windows.Forms;

using VALVIVEX.Tools.Binding;
using VALVIVEX.Tools.UI.Common;

using ETrzby.ETrzbyServerServiceReference;

namespace ETrzby.UI
{
    internal class CertificateDescriptorCmp : BindableComponent<CertificateDescriptorType>
    {
    }
}
