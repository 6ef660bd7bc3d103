/*
 * Writes a result into the host's output object when that object is an MSXML DOM document (its "load" method
 * takes the bytes); any other object (a plain stream) is not one.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ETrzby
{
    [ComVisible(false)]
    internal class XMLDOMDocumentManipulator
    {
        private const string IXMLDOMDocument_IID = "2933BF81-7B36-11D2-B20E-00C04F983E60";

        private readonly object outputXmlObject;

        public XMLDOMDocumentManipulator(object outputXmlObject)
        {
            this.outputXmlObject = outputXmlObject ?? throw new ArgumentNullException(nameof(outputXmlObject));
        }

        public bool IsXMLDOMDocumentSupported()
        {
            if (!Marshal.IsComObject(outputXmlObject))
                return false;
            IntPtr unknown = Marshal.GetIUnknownForObject(outputXmlObject);
            try
            {
                Guid iid = new Guid(IXMLDOMDocument_IID);
                int hr = Marshal.QueryInterface(unknown, ref iid, out IntPtr document);
                if (hr >= 0 && document != IntPtr.Zero)
                    Marshal.Release(document);
                return hr >= 0;
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        public void SaveToXMLDOMDocument(byte[] data)
        {
            outputXmlObject.GetType().InvokeMember("load", BindingFlags.InvokeMethod, null, outputXmlObject, new object[] { data });
        }
    }
}
