/*
 * A plain ISimpleCredential that holds a login name and a password.
 */
using VALVIVEX.Tools.Alcatraz;

namespace raldezo.Alcatraz
{
    public class SimpleCredential : ISimpleCredential
    {
        public string LoginName { get; set; }

        public string Password { get; set; }
    }
}
