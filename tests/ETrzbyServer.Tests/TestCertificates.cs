using System;
using System.Diagnostics;
using System.IO;

namespace ETrzbyServer.Tests
{
    /// <summary>Makes self-signed signing certificates as PKCS#12 files (the form the client imports), with openssl.</summary>
    static class TestCertificates
    {
        public static byte[] CreatePkcs12(string eic, string password, int days = 30)
        {
            string dir = Path.Combine(Path.GetTempPath(), "etrzby-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                OpenSsl(dir, $"req -x509 -newkey rsa:2048 -nodes -sha256 -keyout key.pem -out cert.pem -days {days} -subj /C=CZ/CN={eic} -addext keyUsage=critical,digitalSignature,nonRepudiation");
                // 3DES/SHA-1 protection: the PKCS#12 form that Mono reads
                OpenSsl(dir, $"pkcs12 -export -inkey key.pem -in cert.pem -out cert.p12 -passout pass:{password} -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
                return File.ReadAllBytes(Path.Combine(dir, "cert.p12"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        static void OpenSsl(string dir, string arguments)
        {
            var start = new ProcessStartInfo("openssl", arguments)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + arguments + ": " + output);
            }
        }

        /// <summary>The client sends the PKCS#12 password base64-encoded.</summary>
        public static string ObfuscatePassword(string password) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
    }
}
