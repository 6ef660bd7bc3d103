/*
 * Builds a password string by appending each non-null licence field to klic in a fixed order.
 */
using Licence;

namespace licenceReplaceMaker
{
  internal class PasswordCreator
  {
    public static string PreparePassword(LicenceFields licence)
    {
      // The order matters, since any change alters the password: klic "A", mesto "B" and all other
      // fields null give "AB".
      string ret = licence.klic;

      if (licence.mesto != null)
        ret += licence.mesto;

      if (licence.ulice != null)
        ret += licence.ulice;

      if (licence.uzivatel != null)
        ret += licence.uzivatel;

      if (licence.moduly != null)
        ret += licence.moduly;

      if (licence.rozsireni != null)
        ret += licence.rozsireni;

      if (licence.icz != null)
        ret += licence.icz;

      return ret;

    }
  }
}
