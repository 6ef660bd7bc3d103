/*
 * The "Common" group of the module's defaults; each value is the configured one, else the built-in one.
 */
using System;
using System.Globalization;

namespace ETrzby.Configuration
{
    internal sealed class CommonDefaults
    {
        private readonly Func<string, string> _read;

        internal CommonDefaults(Func<string, string> read)
        {
            _read = read;
        }

        private bool GetBool(string name, bool builtIn)
        {
            string value = _read(name);
            return string.IsNullOrWhiteSpace(value) ? builtIn : bool.Parse(value);
        }

        public bool AutoResolveExceptions => GetBool(nameof(AutoResolveExceptions), true);

        public bool BypassServerCertificateValidation => GetBool(nameof(BypassServerCertificateValidation), false);

        public bool EnableVisualStyles => GetBool(nameof(EnableVisualStyles), true);

        public bool UseCompatibleTextRendering => GetBool(nameof(UseCompatibleTextRendering), false);

        /// <summary>The port of the eTrzby web service on the server.</summary>
        public int ServerPort
        {
            get
            {
                string value = _read(nameof(ServerPort));
                return string.IsNullOrWhiteSpace(value) ? 12397 : int.Parse(value, CultureInfo.InvariantCulture);
            }
        }

        public int CertExpirationWarningDaysBefore
        {
            get
            {
                string value = _read(nameof(CertExpirationWarningDaysBefore));
                return string.IsNullOrWhiteSpace(value) ? 30 : int.Parse(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
