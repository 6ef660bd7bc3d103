/*
 * Runs XSD validation on a stream and yields the resulting items one at a time. Because the method
 * is an iterator, Validate runs only when enumeration starts, and the parsed document is cleared
 * only after the last item has been read.
 */
namespace valvivex.eNeschopenka {
    using valvivex.eNeschopenka.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    [Guid("52CC09DD-481E-4F99-9B0F-13F77D33C7D9")]
    public class Validator {
        public static IEnumerable<IValidationItem> ValidateFormNative(System.IO.Stream saInput) {
            var validationItems = XsdVerificationTool.Validate(saInput, out System.Xml.XmlDocument doc);
            foreach (var validationItem in validationItems) {
                yield return validationItem;
            }
            doc?.RemoveAll();
        }
    }
}
