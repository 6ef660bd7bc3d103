using System;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using valvivex.lib.VelsaTo;

namespace raldezo.VelsaTo.Marschall {

    /// <summary>
    /// Proxy zpristupnujici Marschall connector Vitaxu
    /// </summary>
    public class ValvivexAssitConnectorAsync : IDpAsyncConnector, IDisposable {

        /// <summary>
        /// Marschall connector.
        /// </summary>
        private IDpAsyncConnector _connector;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public ValvivexAssitConnectorAsync(IDpAsyncConnector connector) {
            if (connector == null) {
                throw new ArgumentNullException("connector");
            }

            _connector = connector;
        }

        /// <summary>
        /// Build clear
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns></returns>
        public int BuildClear(string collectionName) {
            return _connector.BuildClear(collectionName);
        }

        /// <summary>
        /// Build clear all
        /// </summary>
        /// <returns></returns>
        public int BuildClearAll() {
            return _connector.BuildClearAll();
        }

        /// <summary>
        /// Build get
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns></returns>
        public string BuildGet(string collectionName) {
            return _connector.BuildGet(collectionName);
        }

        /// <summary>
        /// Build list add item.
        /// </summary>
        /// <param name="collectionName"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public int BuildListAddItem(string collectionName, string item) {
            return _connector.BuildListAddItem(collectionName, item);
        }

        /// <summary>
        /// Build list begin.
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns></returns>
        public int BuildListBegin(string collectionName) {
            return _connector.BuildListBegin(collectionName);
        }

        /// <summary>
        /// Build table add row.
        /// </summary>
        /// <param name="collectionName"></param>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p5"></param>
        /// <param name="p6"></param>
        /// <param name="p7"></param>
        /// <param name="p8"></param>
        /// <param name="p9"></param>
        /// <param name="p10"></param>
        /// <param name="p11"></param>
        /// <param name="p12"></param>
        /// <param name="p13"></param>
        /// <param name="p14"></param>
        /// <param name="p15"></param>
        /// <param name="p16"></param>
        /// <param name="p17"></param>
        /// <param name="p18"></param>
        /// <param name="p19"></param>
        /// <param name="p20"></param>
        /// <param name="p21"></param>
        /// <param name="p22"></param>
        /// <param name="p23"></param>
        /// <param name="p24"></param>
        /// <returns></returns>
        public int BuildTableAddRow(string collectionName, string p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10, string p11, string p12, string p13, string p14, string p15, string p16, string p17, string p18, string p19, string p20, string p21, string p22, string p23, string p24) {
            return _connector.BuildTableAddRow(collectionName, p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20, p21, p22, p23, p24);
        }

        /// <summary>
        /// Build table begin.
        /// </summary>
        /// <param name="collectionName"></param>
        /// <param name="columnRow"></param>
        /// <returns></returns>
        public int BuildTableBegin(string collectionName, int columnRow) {
            return _connector.BuildTableBegin(collectionName, columnRow);
        }

        /// <summary>
        /// Cancel async call.
        /// </summary>
        /// <param name="asyncCookie"></param>
        /// <returns></returns>
        public bool CancelAsync(string asyncCookie) {
            return _connector.CancelAsync(asyncCookie);
        }

