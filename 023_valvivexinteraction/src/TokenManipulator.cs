using System;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json.Linq;
using valvivex.interaction.logger;

namespace valvivex.interaction
{
    /// <summary>
    /// Přístupový token pro server interakcí: token ze vstupu, jinak token hostitele (ComStarter.Token,
    /// ze služby tokenů, kterou předá SetTokenService). Token je JWT; jeho identifikátor (claim "jti")
    /// se posílá s ním.
    /// </summary>
    [ComVisible(false)]
    internal static class TokenManipulator
    {
        internal static string Token(string token, int contractId, out string jti, string state)
        {
            Logger.Method(new LoggerParams("contractId", contractId), new LoggerParams("state", state));
            jti = null;
            if (Tool.IsNullOrEmpty(token))
            {
                token = ComStarter.Token;
            }
            if (Tool.IsNullOrEmpty(token))
            {
                return token;
            }
            token = token.Trim();
            string[] parts = token.Split('.');
            if (parts.Length == 3)
            {
                try
                {
                    string payload = parts[1].Replace('-', '+').Replace('_', '/');
                    payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                    JObject claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
                    jti = claims.Value<string>("jti");
                }
                catch (Exception exc)
                {
                    Logger.Exception(exc, false);
                }
            }
            Logger.Result(new LoggerParams("jti", jti));
            return token;
        }
    }
}
