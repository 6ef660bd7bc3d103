// Stands in for the assist engine "dialogtools.DpConnector.1" (IDpConnector, CLSID F1F107DC-ED45-4E57-86AC-677C214216D0):
// the outside COM object that 017's ValvivexAssitConnector creates and drives by late binding from its worker thread.
// Only the members that worker calls. It keeps what the host tells it (paths, host information, supported host actions,
// flags, object states, collections, scan results), runs the bubble manager's custom functions (addBubble, showBubble,
// closeBubble) and answers every custom-function call later, on its own event thread, with a
// "customfunctioncallbackfunction" event to the registered listeners (the member with DispId 999), as the engine does.
// The engine is reached as COM dispatch property gets: Create() gives the object with that face (see DispatchFace).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace dialogtools
{
    public class DpConnector
    {
        readonly object sync = new object();
        readonly Dictionary<int, object> listeners = new Dictionary<int, object>();
        readonly Dictionary<int, JObject> openStates = new Dictionary<int, JObject>();
        readonly Dictionary<string, List<string[]>> tables = new Dictionary<string, List<string[]>>();
        readonly Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>();
        readonly BlockingCollection<string> events = new BlockingCollection<string>();
        int lastListener, lastState = 100, lastCall;
        Thread eventThread;

        /// <summary>The engine as the code meets it (with the dispatch face).</summary>
        public static object Create() => DispatchFace.Create(typeof(DpConnector));

        public string[] DbPath { get; private set; }
        public bool HostApi { get; private set; }
        public bool Initialized { get; private set; }
        public int Flags { get; private set; }
        public Dictionary<string, string> HostInformation { get; } = new Dictionary<string, string>();
        /// <summary>"object", "object/state", "object.property" as the host declared them, with their flags.</summary>
        public Dictionary<string, int> SupportedHostactions { get; } = new Dictionary<string, int>();
        public List<JObject> CommittedStates { get; } = new List<JObject>();
        public List<string> PluginCalls { get; } = new List<string>();
        /// <summary>The bubbles by id, and whether each is shown.</summary>
        public Dictionary<string, bool> Bubbles { get; } = new Dictionary<string, bool>();
        public List<string> ClosedBubbles { get; } = new List<string>();
        /// <summary>The scan results by scan action id: the patient and the result document.</summary>
        public Dictionary<string, KeyValuePair<string, string>> ScanResults { get; } = new Dictionary<string, KeyValuePair<string, string>>();

        public int InitSetDbPath(string binaryPath, string globalFixPath, string globalVariablePath, string localPath, string dllName, int ver)
        {
            var paths = new[] { binaryPath, globalFixPath, globalVariablePath, localPath };
            if (!paths.All(Directory.Exists))
                return -1;
            DbPath = paths;
            return 0;
        }

        public int InitSetFlags(int flags) { Flags = flags; return 0; }
        public int InitSetHostinformation(string key, string value) { lock (sync) HostInformation[key] = value; return 0; }
        public int InitSetSupportedHostactionObjects(string objectName) => Declare(objectName, 0);
        public int InitSetSupportedHostactionObjectState(string objectName, string stateName) => Declare(objectName + "/" + stateName, 0);
        public int InitSetSupportedHostactionProperty(string objectName, string property) => Declare(objectName + "." + property, 0);
        public int InitSetObjectstateFlags(string objectName, int flags) => Declare(objectName, flags);
        public int InitSetObjectstatePropertyFlags(string objectName, string property, int flags) => Declare(objectName + "." + property, flags);
        public int InitSetHostAPI() { HostApi = true; return 0; }
        public void DInitEnterMsgLoop() { }

        int Declare(string key, int flags)
        {
            lock (sync) SupportedHostactions[key] = flags;
            return 0;
        }

        /// <summary>Ends the host's set-up; the engine announces the host to its listeners.</summary>
        public int InitDone()
        {
            if (DbPath == null)
                return -1;
            Initialized = true;
            Raise(new JObject { ["name"] = "host", ["state"] = "new" });
            return 0;
        }

        /// <summary>Ends the host's session: the engine takes no custom-function calls until the next InitDone.</summary>
        public int InitHostShutdown() { Initialized = false; return 0; }

        public int EventListenerRegister(object listener)
        {
            lock (sync)
            {
                listeners[++lastListener] = listener;
                return lastListener;
            }
        }

        // object states: begun, given a parent and properties, committed
        public int StateBeginObjectState(string objectName, string objectId, string stateName, int actionId)
        {
            lock (sync)
            {
                openStates[++lastState] = new JObject { ["name"] = objectName, ["id"] = objectId, ["state"] = stateName, ["actionid"] = actionId, ["properties"] = new JObject() };
                return lastState;
            }
        }

        public int StateSetParentObject(int stateId, string parentObjectName, string parentObjectId) =>
            WithState(stateId, s => s["parent"] = new JObject { ["name"] = parentObjectName, ["id"] = parentObjectId });

        public int StateSetObjectProperty(int stateId, string property, string value) =>
            WithState(stateId, s => ((JObject)s["properties"])[property] = value);

        public int StateCommitObjectState(int stateId)
        {
            lock (sync)
            {
                if (!openStates.TryGetValue(stateId, out var state))
                    return -1;
                openStates.Remove(stateId);
                CommittedStates.Add(state);
                return 0;
            }
        }

        public int StateCommitObjectStateAsJson(string json)
        {
            var state = JObject.Parse(json);
            lock (sync) CommittedStates.Add(state);
            return 0;
        }

        int WithState(int stateId, Action<JObject> change)
        {
            lock (sync)
            {
                if (!openStates.TryGetValue(stateId, out var state))
                    return -1;
                change(state);
                return 0;
            }
        }

        // collections the host builds: tables of rows and lists of items, read back as JSON
        public int BuildTableBegin(string collectionName, int columnRow)
        {
            lock (sync) { lists.Remove(collectionName); tables[collectionName] = new List<string[]>(); }
            return 0;
        }

        public int BuildTableAddRow(string collectionName, string p0, string p1, string p2, string p3, string p4, string p5, string p6,
            string p7, string p8, string p9, string p10, string p11, string p12, string p13, string p14, string p15, string p16,
            string p17, string p18, string p19, string p20, string p21, string p22, string p23, string p24)
        {
            var row = new[] { p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20, p21, p22, p23, p24 };
            int used = row.Length;
            while (used > 0 && row[used - 1] == null)
                used--;
            lock (sync)
            {
                if (!tables.TryGetValue(collectionName, out var table))
                    return -1;
                table.Add(row.Take(used).ToArray());
            }
            return 0;
        }

        public int BuildListBegin(string collectionName)
        {
            lock (sync) { tables.Remove(collectionName); lists[collectionName] = new List<string>(); }
            return 0;
        }

        public int BuildListAddItem(string collectionName, string item)
        {
            lock (sync)
            {
                if (!lists.TryGetValue(collectionName, out var list))
                    return -1;
                list.Add(item);
            }
            return 0;
        }

        public string BuildGet(string collectionName)
        {
            lock (sync)
            {
                if (tables.TryGetValue(collectionName, out var table))
                    return new JArray(table.Select(r => new JArray(r))).ToString(Newtonsoft.Json.Formatting.None);
                if (lists.TryGetValue(collectionName, out var list))
                    return new JArray(list).ToString(Newtonsoft.Json.Formatting.None);
                return "null";
            }
        }

        public int BuildClear(string collectionName)
        {
            lock (sync)
                return tables.Remove(collectionName) | lists.Remove(collectionName) ? 0 : -1;
        }

        public int BuildClearAll()
        {
            lock (sync) { tables.Clear(); lists.Clear(); }
            return 0;
        }

        public int SendScanQueryResult(string scanActionId, string patientId, byte[] result)
        {
            lock (sync) ScanResults[scanActionId] = new KeyValuePair<string, string>(patientId, Encoding.UTF8.GetString(result));
            return 0;
        }

        /// <summary>A plugin function: runs as a custom function does; its result goes out in o0.</summary>
        public int StateCallPluginFunction(string plugin, string function, bool synchronous, string p0, string p1, string p2, string p3,
            string p4, string p5, string p6, out string o0, out string o1, out string o2, out string o3, out string o4, out string o5, out string o6)
        {
            o1 = o2 = o3 = o4 = o5 = o6 = "";
            lock (sync) PluginCalls.Add(plugin + ":" + function);
            var error = Perform(plugin, function, new JArray(p0, p1, p2, p3, p4, p5, p6), out var result);
            o0 = result.ToString(Newtonsoft.Json.Formatting.None);
            return error;
        }

        /// <summary>
        /// Starts a custom function: gives its call id at once and its result later, as a
        /// "customfunctioncallbackfunction" event with that call id. Parameters that are no JSON fail the call.
        /// </summary>
        public int StateCallCustomfunction(string plugin, string function, string paramNameJson, out string asyncCookie, out string errorMessage)
        {
            if (!Initialized)
            {
                asyncCookie = "";
                errorMessage = "the host's initialization is not done";
                return 1;
            }
            var parameters = JToken.Parse(paramNameJson);
            asyncCookie = "dp-" + Interlocked.Increment(ref lastCall);
            errorMessage = "";
            var error = Perform(plugin, function, parameters, out var result);
            Raise(new JObject { ["type"] = "customfunctioncallbackfunction", ["callid"] = asyncCookie, ["error"] = error, ["json"] = result });
            return 0;
        }

        int Perform(string plugin, string function, JToken parameters, out JObject result)
        {
            result = new JObject();
            if (plugin != "bubblemanager" && plugin != "host:bubblemanager")
                return Fail(result, "unknown plugin " + plugin);
            var id = (string)parameters["id"];
            result["id"] = id;
            lock (sync)
            {
                switch (function)
                {
                    case "addBubble":
                        Bubbles[id] = false;
                        return 0;
                    case "showBubble":
                    case "closeBubble":
                        if (!Bubbles.ContainsKey(id))
                            return Fail(result, "unknown bubble " + id);
                        if (function == "showBubble")
                            Bubbles[id] = true;
                        else
                        {
                            Bubbles.Remove(id);
                            ClosedBubbles.Add(id);
                        }
                        return 0;
                    default:
                        return Fail(result, "unknown function " + plugin + ":" + function);
                }
            }
        }

        static int Fail(JObject result, string message)
        {
            result["errormessage"] = message;
            result["errorcode"] = "1";
            return 1;
        }

        /// <summary>Sends an event to every listener, in order, from the engine's event thread.</summary>
        void Raise(JObject message)
        {
            lock (sync)
            {
                if (eventThread == null)
                {
                    eventThread = new Thread(DeliverEvents) { IsBackground = true, Name = "DpConnector events" };
                    eventThread.Start();
                }
            }
            events.Add(message.ToString(Newtonsoft.Json.Formatting.None));
        }

        void DeliverEvents()
        {
            foreach (var json in events.GetConsumingEnumerable())
            {
                object[] targets;
                lock (sync) targets = listeners.Values.ToArray();
                foreach (var listener in targets)
                {
                    var member = listener.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<DispIdAttribute>()?.Value == 999);
                    try { member?.Invoke(listener, new object[] { json }); }
                    catch (TargetInvocationException) { }
                }
            }
        }
    }
}
