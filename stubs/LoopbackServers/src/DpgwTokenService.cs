// Stands in for the application server's DPGW token endpoint that 013 (Galnobex.Tools.ComStarter.GetTokenTextDPGW)
// calls over HTTPS: POST /ncc/dpgw/token with a JSON object of the caller's parameters and Basic authorization.
// It answers {"token":{...}} (one root member: 013 turns the answer into XML without a root of its own) holding
// a JWT (HS256 with a key made at start) whose claims are the parameters sent, plus jti, iat and exp;
// it refuses a request without Basic authorization (401) and one that names no parameter (400).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LoopbackServers
{
    public class DpgwTokenService : HttpsLoopbackService
    {
        public override string Name => "dpgw";
        public override int DefaultPort => 18441;

        readonly byte[] key = Guid.NewGuid().ToByteArray();

        protected override Response Handle(Request request)
        {
            if (request.Path != "/ncc/dpgw/token")
                return Error(404, "Not found: " + request.Path);
            if (request.Method != "POST")
                return Error(405, "Method not allowed");
            if (!request.Headers.TryGetValue("Authorization", out var authorization) || !authorization.StartsWith("Basic", StringComparison.Ordinal))
                return Error(401, "Unauthorized");
            var parameters = ParseFlatObject(request.Body);
            if (parameters == null || parameters.Count == 0)
                return Error(400, "No token parameters were sent.");

            string jti = Guid.NewGuid().ToString();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string claims = "{" + string.Join(",", parameters.Select(p => Json(p.Key) + ":" + Json(p.Value)))
                + ",\"jti\":" + Json(jti) + ",\"iat\":" + now + ",\"exp\":" + (now + 300) + "}";
            string unsigned = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(claims));
            string token;
            using (var hmac = new HMACSHA256(key))
                token = unsigned + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(unsigned)));
            return new Response
            {
                Body = "{\"token\":{\"access_token\":" + Json(token) + ",\"token_type\":\"Bearer\",\"expires_in\":300,\"jti\":" + Json(jti) + "}}"
            };
        }

        static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        static Response Error(int status, string message) =>
            new Response { Status = status, Body = "{\"errorMessage\":" + Json(message) + "}" };
    }
}
