using System;

namespace raldezo.Jalralix
{
    /// <summary>
    /// Informace o uživateli přihlášeném do domény, jak je čte UserAdInfoResolver z AD.
    /// </summary>
    public class UserAdInfo : IAuthInfo
    {
        public Guid? Guid { get; set; }

        public Guid AdttrMsDsConsistencyGuid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public string SessionId { get; set; }

        public GroupAdInfo[] Groups { get; set; }

        public override string ToString()
        {
            return string.Format("UserAdInfo|{0}|{1}|{2}", Guid, FullName, Groups == null ? 0 : Groups.Length);
        }
    }
}
