/*
 * Extension methods on CsszNamespaces that give each enum member's name in lower case or its
 * underlying integer value.
 */
using System;

namespace valvivex.eNeschopenka {
  /// <summary>
  /// Interní rozhraní
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class CsszNamespacesHelper {
    public static string LowerName(this CsszNamespaces ns) {
      return ns.ToString().ToLower();
    }
    public static int ToInt(this CsszNamespaces ns) {
      return (int)ns;
    }

  }

}
