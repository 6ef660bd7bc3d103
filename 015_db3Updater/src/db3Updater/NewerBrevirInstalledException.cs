using System;

namespace db3Updater
{
    /// <summary>
    /// Vyhozena pro nacvaleni nove verze brevire.
    /// </summary>
    public class NewerBrevirInstalledException : Exception
    {
        public NewerBrevirInstalledException() { }
        public NewerBrevirInstalledException(string message) : base(message) { }
        public NewerBrevirInstalledException(string message, Exception inner) : base(message, inner) { }
    }
}
