using System;

namespace raldezo.Jalralix
{
    /// <summary>
    /// Skupina AD, do které uživatel náleží.
    /// </summary>
    public class GroupAdInfo
    {
        public GroupAdInfo(string distinguishedName, Guid guid)
        {
            DistinguishedName = distinguishedName;
            Guid = guid;
        }

        public string DistinguishedName { get; }

        public Guid Guid { get; }
    }
}
