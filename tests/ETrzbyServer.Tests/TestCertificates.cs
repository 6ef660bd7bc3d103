using System;
using System.Diagnostics;
using System.IO;

namespace ETrzbyServer.Tests
{
    /// <summary>Makes self-signed signing certificates as PKCS#12 files (the form the client imports), with openssl.</summary>
    static class TestCertificates
    {
        /// <summary>
        /// An RSA key whose private exponent is short enough that the fixed-length form of it begins with a zero byte
        /// followed by one below 0x80, as a fresh openssl key now and then has.
        /// </summary>
        public const string ShortExponentKey = @"-----BEGIN PRIVATE KEY-----
MIIEvAIBADANBgkqhkiG9w0BAQEFAASCBKYwggSiAgEAAoIBAQDLNySpjlTAJa/n
F0ZMZXKFtl2ass/9QsEwS4VA+KB6bxTH9gEJKrHUa19p4LHQRffNYeXuVdvGM+gF
jRRWLB0DW91eIylAboIkP58AbKbcKnOXwYRTRhqcm7gjVty00qitwqeYjil/pkH0
up70aIsOBLt0Dz0p9p68T8z1KIWEj4BEa4r4SndTmHBP8k2qSluTqJ/tmBhx97v6
1KSP54Xwovfb9nOFOqmY4MxzBZ0fAfTOgw4IR3APNx0NBlcuIlZj5XuhvsCCejSO
2a0SfrDWUyHvuFGPaDMfUkx2Jd1+P/+K8L1GWvdixhB+gIDV2mztusYFQtFizUrp
Rgx9c6yHAgMBAAECgf907mqSqKxkv38KVX66oLTcpEctwhRz2qclbCVqv9nBYAo3
GifHkXs/Ubhb0M+5r2R0dgpVl1CVocXgcQ660B+DpXfvmPMJjdtfPvNjidMrT4sz
+55nZncthtVeJ4MMIMfz2zKKQjNqjn7n1cjvlf7LqbkuFFLJ55Gt2Xa9PIljNLsN
BMav2DtNIn6iej8uunnBBtj3wzSV7d5kAeDdv+ZTxe2p+QJt9BwFnz9+/52flWMf
KmwXL6zJE8p0urGupIEN9IcnhCQt6FVmR/uSidfYN8ZC0REwgYGsUWyGPBxcbMQh
cBOw1V0HYS8SqsbwojkBmX+Wmq9NL4x7i/vwAsECgYEA6zBeHe4VVZeZnvKattuM
Jo3OOw+Cz8r9cWDql//cz7vZmX5MoYQbslULy6s/ftc625f/cKjh5eJpyAeFocd+
J1VK4ZaPjxKqJ7i6hRTH9sTgZfF3KmQ4S2gJWzzhxqwHvRBmJy1OMTnDlMpsy1ao
a4iHv8VrH5VMq8iEhlI38ZECgYEA3TJ+OkQ3b9O5ccq8IYGlQ9xe2JHncXj0v8uk
NVIyGL3U6YXpsjyFc17mFwaMJf7UqfgNvCxv8uwmoRfkkiQfkYsA+bhmHS6udVH3
ugOwS2JZOMjgyWIxiGyvBlEN7UhQ1Hz0DxCWU7MacZ/oNBZQr3RDK+hqaFZYjlNX
zUoZMJcCgYEApxrttGxmojMeBq6vuP8TfI1DG/mwYz4Ch91psegtFziMqp/viM9Z
8oK059hcPB5nBoHgEEcegn011ddqXoFlJENY+iJFDE4hsilx9X7HeZF3M1e26Nre
mM1p4HbIoKW4teACBRIOvbEiQwT0+iEvd4BBm8OEkqM9H81QRDQE5dECgYEAwVzE
b5b2hzEkaU76iqfUmq/n0ZYqJk3AVnFkSKBj3rEDkGhZ1E+HsUUCCprUpNpReYu4
JgkKi+bYFfbW/tHJLue+oI4L5fLK2xAeaGOVFzEQIc2ogyLtff7UOcddT1HqJvZc
O1casmxc73sD95SST+5oUdfIPRFONIyysmjWAF0CgYA1DHn/ySPJhMQHaLAhnaWB
4clIS5t28hAxoM1e+p8De6f+Z+emhVPduNcR+A0ztAA7mKcqOOIveTmu4CzGhBgm
8vxirQjCL61U1ofhqiS9j53MsHZ7tIOFOfPMFCrps1QswMzqf5/kAHe94lK7BHNC
FY89WWuKEJktzXDqTfrvpQ==
-----END PRIVATE KEY-----";


        public static byte[] CreatePkcs12(string eic, string password, int days = 30, string keyPem = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "etrzby-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                if (keyPem != null)
                    File.WriteAllText(Path.Combine(dir, "key.pem"), keyPem);
                OpenSsl(dir, $"req -x509 {(keyPem != null ? "-key key.pem" : "-newkey rsa:2048 -nodes -keyout key.pem")} -sha256 -out cert.pem -days {days} -subj /C=CZ/CN={eic} -addext keyUsage=critical,digitalSignature,nonRepudiation");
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
