using System;

namespace ETrzby
{
    /// <summary>
    /// The client certificate to SAT rule status of ExML sender.
    /// </summary>
    public sealed class CertificateRuleStatus : ICertificateRuleStatus
    {
        internal CertificateRuleStatus(ETrzbyServerServiceReference.CertificateRuleStatusType status)
        {
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            this.RuleExists = status.RuleExists;
            this.CertificateExists = status.CertificateExists;
            this.CertificateHasPrivateKey = status.CertificateHasPrivateKey;
            this.CertificateNotAfter = status.CertificateNotAfter;
        }

        /// <summary>
        /// Is there set client certificate to SAT rule for ExML sender.
        /// </summary>
        public bool RuleExists { get; }

        /// <summary>
        /// Does client certificate exist.
        /// </summary>
        public bool CertificateExists { get; }

        /// <summary>
        /// Does client certificate contain private key.
        /// </summary>
        public bool CertificateHasPrivateKey { get; }

        /// <summary>
        /// NotAfter date of client certificate (certificate expiration date).
        /// </summary>
        public DateTime? CertificateNotAfter { get; }

        DateTime ICertificateRuleStatus.CertificateNotAfter => 
            this.CertificateNotAfter ?? DateTime.FromOADate(0);

        bool ICertificateRuleStatus.CertificateNotAfterSpecified => 
            this.CertificateNotAfter.HasValue;
    }
}
