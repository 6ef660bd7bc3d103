namespace Valvivex.G2.Client
{
	using System;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class AuthClient : System.ServiceModel.ClientBase<IAuth>, IAuth {

        public AuthClient() {
        }

        public AuthClient(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        public AuthClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        public AuthClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        public AuthClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public void AisBackupCancel(System.Guid JobId) {
            Channel.AisBackupCancel(JobId);
        }

        public System.IAsyncResult BeginAisBackupCancel(System.Guid JobId, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisBackupCancel(JobId, callback, asyncState);
        }

        public void EndAisBackupCancel(System.IAsyncResult result) {
            Channel.EndAisBackupCancel(result);
        }

        public System.Xml.XmlElement AisBackupGetManifest() {
            return Channel.AisBackupGetManifest();
        }

        public System.IAsyncResult BeginAisBackupGetManifest(System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisBackupGetManifest(callback, asyncState);
        }

        public System.Xml.XmlElement EndAisBackupGetManifest(System.IAsyncResult result) {
            return Channel.EndAisBackupGetManifest(result);
        }

        public System.Nullable<bool> AisBackupGetStatus(out string progress, System.Guid JobId, System.Nullable<int> limit, System.Nullable<int> offset) {
            return Channel.AisBackupGetStatus(out progress, JobId, limit, offset);
        }

        public System.IAsyncResult BeginAisBackupGetStatus(System.Guid JobId, System.Nullable<int> limit, System.Nullable<int> offset, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisBackupGetStatus(JobId, limit, offset, callback, asyncState);
        }

        public System.Nullable<bool> EndAisBackupGetStatus(out string progress, System.IAsyncResult result) {
            return Channel.EndAisBackupGetStatus(out progress, result);
        }

        public void AisBackupInit(System.Guid JobId, string backupType, System.Nullable<System.Guid> dbid, string function, string G2ServerUrl) {
            Channel.AisBackupInit(JobId, backupType, dbid, function, G2ServerUrl);
        }

        public System.IAsyncResult BeginAisBackupInit(System.Guid JobId, string backupType, System.Nullable<System.Guid> dbid, string function, string G2ServerUrl, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisBackupInit(JobId, backupType, dbid, function, G2ServerUrl, callback, asyncState);
        }

        public void EndAisBackupInit(System.IAsyncResult result) {
            Channel.EndAisBackupInit(result);
        }

        public bool AisGetInfoById(out System.Xml.XmlElement AisManifest, System.Guid AisDbId) {
            return Channel.AisGetInfoById(out AisManifest, AisDbId);
        }

        public System.IAsyncResult BeginAisGetInfoById(System.Guid AisDbId, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisGetInfoById(AisDbId, callback, asyncState);
        }

        public bool EndAisGetInfoById(out System.Xml.XmlElement AisManifest, System.IAsyncResult result) {
            return Channel.EndAisGetInfoById(out AisManifest, result);
        }

        public bool AisGetInfoByUrl(out System.Xml.XmlElement AisManifest, out string ServerName, out string ServerPort, out System.Guid AisDbId, string AisType, string AisUrl) {
            return Channel.AisGetInfoByUrl(out AisManifest, out ServerName, out ServerPort, out AisDbId, AisType, AisUrl);
        }

        public System.IAsyncResult BeginAisGetInfoByUrl(string AisType, string AisUrl, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisGetInfoByUrl(AisType, AisUrl, callback, asyncState);
        }

        public bool EndAisGetInfoByUrl(out System.Xml.XmlElement AisManifest, out string ServerName, out string ServerPort, out System.Guid AisDbId, System.IAsyncResult result) {
            return Channel.EndAisGetInfoByUrl(out AisManifest, out ServerName, out ServerPort, out AisDbId, result);
        }

        public System.Xml.XmlElement AisInitModule(System.Guid DbId, string ModuleName, int ModuleVersion) {
            return Channel.AisInitModule(DbId, ModuleName, ModuleVersion);
        }

        public System.IAsyncResult BeginAisInitModule(System.Guid DbId, string ModuleName, int ModuleVersion, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisInitModule(DbId, ModuleName, ModuleVersion, callback, asyncState);
        }

        public System.Xml.XmlElement EndAisInitModule(System.IAsyncResult result) {
            return Channel.EndAisInitModule(result);
        }

        public void AisStart(System.Guid dbId, string serial, string key, string[] productCode) {
            Channel.AisStart(dbId, serial, key, productCode);
        }

        public System.IAsyncResult BeginAisStart(System.Guid dbId, string serial, string key, string[] productCode, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisStart(dbId, serial, key, productCode, callback, asyncState);
        }

        public void EndAisStart(System.IAsyncResult result) {
            Channel.EndAisStart(result);
        }

        public System.Guid AisSubscribe(out System.Xml.XmlElement AisManifest, string AisType, string AisUrl, string Certificate) {
            return Channel.AisSubscribe(out AisManifest, AisType, AisUrl, Certificate);
        }

        public System.IAsyncResult BeginAisSubscribe(string AisType, string AisUrl, string Certificate, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginAisSubscribe(AisType, AisUrl, Certificate, callback, asyncState);
        }

        public System.Guid EndAisSubscribe(out System.Xml.XmlElement AisManifest, System.IAsyncResult result) {
            return Channel.EndAisSubscribe(out AisManifest, result);
        }

        public string GetCert(out int ServerPort) {
            return Channel.GetCert(out ServerPort);
        }

        public System.IAsyncResult BeginGetCert(System.AsyncCallback callback, object asyncState) {
            return Channel.BeginGetCert(callback, asyncState);
        }

        public string EndGetCert(out int ServerPort, System.IAsyncResult result) {
            return Channel.EndGetCert(out ServerPort, result);
        }

        public cz.valvivex.com.LookupAllResult LdapList(out cz.valvivex.com.AuthInfo[] AuthInfos, string Filter, cz.valvivex.com.AuthInfo FirstAuthInfo, cz.valvivex.com.Direction Direction, int Count, int MaxDocumentAge) {
            return Channel.LdapList(out AuthInfos, Filter, FirstAuthInfo, Direction, Count, MaxDocumentAge);
        }

        public System.IAsyncResult BeginLdapList(string Filter, cz.valvivex.com.AuthInfo FirstAuthInfo, cz.valvivex.com.Direction Direction, int Count, int MaxDocumentAge, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginLdapList(Filter, FirstAuthInfo, Direction, Count, MaxDocumentAge, callback, asyncState);
        }

        public cz.valvivex.com.LookupAllResult EndLdapList(out cz.valvivex.com.AuthInfo[] AuthInfos, System.IAsyncResult result) {
            return Channel.EndLdapList(out AuthInfos, result);
        }

        public cz.valvivex.com.AuthResult LdapLogin(out cz.valvivex.com.AuthInfo AuthInfo, string Username, string PasswordEnc) {
            return Channel.LdapLogin(out AuthInfo, Username, PasswordEnc);
        }

        public System.IAsyncResult BeginLdapLogin(string Username, string PasswordEnc, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginLdapLogin(Username, PasswordEnc, callback, asyncState);
        }

        public cz.valvivex.com.AuthResult EndLdapLogin(out cz.valvivex.com.AuthInfo AuthInfo, System.IAsyncResult result) {
            return Channel.EndLdapLogin(out AuthInfo, result);
        }

        public cz.valvivex.com.LookupResult LdapLookup(out cz.valvivex.com.AuthInfo AuthInfo, System.Guid Guid) {
            return Channel.LdapLookup(out AuthInfo, Guid);
        }

        public System.IAsyncResult BeginLdapLookup(System.Guid Guid, System.AsyncCallback callback, object asyncState) {
            return Channel.BeginLdapLookup(Guid, callback, asyncState);
        }

        public cz.valvivex.com.LookupResult EndLdapLookup(out cz.valvivex.com.AuthInfo AuthInfo, System.IAsyncResult result) {
            return Channel.EndLdapLookup(out AuthInfo, result);
        }

        public void Logout() {
            Channel.Logout();
        }

        public System.IAsyncResult BeginLogout(System.AsyncCallback callback, object asyncState) {
            return Channel.BeginLogout(callback, asyncState);
        }

        public void EndLogout(System.IAsyncResult result) {
            Channel.EndLogout(result);
        }
    }
}
