/*
 * Turns a renewed licence, received encrypted, into plain text by deriving the decryption password
 * from the old licence. The COM overload wraps both IStreams in StreamAdaptor objects, calls the
 * Stream overload and disposes the adaptors afterwards. The Stream overload parses the old licence
 * as XML, copies selected element texts into a LicenceFields, builds the password from it and
 * writes the decrypted text to the new stream. A null encryptedLicence raises
 * InvalidOperationException, so the caller must obtain the licence first.
 */
namespace Licence
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices.ComTypes;
    using System.Xml;

    using Dialog.Goblin;
    using licenceReplaceMaker;

    /// <summary>
    /// nastroje pro praci s licencemi
    /// </summary>
    public class LicenceTools
    {

        #region .net rozhranni 
        public static void FetchEx(string encryptedLicence, IStream oldLicence, IStream newLicence)
        {
            Trace.WriteLine("spoustim fetchLicence");
            using (StreamAdaptor oldLicenceNet = new StreamAdaptor(oldLicence))
            {
                using (StreamAdaptor newLicencenNet = new StreamAdaptor(newLicence))
                {
                    LicenceTools.FetchEx(encryptedLicence, oldLicenceNet, newLicencenNet);
                }
            }
            Trace.WriteLine("konec fetchLicence ");
        }

		public static void FetchEx(string encryptedLicence, Stream oldLicenceNet, Stream newLicenceNet)
		{
			LicenceFields fields = new LicenceFields();
			try
			{
				if (encryptedLicence != null)
				{
					XmlDocument ostreamNet = new XmlDocument();
					// With no resolver, the loader does not fetch external DTDs or entities that
					// the old licence refers to.
					ostreamNet.XmlResolver = null;
					ostreamNet.Load(oldLicenceNet); 

                    // Each field takes the text of the element of the same purpose under licence,
                    // and klic comes from licencniKlic. A missing element leaves the field null.
                    // ico, serial and nahrazena are never filled, so they keep null, 0 and 0.
                    fields.uzivatel = ostreamNet.SelectSingleNode("licence/uzivatel/text()") == null ? null : ostreamNet.SelectSingleNode("licence/uzivatel/text()").Value;
                    fields.ulice = ostreamNet.SelectSingleNode("licence/ulice/text()") == null ? null : ostreamNet.SelectSingleNode("licence/ulice/text()").Value;
                    fields.mesto = ostreamNet.SelectSingleNode("licence/mesto/text()") == null ? null : ostreamNet.SelectSingleNode("licence/mesto/text()").Value;
                    fields.klic = ostreamNet.SelectSingleNode("licence/licencniKlic/text()") == null ? null : ostreamNet.SelectSingleNode("licence/licencniKlic/text()").Value;
                    fields.icz = ostreamNet.SelectSingleNode("licence/icz/text()") == null ? null : ostreamNet.SelectSingleNode("licence/icz/text()").Value;
                    fields.expirace = ostreamNet.SelectSingleNode("licence/expirace/text()") == null ? null : ostreamNet.SelectSingleNode("licence/expirace/text()").Value;
                    fields.moduly = ostreamNet.SelectSingleNode("licence/moduly/text()") == null ? null : ostreamNet.SelectSingleNode("licence/moduly/text()").Value;
                    fields.rozsireni = ostreamNet.SelectSingleNode("licence/rozsireni/text()") == null ? null : ostreamNet.SelectSingleNode("licence/rozsireni/text()").Value;

					// The password depends only on the old licence's content. A different old
					// licence gives a different password, and decryption then fails or yields
					// other text.
					string pas = licenceReplaceMaker.PasswordCreator.PreparePassword(fields);
					Cryptography c = new Cryptography();
					string decrypted = c.Decrypt(encryptedLicence, pas);

					// The writer is flushed but not disposed, so newLicenceNet stays open for the
					// caller to use or close.
					StreamWriter nlic = new StreamWriter(newLicenceNet, System.Text.Encoding.UTF8);
					// WriteLine adds a line terminator after the decrypted text.
					nlic.WriteLine(decrypted);         
					nlic.Flush();
					
				}
				else
				{
					throw new InvalidOperationException("volani fetchlicence v nespravnem poradi");
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
        #endregion
    }
}
