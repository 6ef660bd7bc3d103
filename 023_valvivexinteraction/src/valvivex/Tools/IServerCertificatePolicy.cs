/*
 * Declares a policy, hidden from COM, for judging server certificates. It offers a switch that
 * ignores certificate errors on every connection the policy governs, a way to add trusted
 * certificate thumbprints, and the last server certificate the policy examined.
 */
using System;
using System.ComponentModel;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using valvivex.interaction.logger;

namespace valvivex.Tools
{
	[ComVisible(false)]
	[Guid("54A1A568-7CA5-4DBA-AA5A-A0861D8D8A38")]
	[Description("Politika pre posudzovanie dôveryhodnosti certifikátov.")]
	public interface IServerCertificatePolicy
	{
		[Description("Ak sa nastaví na true, budú sa ignorovať všetky chyby certifikátov servera pre všetky spojenia, riadené touto politikou.")]
		bool BypassCertificateValidation { get; set; }

		[Description("Pridá odtlačok certifikátu medzi dôveryhodné certifikáty.")]
		void AddTrustedCertThumbprint(string thumbprint);

		[Description("Vráti posledný certifikát servera posudzovaný pomocou tejto politiky.")]
		X509Certificate LastServerCertificate { get; }
	}
}
