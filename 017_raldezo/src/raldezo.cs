[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://cz.valvivex.com/", ConfigurationName="IUpgrade", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
public interface IUpgrade {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://cz.valvivex.com/IUpgrade/CleanInstallLogs", ReplyAction="http://cz.valvivex.com/IUpgrade/CleanInstallLogsResponse")]
    void CleanInstallLogs();
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://cz.valvivex.com/IUpgrade/CleanInstallLogs", ReplyAction="http://cz.valvivex.com/IUpgrade/CleanInstallLogsResponse")]
    System.IAsyncResult BeginCleanInstallLogs(System.AsyncCallback callback, object asyncState);
    
    void EndCleanInstallLogs(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://cz.valvivex.com/IUpgrade/GetServerUpdates", ReplyAction="http://cz.valvivex.com/IUpgrade/GetServerUpdatesResponse")]
    System.Xml.XmlElement GetServerUpdates(System.Xml.XmlElement el);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://cz.valvivex.com/IUpgrade/GetServerUpdates", ReplyAction="http://cz.valvivex.com/IUpgrade/GetServerUpdatesResponse")]
    System.IAsyncResult BeginGetServerUpdates(System.Xml.XmlElement el, System.AsyncCallback callback, object asyncState);
    
    System.Xml.XmlElement EndGetServerUpdates(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(Action="GET", ReplyAction="http://cz.valvivex.com/IUpgrade/GetUpdatesResponse")]
    System.Xml.XmlElement GetUpdates();
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="GET", ReplyAction="http://cz.valvivex.com/IUpgrade/GetUpdatesResponse")]
    System.IAsyncResult BeginGetUpdates(System.AsyncCallback callback, object asyncState);
    
    System.Xml.XmlElement EndGetUpdates(System.IAsyncResult result);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://cz.valvivex.com/IUpgrade/InstallServerUpdate", ReplyAction="http://cz.valvivex.com/IUpgrade/InstallServerUpdateResponse")]
    System.Xml.XmlElement InstallServerUpdate(System.Xml.XmlElement el);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://cz.valvivex.com/IUpgrade/InstallServerUpdate", ReplyAction="http://cz.valvivex.com/IUpgrade/InstallServerUpdateResponse")]
    System.IAsyncResult BeginInstallServerUpdate(System.Xml.XmlElement el, System.AsyncCallback callback, object asyncState);
    
    System.Xml.XmlElement EndInstallServerUpdate(System.IAsyncResult result);
}


#if false // AuthTest.LogonUserCallback stands twice: it is built once, from AuthTest/AuthPrompt.cs.
namespace AuthTest
{
    public delegate bool LogonUserCallback(string userID, string userPassword);
}
#endif
namespace raldezo
{
    using System;


    public interface IHttpProxy
    {

        void WebInvokeSoap(string dir, int timeout, out string outStream, string inStream, string soapAction, string username,
                              string password);
    }
}
#if false // Dialog.ICacheConnector stands twice here (and in 018): it is built once, in 018 (msqlcnet).
namespace Dialog
{
    public interface ICacheConnector
    {

        string Server {
            get;
        }

        object Do(string p, ref object oServer, ref object oPort, ref object oDir, ref object oTimeout, ref object ooutStream,
                  ref object oinStream, ref object osoapAction,
                  ref object ousername, ref object opassword, ref object v10, ref object v11, ref object v12, ref object v13,
                  ref object v14, ref object v15, ref object v16);
    }
}
#endif
namespace raldezo
{
    using System;

    public interface ILoginConfig
    {

        Products Product {
            get;
        }

        string ProductName {
            get;
        }

        string ServerName {
            get;
        }
    }
}
namespace raldezo
{
    using System;


    public interface IInitStruct
    {

        string AisType {
            get;
        }

        string AisUrl {
            get;
        }

        string Certificate {
            get;
        }

        string Key {
            get;
        }

        IInitModule[] Modules {
            get;
        }

        string[] Products {
            get;
        }

        string Serial {
            get;
        }

        string ServerName {
            get;
        }

        string ServerPort {
            get;
        }
    }
}
namespace raldezo
{
    using System;