        /// <summary>
        /// Enter message loop.
        /// </summary>
        public void DInitEnterMsgLoop() {
            _connector.DInitEnterMsgLoop();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose() {
            ((IDisposable)_connector).Dispose();
        }

        /// <summary>
        /// Set flags.
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="qtConnectionType"></param>
        /// <returns></returns>
        public int dpinternalSetFlags(int flags, int qtConnectionType) {
            return _connector.dpinternalSetFlags(flags, qtConnectionType);
        }

        /// <summary>
        /// Json operation.
        /// </summary>
        /// <param name="json"></param>
        public void DpJson(string json) {
            _connector.DpJson(json);
        }

        /// <summary>
        /// Register event listener.
        /// </summary>
        /// <param name="listener"></param>
        /// <returns></returns>
        public int EventListenerRegister(object listener) {
            return _connector.EventListenerRegister(listener);
        }

        /// <summary>
        /// Revoke event listener.
        /// </summary>
        /// <param name="cookie"></param>
        /// <returns></returns>
        public bool EventListenerRevoke(int cookie) {
            return _connector.EventListenerRevoke(cookie);
        }

        /// <summary>
        /// Init done.
        /// </summary>
        /// <returns></returns>
        public int InitDone() {
            return _connector.InitDone();
        }

        /// <summary>
        /// Init host shutdown.
        /// </summary>
        /// <returns></returns>
        public int InitHostShutdown() {
            return _connector.InitHostShutdown();
        }

        /// <summary>
        /// Provede inicializaci pomoci stream.
        /// </summary>
        /// <param name="initializeDoc"></param>
        public void Initialize(IStream initializeDoc) {
            _connector.Initialize(initializeDoc);
        }

        /// <summary>
        /// Provede inicializaci pomoci XML.
        /// </summary>
        /// <param name="initializeElement"></param>
        public void Initialize(XmlElement initializeElement) {
            _connector.Initialize(initializeElement);
        }

        /// <summary>
        /// Init db path.
        /// </summary>
        /// <param name="binaryPath"></param>
        /// <param name="globalFixPath"></param>
        /// <param name="globalVariablePath"></param>
        /// <param name="localPath"></param>
        /// <param name="dllName"></param>
        /// <param name="ver"></param>
        /// <returns></returns>
        public int InitSetDbPath(string binaryPath, string globalFixPath, string globalVariablePath, string localPath, string dllName = "0", int ver = 0) {
            return _connector.InitSetDbPath(binaryPath, globalFixPath, globalVariablePath, localPath, dllName, ver);
        }

        /// <summary>
        /// Init set flags.
        /// </summary>
        /// <param name="flags"></param>
        /// <returns></returns>
        public int InitSetFlags(int flags) {
            return _connector.InitSetFlags(flags);
        }

        /// <summary>
        /// Init host api.
        /// </summary>
        /// <returns></returns>
        public int InitSetHostAPI() {
            return _connector.InitSetHostAPI();
        }

        /// <summary>
        /// Init host information.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public int InitSetHostinformation(string key, string Value) {
            return _connector.InitSetHostinformation(key, Value);
        }

        /// <summary>
        /// Init object state flags.
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public int InitSetObjectstateFlags(string objectName, int flags) {
            return _connector.InitSetObjectstateFlags(objectName, flags);
        }

        /// <summary>
        /// Init object state property flags.
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="property"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public int InitSetObjectstatePropertyFlags(string objectName, string property, int flags) {
            return _connector.InitSetObjectstatePropertyFlags(objectName, property, flags);
        }

        /// <summary>
        /// Init set host action objects.
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public int InitSetSupportedHostactionObjects(string objectName) {
            return _connector.InitSetSupportedHostactionObjects(objectName);
        }

        /// <summary>
        /// Init set host action object state.
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public int InitSetSupportedHostactionObjectState(string objectName, string stateName) {
            return _connector.InitSetSupportedHostactionObjectState(objectName, stateName);
        }

        /// <summary>
        /// Init set host action property.
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        public int InitSetSupportedHostactionProperty(string objectName, string property) {
            return _connector.InitSetSupportedHostactionProperty(objectName, property);
        }

        /// <summary>
        /// Is Vitax connected?
        /// </summary>
        /// <returns></returns>
        public bool IsVitaXConnected() {
            return _connector.IsVitaXConnected();
        }

        /// <summary>
        /// Login.
        /// </summary>
        /// <param name="userId"></param>
        public void Login(string userId) {
            _connector.Login(userId);
        }

        /// <summary>
        /// Get async result.
        /// </summary>
        /// <param name="asyncCookie"></param>
        /// <param name="callResult"></param>
        /// <param name="jsonResult"></param>
        /// <param name="xml"></param>
        /// <returns></returns>
        public int PopAsyncResult(string asyncCookie, out int callResult, out string jsonResult, object xml = null) {
            return _connector.PopAsyncResult(asyncCookie, out callResult, out jsonResult, xml);
        }

