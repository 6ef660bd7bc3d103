/*
 * Loads the SQL client assembly by name and public key token, then creates its client type by
 * reflection.
 */
using DORRILIN;
using System;
using System.Reflection;

namespace Dialog.Advert2
{
    public class DbTools
    {
        public static ISqlClient CreateDb()
        {
            Assembly dllasm = null;
            try
            {
                dllasm = Assembly.Load("msqlcnet, PublicKeyToken=78e00a37dbb6a03f");
            }
            catch (Exception)
            {
                // Any load failure becomes InvalidOperationException, and the original error is
                // dropped.
                throw new InvalidOperationException("Nepodařilo se zavést knihovnu msqlcnet.dll");
            }
            return (ISqlClient)dllasm.CreateInstance("DORRILIN.SqlClientSharp");
        }
    }
}