    public interface IInitModule
    {

        string ModuleName {
            get;
        }

        int Version {
            get;
        }
    }
}


namespace raldezo
{
    using System;

    public interface IAuthInfo
    {

        string Email {
            get;
        }

        string FirstName {
            get;
        }

        string FullName {
            get;
        }
        System.Nullable<System.Guid> Guid {
            get;
        }

        string LastName {
            get;
        }
    }
}


namespace raldezo
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    
    
    public interface IResponse
    {

        XmlDocument Doc {
            get;
        }

        string ErrorMessage {
            get;
        }

        bool IsFailure {
            get;
        }
    }
    
    public interface IListResponse : IResponse
    {

        raldezo.IAuthInfo[] Auths {
            get;
        }
    }
    
    public interface ILoginResponse : IResponse, IAuthInfo
    {
        
        bool IsValid {
            get;
        }
        
        string SessionId {
            get;
        }
    }
    
    public interface ILookupResponse : IResponse, IAuthInfo
    {
        
        bool IsSuccesful {
            get;
        }
    }
    
    public interface IAisGetInfoByUrlResponse : IResponse
    {
        
        System.Guid AisDbId {
            get;
        }
        
        bool IsSuccesful {
            get;
        }
        
        string ServerName {
            get;
        }
        
        string ServerPort {
            get;
        }
    }
    
    public interface IGetCertResponse : IResponse
    {
        
        string Certificate {
            get;
        }
        
        string ServerPort {
            get;
        }
    }
}


namespace raldezo {
    
    
    public enum Products {
        
        PCDOKTOR,

        PCDENT,

        AMICUS,

        DENTIST,
    }
}

namespace raldezo
{
    

    public interface IRequest
    {

        string RequestString {
            get;
        }

        string SoapAction {
            get;
        }
        raldezo.IResponse OpenResponse(string responseString);
    }
}
namespace raldezo
{
    using System;
    using System.Runtime.InteropServices;
    
    
    public interface ILoginClient
    {
        
        IAisGetInfoByUrlResponse AisGetInfoByUrl(string AisType, string AisUrl);
        
        ILoginResponse Autenticate(string userName, string password, string cert);
        
        IGetCertResponse GetServerInfo();
        
        IListResponse List(string filter, int count, int maxDocumentAge);

        ILookupResponse Lookup(System.Guid objectGuid);
    }
}


namespace raldezo.Alcatraz
{
    using System;

    public interface IAlcatrazServiceParam : valvivex.lib.cgmserver.ICgmserverInvokerCore, valvivex.lib.service.ILoginInfo, valvivex.lib.service.ILoginInfoGlobal, valvivex.lib.cgmserver.IGlobalApplicationConfiguration
    {

        int Hwnd {
            get;
        }

        valvivex.lib.cgmserver.ICgmserverInvoker Invoker {
            get;
        }

        valvivex.lib.Alcatraz.ISecretManager2 SecretManager {
            get;
        }
    }
}
namespace raldezo
{
    using System;

    public interface IProgress
    {

        string Text {
            get;
        }
    }
    
    public enum ProgressState
    {
        
        Running,
        
        Finished,
        
        Failed,
        
        Skipped,
    }
}


namespace raldezo
{
    using System;
    using System.Collections;
    using System.Reactive;
    using System.Reactive.Subjects;
    
    public interface IServerInitProgress {

        event EventHandler LookupServerInDefferedContextRequested;

        string AisType {
            get;
        }

        bool BackgroutInitComplete {
            get;
        }
        int InitModuleExceptionsRetryCount {
            get;
        }

        PlanedOperaionKey[] InitPlan {
            get;
        }

        IObservable<PlanedOperaion> ProgressObserver {
            get;
        }

        void LookupServerIfNeeded();

        void WaitFormTimerTick();
    }
}


namespace raldezo
{
    using System;
    using System.Collections.Generic;


    public enum TunnelCallType
    {

        Normal,

        Tunneled,

        Direct
    }
}
namespace raldezo
{
    using System;
    using System.Collections.Generic;
    

