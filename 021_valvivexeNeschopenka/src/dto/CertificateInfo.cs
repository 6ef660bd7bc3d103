/*
 * Holds a certificate's issuer, serial number, hash and PIN as settable strings for
 * ICertificateInfoFull. Dispose clears all four values.
 */
using valvivex.lib.Certificates;
using System.Runtime.InteropServices;


namespace valvivex.eNeschopenka.dto
{

    [ComVisible(false)]
    public class CertificateInfo : ICertificateInfoFull
    {
        private string issuer; 
        public string Issuer {
            get => issuer;
            set => issuer = value; }


        private string serialNumber;
        public string SerialNumber
        {
            get => serialNumber;
            set => serialNumber = value;
        }

        private string hashString;
        public string HashString {
            get => hashString;
            // Spaces are stripped on assignment, so "AB CD 01" is stored as "ABCD01". Null passes
            // through as null.
            set => hashString = value?.Replace(" ", string.Empty);
        }

        private string pin;
        public string Pin {
            get => pin;
            set => pin = value;
                }

        public void Dispose()
        {
            // Clearing goes through the setters. The null-conditional Replace in HashString's
            // setter lets null through.
            Pin = null;
            HashString = null;
            Issuer = null;
            SerialNumber = null;
        }
    }
}
