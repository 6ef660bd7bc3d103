using System.Runtime.InteropServices.ComTypes;
using System.Xml;

namespace valvivex.lib.VelsaTo
{
    /// <summary>
    /// The assist (dp) connector: builds collections, reports object states and calls plug-in functions of
    /// the assist program, synchronously or with a cookie to pop the result later.
    /// </summary>
    public interface IDpAsyncConnector
    {
        int BuildClear(string collectionName);

        int BuildClearAll();

        string BuildGet(string collectionName);

        int BuildListAddItem(string collectionName, string item);

        int BuildListBegin(string collectionName);

        int BuildTableAddRow(string collectionName, string p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10, string p11, string p12, string p13, string p14, string p15, string p16, string p17, string p18, string p19, string p20, string p21, string p22, string p23, string p24);

        int BuildTableBegin(string collectionName, int columnRow);

        bool CancelAsync(string asyncCookie);

        void DInitEnterMsgLoop();

        int dpinternalSetFlags(int flags, int qtConnectionType);

        void DpJson(string json);

        int EventListenerRegister(object listener);

        bool EventListenerRevoke(int cookie);

        int InitDone();

        int InitHostShutdown();

        void Initialize(IStream initializeDoc);

        void Initialize(XmlElement initializeElement);

        int InitSetDbPath(string binaryPath, string globalFixPath, string globalVariablePath, string localPath, string dllName = "0", int ver = 0);

        int InitSetFlags(int flags);

        int InitSetHostAPI();

        int InitSetHostinformation(string key, string Value);

        int InitSetObjectstateFlags(string objectName, int flags);

        int InitSetObjectstatePropertyFlags(string objectName, string property, int flags);

        int InitSetSupportedHostactionObjects(string objectName);

        int InitSetSupportedHostactionObjectState(string objectName, string stateName);

        int InitSetSupportedHostactionProperty(string objectName, string property);

        bool IsVitaXConnected();

        void Login(string userId);

        int PopAsyncResult(string asyncCookie, out int callResult, out string jsonResult, object xml = null);

        int ShowBubble(string id, int timeout, string title, string skin, string content, string url);

        int StartVitaX(string vitaxPath, string loginJson = "");

        int StateBeginObjectState(string objectName, string objectId, string stateName, int actionId);

        int StateCallCustomfunction(string plugin, string function, string paramNameJson);

        int StateCallCustomfunctionAsync(string plugin, string function, string paramNameJson, out string asyncCookie);

        int StateCallCustomfunctionSynchronous(string plugin, string function, string paramNameJson, out string returnParamJson);

        int StateCallCustomfunctionSynchronous(string plugin, string function, string paramNameJson, out string returnParamJson, int hwndParent = -1, object xml = null, int maxStartTimeout = -1);

        int StateCallPluginFunction(string plugin, string function, bool synchronous, string p0, string p1, string p2, string p3, string p4, string p5, string p6, out string o0, out string o1, out string o2, out string o3, out string o4, out string o5, out string o6);

        int StateCommitObjectState(int stateId);

        int StateCommitObjectStateAsJson(string json);

        int StateSetObjectProperty(int stateId, string property, string Value);

        int StateSetParentObject(int stateId, string parentObjectName, string parentObjectId);
    }
}