    public interface ICacheRevoke
    {

        void RemoveAllModulesHotfixResult();
    }
}
namespace raldezo
{
    using System;


    public interface IClientCacheParent
    {
        string AisType {
            get;
        }

        string AisUrl {
            get;
        }

        string ServerName {
            get;
        }

        string ServerPort {
            get;
        }
    }
}
namespace raldezo
{
    using System;
    using System.Collections.Generic;


    public interface IHotfixUpdaterParent
    {
        string AisType {
            get;
        }

        string Licence {
            get;
        }

        string ProductCode {
            get;
        }

        string Serial {
            get;
        }

        string ServerName {
            get;
        }

        string ServerPort {
            get;
        }
    }
}
namespace raldezo
{
    using System;

    public interface IAuthW
    {
        bool? AisBackupGetStatus(out string progress, Guid JobId, int? limit, int? offset);
    }
}
namespace raldezo.pcdrctl
{
    using System;


    public interface IComWsClientParent
    {

        string ServerName {
            get;
        }
    }
}
namespace raldezo.Startup
{
    using System.Collections;


    public interface IDorrilinSimpleFuncInvoker
    {

        string CallFunc(string func, ref object v2);
    }

    public static class HowtoUrls
    {
        public const string LINK_HOW_RUN_SERVICES = "http://www.vendor-downloads.example/download/servis/jak-spustit-sluzby.htm";
    }
}
namespace raldezo.Usage
{
    using System;


    public interface IUsage : IDisposable
    {

        void AppendUsage(string prodName, string date, string name, string expiry, string userName);
    }
}
namespace raldezo.Warmup2
{
    using System.Collections.Generic;
    

    public interface ICgmserverServices
    {

        object ComMsmHandle {
            set;
        }

        void Run();
        
        string WaitServicesStatus(int parentHwnd);
        
        string WaitServicesStatus(int parentHwnd, int miliseconds);
    }
    

    public interface ICgmserverServicesParent
    {
        string AisType {
            get;
        }

        string AisUrl {
            get;
        }

        string ServerName {
            get;
        }
    }
}
namespace raldezo.Warmup2
{
    using System;
    using System.Collections.Generic;


    public interface IProgressModel
    {

        object ComMsmHandle {
            set;
        }

        IStartupMessage Message {
            get;
        }
    }
    

    public interface IServiceStatus
    {

        string ServiceName {
            get;
        }

        int StartWin32Error {
            get;
        }

        string Status {
            get;
        }

        int Win32Error {
            get;
        }
    }
    

    public interface IServicesStartupInfoRetriever
    {

        IStartupMessage RetrieveMessage();
    }
    

    public interface IStartupMessage
    {

