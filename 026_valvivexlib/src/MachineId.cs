using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace valvivex.lib
{
    /// <summary>
    /// A stable identifier of this computer: the system's machine id where it has one, else a hash of the computer name.
    /// </summary>
    public static class MachineId
    {
        static string id;

        public static string ID
        {
            get
            {
                if (id == null)
                    id = Read();
                return id;
            }
        }

        static string Read()
        {
            foreach (var file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                try
                {
                    if (File.Exists(file))
                    {
                        var text = File.ReadAllText(file).Trim();
                        if (text.Length > 0)
                            return text;
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant()));
                return BitConverter.ToString(hash, 0, 16).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
