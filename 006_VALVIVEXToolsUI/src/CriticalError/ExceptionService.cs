/*
 * Acts as the SOAP client proxy for the error-collection web service, built on
 * SoapHttpClientProtocol. SaveException posts a DataSet and returns a string, while SaveException2
 * posts a DataSet and returns a DataSet. Each call has a blocking form and a Begin/End pair, and
 * End must receive the IAsyncResult from the matching Begin. The endpoint address is required at
 * construction.
 */
#pragma warning disable 1591

namespace VALVIVEX.Tools.UI.CriticalError {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Data;
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ExceptionServiceSoap", Namespace="http://exceptions.example/webservices/")]
    internal class ExceptionService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public ExceptionService(string url) {
            // Only null or empty is rejected here; unlike the resolver's Url setter, the address
            // is neither trimmed nor checked for an HTTP prefix.
            if ((string.IsNullOrEmpty(url)))
                throw new ArgumentNullException("url");
            this.Url = url;
        }

		/// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exceptions.example/webservices/SaveException", RequestNamespace="http://exceptions.example/webservices/", ResponseNamespace="http://exceptions.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SaveException(System.Data.DataSet exception) {
            // Invoke blocks until the SOAP response arrives and throws on a SOAP fault or
            // transport error; the service's return value is the first element of the result
            // array.
            object[] results = this.Invoke("SaveException", new object[] {
                        exception});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginSaveException(System.Data.DataSet exception, System.AsyncCallback callback, object asyncState) {
            // Starts the call without blocking; the callback runs on completion, and asyncState
            // comes back through the IAsyncResult.
            return this.BeginInvoke("SaveException", new object[] {
                        exception}, callback, asyncState);
        }

        /// <remarks/>
        public string EndSaveException(System.IAsyncResult asyncResult) {
            // Blocks until the call started by BeginSaveException finishes and rethrows any error
            // it raised.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://exceptions.example/webservices/SaveException2", RequestNamespace="http://exceptions.example/webservices/", ResponseNamespace="http://exceptions.example/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet SaveException2(System.Data.DataSet exception) {
            object[] results = this.Invoke("SaveException2", new object[] {
                        exception});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSaveException2(System.Data.DataSet exception, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SaveException2", new object[] {
                        exception}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Data.DataSet EndSaveException2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
    }

}

#pragma warning restore 1591
