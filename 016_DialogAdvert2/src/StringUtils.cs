/*
 * Reports whether a string is null, empty or only whitespace, by trimming it and comparing with
 * the empty string.
 */
using System;

namespace Dialog.Advert2
{
    public static class StringUtils
    {
        public static bool IsNullOrWhiteSpace(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                if (!string.Equals(s.Trim(), string.Empty))
                    return false;
            }

            return true;
        }
    }
}