        IServiceStatus[] ServiceStatuses {
            get;
        }
        int UnstartedServiceCount {
            get;
        }
    }
}
namespace raldezo.VelsaTo
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Reactive.Threading.Tasks;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows.Threading;

    internal interface IBubbleLogicParent
    {

        string BubbleManagerHostSystemVersion {
            get;
        }

        bool CancelAsync([In] string asyncCookie);

        int StateCallCustomfunctionAsync([In] string plugin, [In] string function, [In] string paramNameJson, out string asyncCookie);
    }
    public enum SerializedDpCall
    {

        sdc_InitSetDbPath,

        sdc_InitSetHostinformation,

        sdc_InitSetSupportedHostactionObjects,

        sdc_InitSetSupportedHostactionObjectState,

        sdc_InitSetSupportedHostactionProperty,

        sdc_InitSetObjectstateFlags,

        sdc_InitSetObjectstatePropertyFlags,

        sdc_InitSetHostAPI,

        sdc_DInitEnterMsgLoop,

        sdc_InitDone,

        sdc_InitHostShutdown,

        sdc_StateBeginObjectState,

        sdc_StateSetParentObject,

        sdc_StateSetObjectProperty,

        sdc_StateCommitObjectState,

        sdc_StateCommitObjectStateAsJson,

        sdc_StateCallPluginFunction,

        sdc_BuildTableBegin,

        sdc_BuildTableAddRow,

        sdc_BuildListBegin,

        sdc_BuildListAddItem,

        sdc_BuildGet,

        sdc_BuildClear,

        sdc_BuildClearAll,

        sdc_dpinternalSetFlags,

        sdc_InitSetFlags,

        sdc_StateCallCustomfunctionSynchronous,

        sdc_SendQueryResultToAssist,

        sdc_StateCallCustomfunction,
    }

    public enum PopStatus {

        psAborted,

        psPending,

        psFinished,
    }

    public interface IPatientScanQueryProcessor
    {

        IScanQueryResult ProcessPatientQuery(IPatientScanQuery query);
    }

    public interface IPatientScanQuery
    {

        string PatientId {
            get;
        }

        JObject QueryJson {
            get;
        }

        string ScanActionId {
            get;
        }

        string SqlFrom {
            get;
        }
        string Userid {
            get;
        }
    }

    public interface IScanQueryResult2
    {

        string ModuleErrorCode {
            get;
        }

        IScanQueryResultTable[] Tables {
            get;
        }

    }
    public interface IScanQueryResult {
        
        string ModuleErrorCode {
            get;
        }

        IDictionary<string, string>[] Rows {
            get;
        }

        string TableName {
            get;
        }

    }

    public interface IScanQueryResultTable
    {

        IDictionary<string, string>[] Rows {
            get;
        }

        string[] ColumnNames {
            get;
        }
        
        string TableName {
            get;
        }

    }

    public interface IVelsaToWaitWindowParent
    {

        event Action StateCallCustomfunctionSynchronousDone;
    }

    public interface IStateCallCustomfunction_Call {
        
        string AsyncCookie {
            get;
        }

        string Function {
            get;
        }

        string ParamNameJson {
            get;
        }

        string Plugin {
            get;
        }

    }

    public interface IAsyncResultCollectionParent
    {

        void RaiseDpJsonToListeners(string json);
    }
    
}
namespace NETMSXML2
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("3EFAA426-272F-11D2-836F-0000F87A7782")]
    [DefaultMember("errorCode")]
    [TypeIdentifier()]
    public interface IXMLDOMParseError
    {
        [DispId(0)]
        int errorCode { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] get; }

        [DispId(179)]
        string url { [MethodImpl(MethodImplOptions.InternalCall), DispId(179)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(180)]
        string reason { [MethodImpl(MethodImplOptions.InternalCall), DispId(180)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(181)]
        string srcText { [MethodImpl(MethodImplOptions.InternalCall), DispId(181)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(182)]
        int line { [MethodImpl(MethodImplOptions.InternalCall), DispId(182)] get; }

        [DispId(183)]
        int linepos { [MethodImpl(MethodImplOptions.InternalCall), DispId(183)] get; }

        [DispId(184)]
        int filepos { [MethodImpl(MethodImplOptions.InternalCall), DispId(184)] get; }
    }
}
namespace raldezo.Jalralix
{

    public enum AuditEvent
    {

        Zrizeni_uctu = 1,

        Zmena_uctu,

        Smazani_uctu,

        Zablokovani_uctu,

        Odblokovani_uctu,

        Nastaveni_opravneni_uctu,

        Nastaveni_skupin_roli_uctu,

        Prihlaseni_k_uctu,

        Prihlaseni_do_aplikace,

        Uspesne_prihlašeni_k_uctu_aplikaci,

        Odhlaseni_od_uctu_aplikaci,

        Zrizeni_role,

        Zmena_role,

        Smazani_role,
    }
}
namespace raldezo.Tokeny
{
    using Newtonsoft.Json.Linq;
    using System.Runtime.InteropServices;
    using System.Xml;


    [ComVisible(false)]
    [Guid("07306DB4-AA38-40D6-9DD1-9AFC0114BB65")]
    internal interface IExceptionWriter
    {

        int ErrorCode {
            get;
        }

        JObject toJson(string responseBody);

        XmlDocument toXml(string responseBody);
    }
}
namespace cz.valvivex.com
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Direction", Namespace="http://cz.valvivex.com/")]
    public enum Direction
    {

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Next,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Previous,
    }
}
