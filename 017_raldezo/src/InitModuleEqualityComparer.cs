/*
 * Treats two init modules as equal when their ModuleName values match exactly (case-sensitive) and
 * their Version values are equal. The hash is taken from "name|version", so equal modules hash
 * alike; null hashes like an empty string.
 */
using System;
using System.Collections.Generic;

namespace raldezo
{
    internal class InitModuleEqualityComparer : IEqualityComparer<IInitModule>
    {
        public bool Equals(IInitModule x, IInitModule y)
        {
            if (object.ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;

            return string.Equals(x.ModuleName, y.ModuleName) && object.Equals(x.Version, y.Version);
        }

        public int GetHashCode(IInitModule obj)
        {
            if (obj == null) return string.Empty.GetHashCode();

            return string.Format("{0}|{1}", obj.ModuleName, obj.Version).GetHashCode();
        }
    }
}
