/*
 * Validates an XML stream against a fixed set of XSD schemas embedded in the assembly and collects
 * the problems found while loading it into an XmlDocument. Validate creates a tool instance and
 * lets UpdateXmlSettings load the schemas and attach that instance's handler. Loading the document
 * then drives the validating reader, so each reported warning or error is queued as an
 * XsdVerificationItem in order. The queue belongs to that one instance and is returned through
 * ValidationResult.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using valvivex.eNeschopenka;

namespace valvivex.eNeschopenka
{
    public class XsdVerificationTool
    {
        /// <summary>
        /// Because a handler is attached, schema problems become items instead of exceptions, but
        /// malformed XML still throws from Load.
        /// </summary>
        public static IEnumerable<XsdVerificationItem> Validate(System.IO.Stream input, out XmlDocument doc)
        {
            var booksVerification = new XsdVerificationTool();

            var booksSettings = new XmlReaderSettings();
            booksSettings.ValidationEventHandler += BooksSettings_ValidationEventHandler;
            UpdateXmlSettings(booksSettings, booksVerification);
            var reader = XmlReader.Create(input, booksSettings);

            var x = new XmlDocument();
            x.XmlResolver = null;
            using (reader)
            {
                // Loading reads the whole stream through the validating reader; this step raises
                // the validation events.
                x.Load(reader);
            }
            doc = x;

            return booksVerification.ValidationResult;
        }

        /// <summary>
        /// Reads and discards the exception and message; recording is done by the instance handler
        /// that UpdateXmlSettings attaches.
        /// </summary>
        private static void BooksSettings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            _ = e.Exception;
            _ = e.Message;
        }

        private readonly Queue<XsdVerificationItem> validationResult = new Queue<XsdVerificationItem>();

        /// <summary>
        /// Each Schemas.Add reads its schema at once, so the readers and resource streams can be
        /// disposed after all are added.
        /// </summary>
        public static void UpdateXmlSettings(XmlReaderSettings booksSettings, XsdVerificationTool tool)
        {
            var assembly = Assembly.GetExecutingAssembly();

            //výchozí schéma
            var defaultInput = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.xmldsig-core-schema.xsd");
            XmlReader reader0 = XmlReader.Create(defaultInput);

            //nová schéma
            var newInput_0 = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.baseTypes.xsd");
            XmlReader reader1 = XmlReader.Create(newInput_0);

            var newInput_1 = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.ikr.xsd.IkrBaseTypes.xsd");
            XmlReader reader2 = XmlReader.Create(newInput_1);

            var newInput_2 = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.ikr.xsd.IkrCommonMessageTypes.xsd");
            XmlReader reader3 = XmlReader.Create(newInput_2);

            var newInput_3 = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.dpn.xsd.IkreDpnMessages.xsd");
            XmlReader reader4 = XmlReader.Create(newInput_3);

            var newInput_4 = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.ikr.xsd.IkrDpnMessageTypes.xsd");
            XmlReader reader5 = XmlReader.Create(newInput_4);

            var newInput_5 = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.dpn.xsd.IkreDpnPripravPodani-v1.xsd");
            XmlReader reader6 = XmlReader.Create(newInput_5);

            var newInput_6 = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.dpn.xsd.IkreNpMessages.xsd");
            XmlReader reader7 = XmlReader.Create(newInput_6);

            var newInput_7 = assembly.GetManifestResourceStream("valvivex.eNeschopenka.Validace.xsd.dpn.xsd.IkreNpPripravPodani-v1.xsd");
            XmlReader reader8 = XmlReader.Create(newInput_7);

            //aktualizace parametrů
            booksSettings.IgnoreComments = true;
            booksSettings.IgnoreWhitespace = true;
            booksSettings.ValidationFlags = XmlSchemaValidationFlags.ProcessSchemaLocation;

            //výchozí schéma
            booksSettings.Schemas.Add("http://www.w3.org/2000/09/xmldsig#", reader0);

            //nová schéma
            booksSettings.Schemas.Add("http://schemas.cssz.cz/baseTypes", reader1);
            booksSettings.Schemas.Add("urn:cz:isvs:cssz:schemas:IkrBaseTypes:v1", reader2);
            // Two schema documents share the IkrMessageTypes target namespace, and both are added
            // under it.
            booksSettings.Schemas.Add("urn:cz:isvs:cssz:schemas:IkrMessageTypes:v1", reader5);
            booksSettings.Schemas.Add("urn:cz:isvs:cssz:schemas:IkrMessageTypes:v1", reader3);
            booksSettings.Schemas.Add("urn:cz:isvs:cssz:schemas:IkreDpnMessages:v1", reader4);
            booksSettings.Schemas.Add("urn:cz:isvs:cssz:schemas:IkreDpnPripravPodani:v1", reader6);
            booksSettings.Schemas.Add("urn:cz:isvs:cssz:schemas:IkreNpMessages:v1", reader7);
            booksSettings.Schemas.Add("urn:cz:isvs:cssz:schemas:IkreNpPripravPodani:v1", reader8);
            foreach (var d in new IDisposable[] { reader0, reader1, reader2, reader3, reader4, reader5, reader6, reader7, reader8, defaultInput, newInput_0, newInput_1, newInput_2, newInput_3, newInput_4, newInput_5, newInput_6, newInput_7 })
            {
                d?.Dispose();
            }
            // ValidationType defaults to None, so without this line no schema validation events
            // would be raised.
            booksSettings.ValidationType = ValidationType.Schema;

            // Events from readers built with these settings now reach this tool as well as any
            // handler added earlier.
            booksSettings.ValidationEventHandler += tool.ValidationEventHandler;
            booksSettings.XmlResolver = null;
        }

        /// <summary>
        /// Exposes the live queue, so items appear in the order the reader reported them.
        /// </summary>
        public IEnumerable<XsdVerificationItem> ValidationResult
        {
            get { return validationResult; }
        }

        //pošle do objektu s chybami
        public void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            string param = "";

            // If the sender is an XmlReader, its current node name is recorded to locate the
            // problem; otherwise param stays empty.
            var reader = sender as XmlReader;
            if (reader != null)
            {
                param = reader.Name;
            }

            // Warnings and errors are both queued with their severity; nothing is thrown here.
            validationResult.Enqueue(new XsdVerificationItem(e.Severity, e.Message, e.Exception, param));
        }
    }
}
