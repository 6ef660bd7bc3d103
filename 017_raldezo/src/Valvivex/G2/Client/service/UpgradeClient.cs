namespace Valvivex.G2.Client.service
{
	using System;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class UpgradeClient : System.ServiceModel.ClientBase<IUpgrade>, IUpgrade {

        public UpgradeClient() {
        }

        public UpgradeClient(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        public UpgradeClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        public UpgradeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        public UpgradeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public void CleanInstallLogs() {
            Channel.CleanInstallLogs();
        }

        public System.IAsyncResult BeginCleanInstallLogs(System.AsyncCallback callback, object asyncState) {
            return Channel.BeginCleanInstallLogs(callback, asyncState);
        }

        public void EndCleanInstallLogs(System.IAsyncResult result) {
            Channel.EndCleanInstallLogs(result);
        }

        public System.Xml.XmlElement GetServerUpdates(System.Xml.XmlElement el) {
            return Channel.GetServerUpdates(el);
        }

        public System.IAsyncResult BeginGetServerUpdates(System.Xml.XmlElement el, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginGetServerUpdates(el, callback, asyncState);
        }

        public System.Xml.XmlElement EndGetServerUpdates(System.IAsyncResult result) {
            return Channel.EndGetServerUpdates(result);
        }

        public System.Xml.XmlElement GetUpdates() {
            return Channel.GetUpdates();
        }

        public System.IAsyncResult BeginGetUpdates(System.AsyncCallback callback, object asyncState) {
            return Channel.BeginGetUpdates(callback, asyncState);
        }

        public System.Xml.XmlElement EndGetUpdates(System.IAsyncResult result) {
            return Channel.EndGetUpdates(result);
        }

        public System.Xml.XmlElement InstallServerUpdate(System.Xml.XmlElement el) {
            return Channel.InstallServerUpdate(el);
        }

        public System.IAsyncResult BeginInstallServerUpdate(System.Xml.XmlElement el, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginInstallServerUpdate(el, callback, asyncState);
        }

        public System.Xml.XmlElement EndInstallServerUpdate(System.IAsyncResult result) {
            return Channel.EndInstallServerUpdate(result);
        }
    }
}
