/*
 * Reads configuration flags and adds the matching TLS versions to the process-wide
 * ServicePointManager.SecurityProtocol, which later web requests use.
 */
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.UI.Tools.Helpers;
using System;
using System.Net;

namespace valvivex.eNeschopenka {
  /// <summary>
  /// Interní logika
  /// </summary>
  [System.Runtime.InteropServices.Guid("B83EDE09-BC51-448A-80DF-44FC267CFF1F")]
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class TLS {
    private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

    /// <summary>
    /// Flags are only ORed in and never removed, so protocols that are already enabled stay on.
    /// When a key is absent, only Tls12 defaults to true.
    /// </summary>
    public static void NastavTLS() {
      try {
        if ( ConfigurationHelper.ReadBool("Tls10", false) ) {
          ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls;
        }

        if (ConfigurationHelper.ReadBool("Tls11", false)) {
          ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11;
        }

        // ve vs2012 je tato eunumerace s hodnotou 0xC00
        // v pozadi to je 3072
        if (ConfigurationHelper.ReadBool("Tls12", true)) {
          ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; // vs2012 0xC00
        }

        if (ConfigurationHelper.ReadBool("Tls13", false)) {
          ServicePointManager.SecurityProtocol |= Tls13;
        }
      } catch (NotSupportedException e) {
        Logger.Exception(e, false);
      }
    }

  }
}
