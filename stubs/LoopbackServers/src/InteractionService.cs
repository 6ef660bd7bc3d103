// Stands in for the online drug-interaction REST service that 023 (valvivex.interaction) calls over HTTPS:
// POST <base>/api/highestInteraction with a JSON array of drug codes, and GET <base>/ (test and ping), where
// <base> is /di/ (023's custom contract, LioServerId=0) or /sukl/di/ (the contracts through the application server).
// There is no interaction database here: the severity of each pair of codes is worked out from the codes
// themselves (sum of their characters modulo 4: 0 none, 1 minor, 2 moderate, 3 severe), and the answer names
// the highest pair. It checks what the real service checks: the client's Basic credentials or a bearer token,
// and a token sent with its jti (the jti must match the token's claim and the token must not have expired).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LoopbackServers
{
    public class InteractionService : HttpsLoopbackService
    {
        public override string Name => "interaction";
        public override int DefaultPort => 18440;

        static readonly string[] Severities = { "none", "minor", "moderate", "severe" };
        const string Credentials = "ais_client:PASSWORD_PLACEHOLDER";

        protected override Response Handle(Request request)
        {
            string rest = null;
            foreach (var prefix in new[] { "/di/", "/sukl/di/" })
                if (request.Path.StartsWith(prefix, StringComparison.Ordinal))
                    rest = request.Path.Substring(prefix.Length);
            if (rest == null)
                return Error(404, "Not found: " + request.Path);

            string refused = Authorize(request);
            if (refused != null)
                return Error(401, refused);

            if (rest == "")
                return request.Method == "GET"
                    ? new Response { Body = "{\"service\":\"di\",\"status\":\"UP\"}" }
                    : Error(405, "Method not allowed");

            if (rest != "api/highestInteraction")
                return Error(404, "Not found: " + request.Path);
            if (request.Method != "POST")
                return Error(405, "Method not allowed");

            var codes = ParseStringArray(request.Body);
            if (codes == null)
                return Error(400, "The body must be a JSON array of drug codes.");

            int highest = -1;
            string[] pair = null;
            for (int i = 0; i < codes.Count; i++)
                for (int j = i + 1; j < codes.Count; j++)
                {
                    int severity = (codes[i] + codes[j]).Sum(c => (int)c) % 4;
                    if (severity > highest)
                    {
                        highest = severity;
                        pair = new[] { codes[i], codes[j] };
                    }
                }

            var body = new StringBuilder("{");
            body.Append("\"locale\":").Append(Json(request.Query["locale"] ?? "cs"));
            body.Append(",\"allowLio\":").Append(request.Query["allowLio"] == "true" ? "true" : "false");
            body.Append(",\"drugCount\":").Append(codes.Count);
            if (pair != null)
                body.Append(",\"highestInteraction\":{\"severity\":").Append(highest)
                    .Append(",\"severityName\":").Append(Json(Severities[highest]))
                    .Append(",\"drugs\":[").Append(Json(pair[0])).Append(',').Append(Json(pair[1])).Append("]}");
            body.Append('}');
            return new Response { Body = body.ToString() };
        }

        static string Authorize(Request request)
        {
            request.Headers.TryGetValue("Authorization", out var authorization);
            string token = request.Query["token"];
            if (token == null)
                request.Headers.TryGetValue("X-VALVIVEX-TOKEN", out token);
            if (authorization != null && authorization.StartsWith("Bearer ", StringComparison.Ordinal))
                token = token ?? authorization.Substring(7);
            else if (authorization == null || authorization != "Basic " + Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(Credentials)))
                return "Unauthorized";

            if (token == null)
                return null;
            string jti = request.Query["jti"];
            if (jti == null)
                request.Headers.TryGetValue("X-VALVIVEX-JTI", out jti);
            var parts = token.Split('.');
            Dictionary<string, string> claims = null;
            if (parts.Length == 3)
            {
                try
                {
                    string payload = parts[1].Replace('-', '+').Replace('_', '/');
                    payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                    claims = ParseFlatObject(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
                }
                catch (FormatException) { }
            }
            if (claims == null)
                return "Token is invalid: no JWT.";
            if (jti != null && (!claims.TryGetValue("jti", out var claimed) || claimed != jti))
                return "Token is invalid: jti does not match.";
            if (claims.TryGetValue("exp", out var exp) && long.TryParse(exp, out long expires)
                && DateTimeOffset.FromUnixTimeSeconds(expires) < DateTimeOffset.UtcNow)
                return "Token is invalid: expired.";
            return null;
        }

        static Response Error(int status, string message) =>
            new Response { Status = status, Body = "{\"errorMessage\":" + Json(message) + "}" };
    }
}
