/*
 * Wraps an object received as IStream and treats it as an XML DOM document.
 * IsXMLDOMDocumentSupported asks the underlying COM object for the interface named by
 * IXMLDOMDocument_IID and reports whether QueryInterface succeeded, releasing each pointer it
 * obtained. SaveToXMLDOMDocument late-binds a "load" call that passes the byte array.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    internal class XMLDOMDocumentManipulator
    {
        private const string IXMLDOMDocument_IID = "2933BF81-7B36-11D2-B20E-00C04F983E60";

        private IStream outputXmlObject = null;
        private Type outputXmlObjectType = null;

        public XMLDOMDocumentManipulator(IStream outputXmlObject)
        {
            this.outputXmlObject = outputXmlObject;
            this.outputXmlObjectType = outputXmlObject.GetType();
        }

        public bool IsXMLDOMDocumentSupported()
        {
            try
            {
                // GetIUnknownForObject adds a reference, which the outer finally releases. A
                // negative HRESULT means the interface is absent, and the queried pointer is
                // released only on success. Any exception counts as not supported.
                IntPtr outputXML_Ptr = Marshal.GetIUnknownForObject(this.outputXmlObject);

                try
                {
                    Guid xmlDOMDocument_IID = new Guid(IXMLDOMDocument_IID);
                    IntPtr ppvObject;
                    int someVariable = Marshal.QueryInterface(outputXML_Ptr, ref xmlDOMDocument_IID, out ppvObject);

                    try
                    {
                        if (someVariable >= 0) return true;
                        else return false;
                    }
                    finally
                    {
                        if (someVariable >= 0 && !IntPtr.Zero.Equals(ppvObject)) Marshal.Release(ppvObject);
                    }
                }
                finally
                {
                    if (!IntPtr.Zero.Equals(outputXML_Ptr)) Marshal.Release(outputXML_Ptr);
                }
            }

            catch
            {
                return false;
            }
        }

        public void SaveToXMLDOMDocument(byte[] data)
        {
            this.outputXmlObjectType.InvokeMember("load", BindingFlags.InvokeMethod, null, this.outputXmlObject, new object[] { data });
        }
    }
}
