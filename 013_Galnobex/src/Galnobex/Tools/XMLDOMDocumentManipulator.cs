/*
 * Checks whether a COM object passed as IStream also implements the interface whose ID is kept in
 * IXMLDOMDocument_IID. If it does, bytes can be loaded into it through a late-bound call to its
 * load method. StreamConventor.ToIStream calls IsXMLDOMDocumentSupported first and only then
 * SaveToXMLDOMDocument.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Galnobex.Tools
{
    [ComVisible(false)]
    public class XMLDOMDocumentManipulator
    {
        #region const
        private const string IXMLDOMDocument_IID = "2933BF81-7B36-11D2-B20E-00C04F983E60";
        #endregion
        private IStream outputXmlObject;
        private Type outputXmlObjectType;

        public XMLDOMDocumentManipulator(IStream outputXmlObject)
        {
            this.outputXmlObject = outputXmlObject;
            // This cached runtime type is used for the late-bound InvokeMember call; a null
            // argument throws here.
            this.outputXmlObjectType = outputXmlObject.GetType();
        }

        #region method
        public bool IsXMLDOMDocumentSupported()
        {
            bool result;
            try
            {
#pragma warning disable CA1416 // Ověřit kompatibilitu platformy
                // GetIUnknownForObject and a successful QueryInterface each add a COM reference.
                // The finally blocks release each one, so the check leaves reference counts
                // unchanged.
                var iUnknownForObject = Marshal.GetIUnknownForObject(outputXmlObject);
                try
                {
                    var guid = new Guid(IXMLDOMDocument_IID);
                    var qiResult = Marshal.QueryInterface(iUnknownForObject, ref guid, out IntPtr iUnknownForXMLDOMDocument);
                    try
                    {
                        // Any non-negative HRESULT counts as success; any exception in the block
                        // makes the result false.
                        result = qiResult >= 0;
                    }
                    finally
                    {
                        if (iUnknownForXMLDOMDocument != IntPtr.Zero)
                        {
                            Marshal.Release(iUnknownForXMLDOMDocument);
                        }
                    }
                }
                finally
                {
                    if (!IntPtr.Zero.Equals(iUnknownForObject))
                    {
                        Marshal.Release(iUnknownForObject);
                    }
                }
#pragma warning restore CA1416 // Ověřit kompatibilitu platformy
            }
            catch
            {
                result = false;
            }
            return result;
        }

        public void SaveToXMLDOMDocument(byte[] data)
        {
            // The byte array is passed as the single argument of load, and failures from the COM
            // side propagate to the caller.
            outputXmlObjectType.InvokeMember("load", BindingFlags.InvokeMethod, null, outputXmlObject, new object[] { data });
        }
        #endregion
    }
}
