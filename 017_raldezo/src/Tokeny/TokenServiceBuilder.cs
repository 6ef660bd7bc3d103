/*
 * Creates a TokenService for a ClientRaw unless the "token" app setting is exactly "0", in which
 * case Build returns null; a missing setting still creates one.
 */
using valvivex.lib.Token;
using System.Configuration;

namespace raldezo.Tokeny
{
	internal class TokenServiceBuilder
	{
		private ClientRaw core { get; set; }

		private ITokenServiceClient tokenService { get; set; }

		public TokenServiceBuilder(ClientRaw core)
		{
			this.core = core;
			string token = ConfigurationManager.AppSettings["token"];
			if (!"0".Equals(token))
				tokenService = new TokenService(core);
		}

		public ITokenServiceClient Build()
		{
			return tokenService;
		}
	}
}
