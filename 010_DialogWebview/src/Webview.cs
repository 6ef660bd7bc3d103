/*
 * Declares the COM contracts a host uses to drive an embedded browser: an IDispatch event
 * interface that reports button clicks and a control interface for navigation, scripts, element
 * reads, placement, visibility and zoom. A helper wraps a COM object passed as a stream. It checks
 * through QueryInterface whether the object exposes the XML DOM document interface, then loads a
 * byte array into it by late-bound invocation. Callers should run the check before loading,
 * because "load" is resolved by name only when it is invoked.
 */
// (usings of Dialog.Mfc, dvbase, dvcore and Microsoft.Web.WebView2.Core/.WinForms stood here: nothing of them is used
// in this file; the host's MFC assemblies are not in the repository, and WebView2 is reached through BrowserControl)
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Dialog.Webview
{
    /// <summary>
    /// Carries the same pressed-button string that the ButtonClick event passes to the host.
    /// </summary>
    public delegate void EventClickCallback(string pressBt);

    /// <summary>
    /// Hosts sink this interface through IDispatch and find ButtonClick by its dispatch ID, so
    /// DispId 1 must stay unchanged.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("DE9D6B5F-6BB2-4A86-8DD8-E61DC99A4C5A")]
    public interface IWebviewControlEvents
    {
        [DispId(1)]
        void ButtonClick(String pressBt);
    }

    [ComVisible(true)]
    [Guid("F098A0F0-231B-4FD6-A047-3FB070EEF535")]
    public interface IWebviewControl
    {
        /// <summary>
        /// The COM vtable follows declaration order, so members must only be appended and never
        /// reordered.
        /// </summary>
        [DispId(1)]
        void Navigate(string url);
        string InvokeScript(string js);
        string InvokeScriptSync(string js);

        void UpdateDom(IStream message);
        int PosLeft { get; set; }
        int PosTop { get; set; }
        int SizeWidth { get; set; }
        int SizeHeight { get; set; }
        int Visible { get; set; }
        int Zoom { get; set; }

        string GetElementAttributeValueById(string id, string attr);
        string GetElementAttributeValueByQuerySelector(string query, string attr);
        string GetElementInnerTextById(string id);
        string GetElementPropertyValueById(string id, string attr);
    }

    [ComVisible(false)]
    class XMLDOMDocumentManipulator
    {
        private const string IXMLDOMDocument_IID = "2933BF81-7B36-11D2-B20E-00C04F983E60";

        /// <summary>
        /// Kept so that both the support check and the load act on the same object the constructor
        /// received.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IStream outputXmlObject;
        private System.Type outputXmlObjectType;

        public XMLDOMDocumentManipulator(System.Runtime.InteropServices.ComTypes.IStream outputXmlObject)
        {
            this.outputXmlObject = outputXmlObject;
            // Cached for the InvokeMember call in SaveToXMLDOMDocument.
            outputXmlObjectType = outputXmlObject.GetType();
        }

        static public bool IsXMLDOMDocumentSupported(System.Runtime.InteropServices.ComTypes.IStream outputXmlObject)
        {
            bool bSupportsIXMLDOMDocument = false;
            try
            {
                // This adds a reference to the object's IUnknown, which the outer finally
                // releases.
                IntPtr pOutXmlObj = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(outputXmlObject);
                try
                {
                    Guid guidIXMLDOMDocumentIID = new System.Guid(IXMLDOMDocument_IID);

                    IntPtr pIXMLDOMDocument = IntPtr.Zero;
                    int hr = System.Runtime.InteropServices.Marshal.QueryInterface(pOutXmlObj,
                                                                                    ref guidIXMLDOMDocumentIID,
                                                                                    out pIXMLDOMDocument);
                    try
                    {
                        // A non-negative HRESULT means success, and on success QueryInterface has
                        // added a reference that the finally below releases.
                        bSupportsIXMLDOMDocument = (0 <= hr);
                    }
                    finally
                    {
                        // release the queried interface
                        if (0 <= hr && !IntPtr.Zero.Equals(pIXMLDOMDocument))
                        {
                            System.Runtime.InteropServices.Marshal.Release(pIXMLDOMDocument);
                        }
                    }
                }
                finally
                {
                    if (!IntPtr.Zero.Equals(pOutXmlObj))
                    {
                        System.Runtime.InteropServices.Marshal.Release(pOutXmlObj);
                    }
                }
            }
            catch
            {
                // Any failure is reported as "not supported" rather than thrown.
                bSupportsIXMLDOMDocument = false;
            }
            return bSupportsIXMLDOMDocument;
        }

        public bool IsXMLDOMDocumentSupported()
        {
            return IsXMLDOMDocumentSupported(outputXmlObject);
        }

        public void SaveToXMLDOMDocument(byte[] data)
        {
            // Calls the object's "load" method by name, passing the byte array as its only
            // argument.
            outputXmlObjectType.InvokeMember("load",
                                             BindingFlags.InvokeMethod,
                                             null,
                                             outputXmlObject,
                                             new object[] { data });
        }
    }
}
