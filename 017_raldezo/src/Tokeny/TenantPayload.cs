/*
 * Plain data holder with tenant and corporate account identifiers and untyped lists of marketing
 * attributes and modules; it has no behaviour of its own.
 */
using System.Collections.Generic;

namespace raldezo.Tokeny
{
    internal class TenantPayload
    {
        public string tenantSapId { get; set; }
        public string corporateAccountSapId { get; set; }
        public List<object> marketingAttributes { get; set; }
        public List<object> modules { get; set; }
    }
}
