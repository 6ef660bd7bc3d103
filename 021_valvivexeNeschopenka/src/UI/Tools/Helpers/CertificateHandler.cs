/*
 * Makes sure a certificate is present in the current user's intermediate CA store.
 * TestAndInstallCertificate counts store entries with the given thumbprint; when there are none,
 * it adds the embedded resource whose name ends in that same string. The handler holds no state,
 * and the using block only scopes it.
 */
using valvivex.lib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace valvivex.eNeschopenka.UI.Tools.Helpers
{
  using logger;

  [System.Runtime.InteropServices.ComVisible(false)]
  class CertificateHandler : IDisposable
  {      
    public CertificateHandler()
    {
    }

    public void Dispose()
    {
    }


    /// <summary>
    /// Test and install certificate
    /// </summary>
    public static void TestAndInstallCertificate(string hash)
    {
      using (var ch = new CertificateHandler())
      {
        if(ch.TestCertificate(hash) == 0)
          ch.InstallCertificate(hash);
      }
    }

    private int TestCertificate(string hash)
    {
      int count = 0;
      X509Store xstore = new X509Store("Ca", StoreLocation.CurrentUser);
      // OpenExistingOnly makes Open throw if the store does not exist, instead of creating it.
      xstore.Open(OpenFlags.OpenExistingOnly);
      try
      {
        // Passing false counts matches regardless of validity, so even an expired copy prevents a
        // reinstall.
        count = xstore.Certificates.Find(X509FindType.FindByThumbprint, hash, false).Count;
      }
      finally
      {
        xstore.Close();
      }
      return count;
    }

    private bool InstallCertificate(string certName)
    {
      bool result = false;
      X509Store xstore = new X509Store("Ca", StoreLocation.CurrentUser);
      using (Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("valvivex.eNeschopenka.Resources.{0}", certName)))
      if(st != null)
      {
        xstore.Open(OpenFlags.ReadWrite);
        try
        {
          MemoryStream ms = new MemoryStream();
          st.CopyTo(ms);
          X509Certificate2 xcert = new X509Certificate2(ms.ToArray());
          xstore.Add(xcert);
          result = true;
        }
        finally
        {
          xstore.Close();
        }
      }
      return result;
    }
  }
}
