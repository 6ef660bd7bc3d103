namespace raldezo.xmlExtended {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Reflection;

    /// <summary>
    /// Třída pro provádění operací nad výstupním COM objektem XML dokumentu
    /// </summary>
    internal class XMLDOMDocumentManipulator {

        /// <summary>
        /// GUID rozhraní IXMLDOMDocument
        /// </summary>
        private const string IXMLDOMDocument_IID = "2933BF81-7B36-11D2-B20E-00C04F983E60";

        /// <summary>
        /// Reference na výstupní COM objekt
        /// </summary>
        private IStream outputXmlObject;

        /// <summary>
        /// Cache typu výstupního COM objektu
        /// </summary>
        private Type outputXmlObjectType;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="outputXmlObject">Reference na výstupní COM objekt</param>
        public XMLDOMDocumentManipulator(IStream outputXmlObject) {
            this.outputXmlObject = outputXmlObject;
            this.outputXmlObjectType = outputXmlObject.GetType();
        }
        
        /// <summary>
        /// Zjistí, zda výstupní objekt podporuje rozhraní IXMLDOMDocument
        /// </summary>
        /// <returns>true - objekt podporuje IXMLDOMDocument</returns>
        public bool IsXMLDOMDocumentSupported() {
            try {
                IntPtr m_pUnk = Marshal.GetIUnknownForObject(outputXmlObject);
                try {
                    Guid iid = new Guid(IXMLDOMDocument_IID);
                    IntPtr pUnk;
                    int Result = Marshal.QueryInterface(m_pUnk, ref iid, out pUnk);
                    try {
                        return Result >= 0;
                    } finally {
                        if (Result >= 0) {
                            Marshal.Release(pUnk);
                        }
                    }
                } finally {
                    if (!IntPtr.Zero.Equals(m_pUnk)) {
                        Marshal.Release(m_pUnk);
                    }
                }
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Načte data do výstupního XML dokumentu voláním jeho metody load
        /// </summary>
        /// <param name="data">Data k načtení</param>
        public void SaveToXMLDOMDocument(byte[] data) {
            outputXmlObjectType.InvokeMember("load", BindingFlags.InvokeMethod, null, outputXmlObject, new object[] { data });
        }
    }
}
