using System;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Identifikace certifikátu z XML uživatele (vydavatel, sériové číslo, otisk) a PIN k jeho klíči.
    /// </summary>
    [ComVisible(false)]
    public interface ICertificateInfoFull : valvivex.lib.Certificates.ICertificateInfo, IDisposable
    {
        string HashString { get; }
        string Pin { get; }
    }
}
