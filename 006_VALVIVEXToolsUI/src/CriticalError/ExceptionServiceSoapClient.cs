namespace VALVIVEX.Tools.UI.CriticalError {
    /// <summary>
    /// The service contract is defined in generated code.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class ExceptionServiceSoapClient : System.ServiceModel.ClientBase<ExceptionServiceSoap>, ExceptionServiceSoap {
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ExceptionServiceSoapClient() {
        }

        public ExceptionServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ExceptionServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExceptionServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExceptionServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string SaveException(System.Data.DataSet exception) {
            return base.Channel.SaveException(exception);
        }

        public System.Threading.Tasks.Task<string> SaveExceptionAsync(System.Data.DataSet exception) {
            return base.Channel.SaveExceptionAsync(exception);
        }
        
        public System.Data.DataSet SaveException2(System.Data.DataSet exception) {
            return base.Channel.SaveException2(exception);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataSet> SaveException2Async(System.Data.DataSet exception) {
            return base.Channel.SaveException2Async(exception);
        }
    }
}
