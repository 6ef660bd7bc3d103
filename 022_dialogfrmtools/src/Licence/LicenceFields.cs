/*
 * Holds values read from an old licence, used only to build the password that decrypts the renewed
 * licence key. GetHashCode XORs selected fields into one number, and ico and nahrazena never take
 * part in it.
 */
namespace Licence
{
    /// <summary>
    /// pouzivam pouze pro generovani hesla - heslo se pouzije pro dekryptovani licenciho klice
    /// obsahuje jednotlive casti licencnis souboru
    /// </summary>
    public class LicenceFields
    {
        public string expirace;
        public string icz;
        public string ico;
        public string klic;
        public string mesto;
        public string moduly;
        public int nahrazena;
        public string rozsireni;
        public int serial;
        public string ulice;
        public string uzivatel;

        public override int GetHashCode()
        {
            int hashcode = base.GetHashCode();
            // serial, uzivatel, ulice, mesto, moduly and klic must be non-null here or this line
            // throws. Only the three fields below may be null, and they are then left out.
            hashcode = hashcode ^ serial.GetHashCode() ^ uzivatel.GetHashCode() ^ ulice.GetHashCode() ^ mesto.GetHashCode() ^ moduly.GetHashCode() ^ klic.GetHashCode();
            if (rozsireni != null)
                hashcode ^= rozsireni.GetHashCode();
            if (expirace != null)
                hashcode ^= expirace.GetHashCode();
            if (icz != null)
                hashcode ^= icz.GetHashCode();
			return hashcode;
        }
    }
}