        /// <summary>
        /// Show bubble.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="timeout"></param>
        /// <param name="title"></param>
        /// <param name="skin"></param>
        /// <param name="content"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public int ShowBubble(string id, int timeout, string title, string skin, string content, string url) {
            return _connector.ShowBubble(id, timeout, title, skin, content, url);
        }

        /// <summary>
        /// Start Vitax.
        /// </summary>
        /// <param name="vitaxPath"></param>
        /// <param name="loginJson"></param>
        /// <returns></returns>
        public int StartVitaX(string vitaxPath, string loginJson = "") {
            return _connector.StartVitaX(vitaxPath, loginJson);
        }

        /// <summary>
        /// State begin object state.
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="objectId"></param>
        /// <param name="stateName"></param>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public int StateBeginObjectState(string objectName, string objectId, string stateName, int actionId) {
            return _connector.StateBeginObjectState(objectName, objectId, stateName, actionId);
        }

        /// <summary>
        /// State call custom function.
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="function"></param>
        /// <param name="paramNameJson"></param>
        /// <returns></returns>
        public int StateCallCustomfunction(string plugin, string function, string paramNameJson) {
            return _connector.StateCallCustomfunction(plugin, function, paramNameJson);
        }

        /// <summary>
        /// State call custom function async.
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="function"></param>
        /// <param name="paramNameJson"></param>
        /// <param name="asyncCookie"></param>
        /// <returns></returns>
        public int StateCallCustomfunctionAsync(string plugin, string function, string paramNameJson, out string asyncCookie) {
            return _connector.StateCallCustomfunctionAsync(plugin, function, paramNameJson, out asyncCookie);
        }

        /// <summary>
        /// State call custom function synchronously.
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="function"></param>
        /// <param name="paramNameJson"></param>
        /// <param name="returnParamJson"></param>
        /// <returns></returns>
        public int StateCallCustomfunctionSynchronous(string plugin, string function, string paramNameJson, out string returnParamJson) {
            return _connector.StateCallCustomfunctionSynchronous(plugin, function, paramNameJson, out returnParamJson);
        }

        /// <summary>
        /// State call custom function synchronously.
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="function"></param>
        /// <param name="paramNameJson"></param>
        /// <param name="returnParamJson"></param>
        /// <param name="hwndParent"></param>
        /// <param name="xml"></param>
        /// <param name="maxStartTimeout"></param>
        /// <returns></returns>
        public int StateCallCustomfunctionSynchronous(string plugin, string function, string paramNameJson, out string returnParamJson, int hwndParent = -1, object xml = null, int maxStartTimeout = -1) {
            return _connector.StateCallCustomfunctionSynchronous(plugin, function, paramNameJson, out returnParamJson, hwndParent, xml, maxStartTimeout);
        }

        /// <summary>
        /// State call plugin function.
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="function"></param>
        /// <param name="synchronous"></param>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p5"></param>
        /// <param name="p6"></param>
        /// <param name="o0"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <param name="o3"></param>
        /// <param name="o4"></param>
        /// <param name="o5"></param>
        /// <param name="o6"></param>
        /// <returns></returns>
        public int StateCallPluginFunction(string plugin, string function, bool synchronous, string p0, string p1, string p2, string p3, string p4, string p5, string p6, out string o0, out string o1, out string o2, out string o3, out string o4, out string o5, out string o6) {
            return _connector.StateCallPluginFunction(plugin, function, synchronous, p0, p1, p2, p3, p4, p5, p6, out o0, out o1, out o2, out o3, out o4, out o5, out o6);
        }

        /// <summary>
        /// State commit object state.
        /// </summary>
        /// <param name="stateId"></param>
        /// <returns></returns>
        public int StateCommitObjectState(int stateId) {
            return _connector.StateCommitObjectState(stateId);
        }

        /// <summary>
        /// State commit object state as json.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public int StateCommitObjectStateAsJson(string json) {
            return _connector.StateCommitObjectStateAsJson(json);
        }

        /// <summary>
        /// State set object property.
        /// </summary>
        /// <param name="stateId"></param>
        /// <param name="property"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public int StateSetObjectProperty(int stateId, string property, string Value) {
            return _connector.StateSetObjectProperty(stateId, property, Value);
        }

        /// <summary>
        /// State set parent object.
        /// </summary>
        /// <param name="stateId"></param>
        /// <param name="parentObjectName"></param>
        /// <param name="parentObjectId"></param>
        /// <returns></returns>
        public int StateSetParentObject(int stateId, string parentObjectName, string parentObjectId) {
            return _connector.StateSetParentObject(stateId, parentObjectName, parentObjectId);
        }
    }
}
