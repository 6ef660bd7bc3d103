using System;

namespace valvivex.lib.Alcatraz
{
    /// <summary>
    /// A failure of the credential vault; Data["ErrorCode"] tells which (the callers read it by that name).
    /// </summary>
    [Serializable]
    public class AlcatrazException : Exception
    {
        public const int WrongPassword = 1;
        public const int NoKeyPair = 2;
        public const int KeyMismatch = 3;

        public AlcatrazException(int errorCode, string message, Exception inner = null) : base(message, inner)
        {
            Data["ErrorCode"] = errorCode;
        }
    }
}
