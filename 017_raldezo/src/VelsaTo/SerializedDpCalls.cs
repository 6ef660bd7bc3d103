/*
 * Defines the command objects for calls into an external connector, and a single consumer thread
 * that runs those commands one at a time in arrival order. Producers put a command on a normal or
 * a priority queue and add one token to a blocking collection. ConsumerProc takes one token per
 * command, prefers priority commands, dispatches on getType() and passes the fields on to a
 * connector that exists only while the thread runs. Object-state calls are linked through a map
 * from caller-chosen state ids to connector ids. Custom-function calls run under a shared mutex,
 * and their results are queued for polling and announced by an event.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

namespace raldezo.VelsaTo
{
  /// <summary>
  /// Carries no arguments; ConsumerProc turns it into connector.BuildClearAll(), and its empty
  /// ToString leaves only the type in the trace lines.
  /// </summary>
  public class BuildClearAll_Call : ISerializedDpCall
  {
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_BuildClearAll;
    }


    public override string ToString()
    {
      return ("");
    }


    public BuildClearAll_Call() { }
  }

  /// <summary>
  /// Names the collection that connector.BuildClear should empty; the consumer reads collectionName
  /// directly, so it must be set before the command is enqueued.
  /// </summary>
  public class BuildClear_Call : ISerializedDpCall
  {
    public string collectionName;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_BuildClear;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("collectionName=" + collectionName);
      return (sb.ToString());
    }


    public BuildClear_Call() { }
  }

  /// <summary>
  /// Asks the connector for a built collection; the consumer calls BuildGet without storing a
  /// return code, so its "command:done" trace shows the initial -1.
  /// </summary>
  public class BuildGet_Call : ISerializedDpCall
  {
    public string collectionName;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_BuildGet;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("collectionName=" + collectionName);
      return (sb.ToString());
    }


    public BuildGet_Call() { }
  }

  /// <summary>
  /// Adds one item to a list collection; the list is expected to have been opened by a
  /// BuildListBegin_Call with the same collectionName that came earlier in the same queue.
  /// </summary>
  public class BuildListAddItem_Call : ISerializedDpCall
  {
    public string collectionName;
    public string item;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_BuildListAddItem;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("collectionName=" + collectionName);
      sb.Append(", item=" + item);
      return (sb.ToString());
    }


    public BuildListAddItem_Call() { }
  }

  /// <summary>
  /// Opens a list collection by name; later BuildListAddItem_Call commands on the same queue fill
  /// it in the order they are dequeued.
  /// </summary>
  public class BuildListBegin_Call : ISerializedDpCall
  {
    public string collectionName;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_BuildListBegin;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("collectionName=" + collectionName);
      return (sb.ToString());
    }


    public BuildListBegin_Call() { }
  }

  /// <summary>
  /// One table row of up to 25 string cells, p0 to p24, passed positionally to
  /// connector.BuildTableAddRow in numeric order. The fields are declared in text order (p0, p1,
  /// p10, ...), but both the dispatch and ToString use numeric order, so p2 is the third cell.
  /// </summary>
  public class BuildTableAddRow_Call : ISerializedDpCall
  {
    public string collectionName;
    public string p0;
    public string p1;
    public string p10;
    public string p11;
    public string p12;
    public string p13;
    public string p14;
    public string p15;
    public string p16;
    public string p17;
    public string p18;
    public string p19;
    public string p2;
    public string p20;
    public string p21;
    public string p22;
    public string p23;
    public string p24;
    public string p3;
    public string p4;
    public string p5;
    public string p6;
    public string p7;
    public string p8;
    public string p9;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_BuildTableAddRow;
    }


    /// <summary>
    /// Emits the cells in numeric order; an unset cell is null, and string concatenation turns it
    /// into an empty value such as ", p5=".
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("collectionName=" + collectionName);
      sb.Append(", p0=" + p0);
      sb.Append(", p1=" + p1);
      sb.Append(", p2=" + p2);
      sb.Append(", p3=" + p3);
      sb.Append(", p4=" + p4);
      sb.Append(", p5=" + p5);
      sb.Append(", p6=" + p6);
      sb.Append(", p7=" + p7);
      sb.Append(", p8=" + p8);
      sb.Append(", p9=" + p9);
      sb.Append(", p10=" + p10);
      sb.Append(", p11=" + p11);
      sb.Append(", p12=" + p12);
      sb.Append(", p13=" + p13);
      sb.Append(", p14=" + p14);
      sb.Append(", p15=" + p15);
      sb.Append(", p16=" + p16);
      sb.Append(", p17=" + p17);
      sb.Append(", p18=" + p18);
      sb.Append(", p19=" + p19);
      sb.Append(", p20=" + p20);
      sb.Append(", p21=" + p21);
      sb.Append(", p22=" + p22);
      sb.Append(", p23=" + p23);
      sb.Append(", p24=" + p24);
      return (sb.ToString());
    }


    public BuildTableAddRow_Call() { }
  }

  /// <summary>
  /// Opens a table collection; columnRow is an int passed unchanged to connector.BuildTableBegin,
  /// and rows follow as BuildTableAddRow_Call commands.
  /// </summary>
  public class BuildTableBegin_Call : ISerializedDpCall
  {
    public string collectionName;
    public int columnRow;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_BuildTableBegin;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("collectionName=" + collectionName);
      sb.Append(", columnRow=" + columnRow.ToString());
      return (sb.ToString());
    }


    public BuildTableBegin_Call() { }
  }

  /// <summary>
  /// Makes the consumer call connector.DInitEnterMsgLoop(); that call returns no code, so retCode
  /// stays -1 for this command.
  /// </summary>
  public class DInitEnterMsgLoop_Call : ISerializedDpCall
  {
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_DInitEnterMsgLoop;
    }


    public override string ToString()
    {
      return ("");
    }


    public DInitEnterMsgLoop_Call() { }
  }

  /// <summary>
  /// Both fields are private and no constructor sets them, so ToString prints their default of 0;
  /// the consumer's case for this type only casts it.
  /// </summary>
  public class dpinternalSetFlags_Call : ISerializedDpCall
  {
    private int flags;
    private int qtConnectionType;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_dpinternalSetFlags;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("flags=" + flags.ToString());
      sb.Append(", qtConnectionType=" + qtConnectionType.ToString());
      return (sb.ToString());
    }


    public dpinternalSetFlags_Call() { }
  }

  /// <summary>
  /// Triggers connector.InitDone(); like the other Init commands it is forwarded only while the DLL
  /// path check passes or before any path is known.
  /// </summary>
  public class InitDone_Call : ISerializedDpCall
  {
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitDone;
    }


    public override string ToString()
    {
      return ("");
    }


    public InitDone_Call() { }
  }

  /// <summary>
  /// Shutdown request; when connector.InitHostShutdown returns 0, or the command is skipped with -2
  /// because the DLL file is missing, ConsumerProc leaves its loop and disposes the connector.
  /// </summary>
  public class InitHostShutdown_Call : ISerializedDpCall
  {
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitHostShutdown;
    }


    public override string ToString()
    {
      return ("");
    }


    public InitHostShutdown_Call() { }
  }

  /// <summary>
  /// Besides being forwarded, the first command of this type also fixes the DLL path the consumer
  /// checks before every later command: binaryPath combined with dllName. With binaryPath "bin" and
  /// dllName "a.dll", Path.Combine gives "bin" plus the platform separator plus "a.dll".
  /// </summary>
  public class InitSetDbPath_Call : ISerializedDpCall
  {
    public string binaryPath;
    public string dllName;
    public string globalFixPath;
    public string globalVariablePath;
    public string localPath;
    public int ver;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetDbPath;
    }


    /// <summary>
    /// Lists the fields in a different order from the connector call; ver is printed with
    /// int.ToString.
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("binaryPath=" + binaryPath);
      sb.Append(", globalFixPath=" + globalFixPath);
      sb.Append(", globalVariablePath=" + globalVariablePath);
      sb.Append(", localPath=" + localPath);
      sb.Append(", dllName=" + dllName);
      sb.Append(", ver=" + ver.ToString());
      return (sb.ToString());
    }


    public InitSetDbPath_Call() { }
  }

  /// <summary>
  /// Passes an int flag set to connector.InitSetFlags without changing it.
  /// </summary>
  public class InitSetFlags_Call : ISerializedDpCall
  {
    public int flags;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetFlags;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("flags=" + flags.ToString());
      return (sb.ToString());
    }


    public InitSetFlags_Call() { }
  }

  /// <summary>
  /// Has no fields; the consumer calls connector.InitSetHostAPI() with no arguments.
  /// </summary>
  public class InitSetHostAPI_Call : ISerializedDpCall
  {
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetHostAPI;
    }


    public override string ToString()
    {
      return ("");
    }


    public InitSetHostAPI_Call() { }
  }

  /// <summary>
  /// Sends one key/value pair to connector.InitSetHostinformation; several pairs need several
  /// commands, and they are applied in queue order.
  /// </summary>
  public class InitSetHostinformation_Call : ISerializedDpCall
  {
    public string key;
    public string value;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetHostinformation;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("key=" + key);
      sb.Append(", value=" + value);
      return (sb.ToString());
    }


    public InitSetHostinformation_Call() { }
  }

  /// <summary>
  /// Pairs an object name with an int flag set for connector.InitSetObjectstateFlags.
  /// </summary>
  public class InitSetObjectstateFlags_Call : ISerializedDpCall
  {
    public int flags;
    public string objectName;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetObjectstateFlags;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("objectName=" + objectName);
      sb.Append(", flags=" + flags.ToString());
      return (sb.ToString());
    }


    public InitSetObjectstateFlags_Call() { }
  }

  /// <summary>
  /// Like InitSetObjectstateFlags_Call, but the flags apply to one property of the named object.
  /// </summary>
  public class InitSetObjectstatePropertyFlags_Call : ISerializedDpCall
  {
    public int flags;
    public string objectName;
    public string property;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetObjectstatePropertyFlags;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("objectName=" + objectName);
      sb.Append(", property=" + property);
      sb.Append(", flags=" + flags.ToString());
      return (sb.ToString());
    }


    public InitSetObjectstatePropertyFlags_Call() { }
  }

  /// <summary>
  /// Declares one supported state for a named object; the consumer passes objectName and stateName
  /// in that order.
  /// </summary>
  public class InitSetSupportedHostactionObjectState_Call : ISerializedDpCall
  {
    public string objectName;
    public string stateName;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetSupportedHostactionObjectState;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("objectName=" + objectName);
      sb.Append(", stateName=" + stateName);
      return (sb.ToString());
    }


    public InitSetSupportedHostactionObjectState_Call() { }
  }

  /// <summary>
  /// Declares a supported object by name to the connector.
  /// </summary>
  public class InitSetSupportedHostactionObjects_Call : ISerializedDpCall
  {
    public string objectName;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetSupportedHostactionObjects;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("objectName=" + objectName);
      return (sb.ToString());
    }


    public InitSetSupportedHostactionObjects_Call() { }
  }

  /// <summary>
  /// Declares a supported property of a named object to the connector.
  /// </summary>
  public class InitSetSupportedHostactionProperty_Call : ISerializedDpCall
  {
    public string objectName;
    public string property;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_InitSetSupportedHostactionProperty;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("objectName=" + objectName);
      sb.Append(", property=" + property);
      return (sb.ToString());
    }


    public InitSetSupportedHostactionProperty_Call() { }
  }

  /// <summary>
  /// Base of every command. getType() is the only thing ConsumerProc uses to pick the concrete type
  /// to cast to, so a subclass must return the enum value that matches its own class, or the cast
  /// in the switch throws InvalidCastException.
  /// </summary>
  public abstract class ISerializedDpCall
  {
    public abstract SerializedDpCall getType();


    /// <summary>
    /// Maps the command kind to a readable name for logging. Three kinds, the custom-function and
    /// query-result ones, return their enum names with the "sdc_" prefix; the others return the
    /// name without it, and any value not listed gives "unknown".
    /// </summary>
    public virtual string GetTypeName()
    {
      string retval;

      switch (getType())
      {
      case SerializedDpCall.sdc_InitSetDbPath:
        retval = "InitSetDbPath";
        break;
      case SerializedDpCall.sdc_InitSetHostinformation:
        retval = "InitSetHostinformation";
        break;
      case SerializedDpCall.sdc_InitSetSupportedHostactionObjects:
        retval = "InitSetSupportedHostactionObjects";
        break;
      case SerializedDpCall.sdc_InitSetSupportedHostactionObjectState:
        retval = "InitSetSupportedHostactionObjectState";
        break;
      case SerializedDpCall.sdc_InitSetSupportedHostactionProperty:
        retval = "InitSetSupportedHostactionProperty";
        break;
      case SerializedDpCall.sdc_InitSetObjectstateFlags:
        retval = "InitSetObjectstateFlags";
        break;
      case SerializedDpCall.sdc_InitSetObjectstatePropertyFlags:
        retval = "InitSetObjectstatePropertyFlags";
        break;
      case SerializedDpCall.sdc_InitSetHostAPI:
        retval = "InitSetHostAPI";
        break;
      case SerializedDpCall.sdc_DInitEnterMsgLoop:
        retval = "DInitEnterMsgLoop";
        break;
      case SerializedDpCall.sdc_InitDone:
        retval = "InitDone";
        break;
      case SerializedDpCall.sdc_InitHostShutdown:
        retval = "InitHostShutdown";
        break;
      case SerializedDpCall.sdc_StateBeginObjectState:
        retval = "StateBeginObjectState";
        break;
      case SerializedDpCall.sdc_StateSetParentObject:
        retval = "StateSetParentObject";
        break;
      case SerializedDpCall.sdc_StateSetObjectProperty:
        retval = "StateSetObjectProperty";
        break;
      case SerializedDpCall.sdc_StateCommitObjectState:
        retval = "StateCommitObjectState";
        break;
      case SerializedDpCall.sdc_StateCommitObjectStateAsJson:
        retval = "StateCommitObjectStateAsJson";
        break;
      case SerializedDpCall.sdc_StateCallPluginFunction:
        retval = "StateCallPluginFunction";
        break;
      case SerializedDpCall.sdc_BuildTableBegin:
        retval = "BuildTableBegin";
        break;
      case SerializedDpCall.sdc_BuildTableAddRow:
        retval = "BuildTableAddRow";
        break;
      case SerializedDpCall.sdc_BuildListBegin:
        retval = "BuildListBegin";
        break;
      case SerializedDpCall.sdc_BuildListAddItem:
        retval = "BuildListAddItem";
        break;
      case SerializedDpCall.sdc_BuildGet:
        retval = "BuildGet";
        break;
      case SerializedDpCall.sdc_BuildClear:
        retval = "BuildClear";
        break;
      case SerializedDpCall.sdc_BuildClearAll:
        retval = "BuildClearAll";
        break;
      case SerializedDpCall.sdc_dpinternalSetFlags:
        retval = "dpinternalSetFlags";
        break;
      case SerializedDpCall.sdc_InitSetFlags:
        retval = "InitSetFlags";
        break;
      case SerializedDpCall.sdc_StateCallCustomfunctionSynchronous:
        retval = "sdc_StateCallCustomfunctionSynchronous";
        break;
      case SerializedDpCall.sdc_SendQueryResultToAssist:
        retval = "sdc_SendQueryResultToAssist";
        break;
      case SerializedDpCall.sdc_StateCallCustomfunction:
        retval = "sdc_StateCallCustomfunction";
        break;
      default:
        retval = "unknown";
        break;
      }

      return (retval);
    }
  }

  /// <summary>
  /// Passes a query and its result to the connector. ToString calls ToString on both objects, so
  /// both must be set before this command reaches a trace line.
  /// </summary>
  public class SendQueryResultToAssist_Call : ISerializedDpCall
  {
    public IPatientScanQuery Query;
    public IScanQueryResult QueryResult;
    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_SendQueryResultToAssist;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("query=" + Query.ToString());
      sb.Append(";queryResult=" + QueryResult.ToString());
      return (sb.ToString());
    }


    public SendQueryResultToAssist_Call() { }
  }

  /// <summary>
  /// Opens an object state. VirtualState is the key under which the consumer stores the connector's
  /// id for the state; later state commands carry that same key in their stateId to address it.
  /// </summary>
  public class StateBeginObjectState_Call : ISerializedDpCall
  {
    public int actionId;
    public string objectId;
    public string objectName;
    public int stateId;
    public string stateName;
    public int VirtualState;


    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_StateBeginObjectState;
    }


    /// <summary>
    /// VirtualState is not printed, so traces show the caller's stateId field and not the key that
    /// the consumer actually stores.
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("objectName=" + objectName);
      sb.Append(", objectId=" + objectId);
      sb.Append(", stateName=" + stateName);
      sb.Append(", actionId=" + actionId.ToString());
      sb.Append(", stateId=" + stateId.ToString());
      return (sb.ToString());
    }


    public StateBeginObjectState_Call() { }
  }

  /// <summary>
  /// Immutable custom-function request. It implements IStateCallCustomfunction_Call so the consumer
  /// handles it in the same branch as sdc_StateCallCustomfunction commands, reading only Plugin,
  /// Function, ParamNameJson and AsyncCookie.
  /// </summary>
  public class StateCallCustomfunctionSynchronous_Call : ISerializedDpCall, IStateCallCustomfunction_Call
  {
    /// <summary>
    /// The caller's cookie, copied into the queued result so the caller can match a result to its
    /// request.
    /// </summary>
    private string asyncCookie;
    private string function;
    private string paramNameJson;
    private string plugin;


    /// <summary>
    /// Note that the parameter order (cookie, plugin, function, json) differs from the order of the
    /// connector call, which is plugin, function, json.
    /// </summary>
    public StateCallCustomfunctionSynchronous_Call(string _asyncCookie,
        string _plugin, string _function, string _paramNameJson)
    {
      asyncCookie = _asyncCookie;
      function = _function;
      paramNameJson = _paramNameJson;
      plugin = _plugin;
    }

    public string AsyncCookie
    {
      get { return (asyncCookie); }
    }

    public string Function
    {
      get { return (function); }
    }

    public string ParamNameJson
    {
      get { return (paramNameJson); }
    }

    public string Plugin
    {
      get { return (plugin); }
    }


    public override SerializedDpCall getType()
    {
      return SerializedDpCall.sdc_StateCallCustomfunctionSynchronous;
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("plugin=" + Plugin);
      sb.Append(", function=" + Function);
      sb.Append(", paramNameJson=" + ParamNameJson);
      sb.Append(", asyncCookie=" + AsyncCookie);
      return (sb.ToString());
    }
  }

  /// <summary>
  /// Owns the queues between producer threads and one consumer thread. Commands go in through
  /// commandsEnqueue or priorityCommandsEnqueue; ConsumerProc runs them until the token is
  /// cancelled or shutdown completes, and TryPopStateCallCustomfunctionResult hands custom-function
  /// results back.
  /// </summary>
  public class ValvivexAssitConnectorThread
  {
    /// <summary>
    /// Normal-priority commands, dequeued first in, first out only when priorityCommands is empty.
    /// </summary>
    private ConcurrentQueue<ISerializedDpCall> commands = new ConcurrentQueue<ISerializedDpCall>();
    /// <summary>
    /// Counts pending commands, with one token per enqueued command. Take blocks the consumer until
    /// a token exists or the cancellation token fires, so the command queues themselves are never
    /// polled in a busy loop.
    /// </summary>
    private BlockingCollection<object> commandsQueue = new BlockingCollection<object>();
    private ConcurrentQueue<ISerializedDpCall> priorityCommands = new ConcurrentQueue<ISerializedDpCall>();
    /// <summary>
    /// Held by the consumer while it runs a custom function and publishes the result. Other code
    /// can take it through StateCallCustomfunctionMutex to keep such calls from starting until it
    /// is released.
    /// </summary>
    private Mutex stateCallCustomfunctionMutex = new Mutex();

    /// <summary>
    /// Custom-function results wait here until a caller removes them with
    /// TryPopStateCallCustomfunctionResult; nothing else removes them.
    /// </summary>
    private ConcurrentQueue<StateCallCustomfunction_Result> stateCallCustomfunctionResultQueue = new ConcurrentQueue<StateCallCustomfunction_Result>();

    /// <summary>
    /// Cancels the blocking Take and the wait for the mutex in ConsumerProc.
    /// </summary>
    private CancellationToken token;

    /// <summary>
    /// Trace switch named after the lower-cased class name; every Trace.WriteLineIf in this class
    /// is gated by its Enabled value.
    /// </summary>
    private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ValvivexAssitConnectorThread).Name.ToLowerInvariant(),
        "Protokoluje rozhranni " + typeof(ValvivexAssitConnectorThread).ToString(), "1");

    /// <summary>
    /// Raised on the consumer thread after each result is enqueued, while the mutex is still held;
    /// exceptions from handlers are logged and do not stop the consumer.
    /// </summary>
    public event Action StateCallCustomfunctionResultQueueChanged;

    public ValvivexAssitConnectorThread(CancellationToken token)
    {
      this.token = token;
    }

    /// <summary>
    /// Exposes the mutex itself, so code outside this class can share the lock with the consumer.
    /// </summary>
    public Mutex StateCallCustomfunctionMutex
    {
      get { return (stateCallCustomfunctionMutex); }
    }


    /// <summary>
    /// The command goes into its queue before the token is added, so when Take returns, the
    /// matching command is already visible to TryDequeue.
    /// </summary>
    public void commandsEnqueue(ISerializedDpCall command)
    {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+commandsEnqueue|{1}|{2}",
          ssIntf.DisplayName, DateTime.Now.ToString("o"), command));
      commands.Enqueue(command);
      commandsQueue.Add(new object());
      Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-commandsEnqueue|{1}|{2}",
          ssIntf.DisplayName, DateTime.Now.ToString("o"), command));
    }


    /// <summary>
    /// Matches the ParameterizedThreadStart signature; listener is handed to the connector's
    /// EventListenerRegister before any command runs. The connector is created here and disposed
    /// when the loop exits, so every connector call happens on this thread.
    /// </summary>
    public void ConsumerProc(object listener)
    {
      Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ValvivexAssitConnector.ThreadStart|{1}",
          ssIntf.DisplayName, DateTime.Now.ToString("o")));

      try
      {
        string currentDllName = null;
        // Created here but not read by any of the code that follows.
        VitaxCallCache vitaxCache = new VitaxCallCache();
        // Maps the key a StateBeginObjectState_Call holds in VirtualState to the id the connector
        // returned. For example, Begin with VirtualState 7 returning 42 stores 7 to 42;
        // SetObjectProperty with stateId 7 then calls the connector with 42, and Commit with
        // stateId 7 commits 42 and removes key 7.
        Dictionary<int, int> stategsMap = new Dictionary<int, int>();


        using (ValvivexAssitConnector connector = new ValvivexAssitConnector())
        {
          // Registration happens once, before the first Take, so the listener is in place for
          // every command.
          connector.EventListenerRegister(listener);

          while (true)
          {
            try
            {
              // Blocks until a token is available. If the token is cancelled, this throws
              // OperationCanceledException, which ends the loop through the catch below.
              commandsQueue.Take(token);
              ISerializedDpCall command;

              // Priority commands are always taken before normal ones, so a priority command
              // enqueued later can still run earlier; if neither queue yields a command, the loop
              // ends.
              if (priorityCommands.TryDequeue(out command) == false)
                if (commands.TryDequeue(out command) == false)
                  break;

              // Cases that do not assign a value, such as StateBeginObjectState, DInitEnterMsgLoop
              // and BuildGet, leave -1 here, and that is what the done trace shows.
              int retCode = -1;

              Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                  "[{0}]|command:before|{1}|{2}|{3}|{4}", ssIntf.DisplayName,
                  DateTime.Now.ToString("o"), command, command.getType(), command.getType()));


              // Only the first InitSetDbPath fixes the path, because currentDllName stays non-null
              // for the rest of this run; later InitSetDbPath commands are still forwarded but do
              // not change the path that is checked.
              if ((currentDllName == null) &&
                  (command.getType() == SerializedDpCall.sdc_InitSetDbPath))
              {
                InitSetDbPath_Call command1 = (InitSetDbPath_Call)command;
                currentDllName = System.IO.Path.Combine(command1.binaryPath, command1.dllName);
              }

              // Checked before every command once a path is known. While the file is missing, each
              // command is skipped with -2, including the first InitSetDbPath itself; before any
              // path is known, commands go straight to the connector.
              if ((currentDllName != null) && (System.IO.File.Exists(currentDllName) == false))
              {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                    "[{0}]|dllPath does NOT exists|{1}|{2}", ssIntf.DisplayName,
                    DateTime.Now.ToString("o"), currentDllName));
                retCode = -2;
              }
              else
              {
                switch (command.getType())
                {
                case SerializedDpCall.sdc_InitSetDbPath:
                  {
                    InitSetDbPath_Call command1 = (InitSetDbPath_Call)command;
                    retCode = connector.InitSetDbPath(command1.binaryPath,
                        command1.globalFixPath, command1.globalVariablePath, command1.localPath,
                        command1.dllName, command1.ver);
                  }
                  break;
                case SerializedDpCall.sdc_InitSetHostinformation:
                  {
                    InitSetHostinformation_Call command1 = (InitSetHostinformation_Call)command;
                    retCode = connector.InitSetHostinformation(command1.key, command1.value);
                  }
                  break;
                case SerializedDpCall.sdc_InitSetSupportedHostactionObjects:
                  {
                    InitSetSupportedHostactionObjects_Call command1 = (InitSetSupportedHostactionObjects_Call)command;
                    retCode = connector.InitSetSupportedHostactionObjects(command1.objectName);
                  }
                  break;
                case SerializedDpCall.sdc_InitSetSupportedHostactionObjectState:
                  {
                    InitSetSupportedHostactionObjectState_Call command1 = (InitSetSupportedHostactionObjectState_Call)command;
                    retCode = connector.InitSetSupportedHostactionObjectState(command1.objectName,
                        command1.stateName);
                  }
                  break;
                case SerializedDpCall.sdc_InitSetSupportedHostactionProperty:
                  {
                    InitSetSupportedHostactionProperty_Call command1 = (InitSetSupportedHostactionProperty_Call)command;
                    retCode = connector.InitSetSupportedHostactionProperty(command1.objectName,
                        command1.property);
                  }
                  break;
                case SerializedDpCall.sdc_InitSetObjectstateFlags:
                  {
                    InitSetObjectstateFlags_Call command1 = (InitSetObjectstateFlags_Call)command;
                    retCode = connector.InitSetObjectstateFlags(command1.objectName, command1.flags);
                  }
                  break;
                case SerializedDpCall.sdc_InitSetObjectstatePropertyFlags:
                  {
                    InitSetObjectstatePropertyFlags_Call command1 = (InitSetObjectstatePropertyFlags_Call)command;
                    retCode = connector.InitSetObjectstatePropertyFlags(command1.objectName,
                        command1.property, command1.flags);
                  }
                  break;
                case SerializedDpCall.sdc_InitSetHostAPI:
                  {
                    InitSetHostAPI_Call command1 = (InitSetHostAPI_Call)command;
                    retCode = connector.InitSetHostAPI();
                  }
                  break;
                case SerializedDpCall.sdc_DInitEnterMsgLoop:
                  {
                    DInitEnterMsgLoop_Call command1 = (DInitEnterMsgLoop_Call)command;
                    connector.DInitEnterMsgLoop();
                  }
                  break;
                case SerializedDpCall.sdc_InitDone:
                  {
                    InitDone_Call command1 = (InitDone_Call)command;
                    retCode = connector.InitDone();
                  }
                  break;
                case SerializedDpCall.sdc_InitHostShutdown:
                  {
                    InitHostShutdown_Call command1 = (InitHostShutdown_Call)command;
                    retCode = connector.InitHostShutdown();
                  }
                  break;
                case SerializedDpCall.sdc_StateBeginObjectState:
                  {
                    StateBeginObjectState_Call command1 = (StateBeginObjectState_Call)command;
                    // The connector's id for the new state is stored in the map and not in
                    // retCode.
                    int liveStateId = connector.StateBeginObjectState(command1.objectName,
                        command1.objectId, command1.stateName, command1.actionId);
                    stategsMap[command1.VirtualState] = liveStateId;
                  }
                  break;
                case SerializedDpCall.sdc_StateSetParentObject:
                  {
                    StateSetParentObject_Call command1 = (StateSetParentObject_Call)command;
                    // The lookup throws KeyNotFoundException if no Begin stored this key or it was
                    // already committed; the inner catch logs it and the loop goes on to the next
                    // command.
                    retCode = connector.StateSetParentObject(stategsMap[command1.stateId],
                        command1.parentObjectName, command1.parentObjectId);
                  }
                  break;
                case SerializedDpCall.sdc_StateSetObjectProperty:
                  {
                    StateSetObjectProperty_Call command1 = (StateSetObjectProperty_Call)command;
                    retCode = connector.StateSetObjectProperty(stategsMap[command1.stateId],
                        command1.property, command1.value);
                  }
                  break;
                case SerializedDpCall.sdc_StateCommitObjectState:
                  {
                    StateCommitObjectState_Call command1 = (StateCommitObjectState_Call)command;
                    // The map entry is removed even when the connector returns an error code. It
                    // is not removed if the lookup throws, because the exception skips the Remove.
                    retCode = connector.StateCommitObjectState(stategsMap[command1.stateId]);
                    stategsMap.Remove(command1.stateId);
                  }
                  break;
                case SerializedDpCall.sdc_StateCommitObjectStateAsJson:
                  {
                    StateCommitObjectStateAsJson_Call command1 = (StateCommitObjectStateAsJson_Call)command;
                    retCode = connector.StateCommitObjectStateAsJson(command1.json);
                  }
                  break;
                case SerializedDpCall.sdc_StateCallPluginFunction:
                  {
                    StateCallPluginFunction_Call command1 = (StateCallPluginFunction_Call)command;
                    // The out arguments write straight into the command's o0 to o6 fields, so a
                    // producer that kept a reference to the command can read the outputs once it
                    // has run.
                    retCode = connector.StateCallPluginFunction(command1.plugin,
                        command1.function, command1.synchronous, command1.p0,
                        command1.p1, command1.p2, command1.p3, command1.p4,
                        command1.p5, command1.p6, out command1.o0, out command1.o1,
                        out command1.o2, out command1.o3, out command1.o4,
                        out command1.o5, out command1.o6);
                  }
                  break;
                case SerializedDpCall.sdc_BuildTableBegin:
                  {
                    BuildTableBegin_Call command1 = (BuildTableBegin_Call)command;
                    retCode = connector.BuildTableBegin(command1.collectionName, command1.columnRow);
                  }
                  break;
                case SerializedDpCall.sdc_BuildTableAddRow:
                  {
                    BuildTableAddRow_Call command1 = (BuildTableAddRow_Call)command;
                    retCode = connector.BuildTableAddRow(command1.collectionName, command1.p0,
                        command1.p1, command1.p2, command1.p3, command1.p4,
                        command1.p5, command1.p6, command1.p7, command1.p8,
                        command1.p9, command1.p10, command1.p11, command1.p12,
                        command1.p13, command1.p14, command1.p15, command1.p16,
                        command1.p17, command1.p18, command1.p19, command1.p20,
                        command1.p21, command1.p22, command1.p23, command1.p24);
                  }
                  break;
                case SerializedDpCall.sdc_BuildListBegin:
                  {
                    BuildListBegin_Call command1 = (BuildListBegin_Call)command;
                    retCode = connector.BuildListBegin(command1.collectionName);
                  }
                  break;
                case SerializedDpCall.sdc_BuildListAddItem:
                  {
                    BuildListAddItem_Call command1 = (BuildListAddItem_Call)command;
                    retCode = connector.BuildListAddItem(command1.collectionName, command1.item);
                  }
                  break;
                case SerializedDpCall.sdc_BuildGet:
                  {
                    BuildGet_Call command1 = (BuildGet_Call)command;
                    connector.BuildGet(command1.collectionName);
                  }
                  break;
                case SerializedDpCall.sdc_BuildClear:
                  {
                    BuildClear_Call command1 = (BuildClear_Call)command;
                    retCode = connector.BuildClear(command1.collectionName);
                  }
                  break;
                case SerializedDpCall.sdc_BuildClearAll:
                  {
                    BuildClearAll_Call command1 = (BuildClearAll_Call)command;
                    retCode = connector.BuildClearAll();
                  }
                  break;
                case SerializedDpCall.sdc_dpinternalSetFlags:
                  {
                    dpinternalSetFlags_Call command1 = (dpinternalSetFlags_Call)command;
                  }
                  break;
                case SerializedDpCall.sdc_SendQueryResultToAssist:
                  {
                    SendQueryResultToAssist_Call command1 = (SendQueryResultToAssist_Call)command;
                    retCode = connector.SendQueryResultToAssist(command1.Query,
                        command1.QueryResult);
                  }
                  break;
                case SerializedDpCall.sdc_InitSetFlags:
                  {
                    InitSetFlags_Call command1 = (InitSetFlags_Call)command;
                    retCode = connector.InitSetFlags(command1.flags);
                  }
                  break;

                case SerializedDpCall.sdc_StateCallCustomfunctionSynchronous:
                case SerializedDpCall.sdc_StateCallCustomfunction:
                  {
                    Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                        "[{0}]|aquiring stateCallCustomfunctionMutex|{1}", ssIntf.DisplayName,
                        DateTime.Now.ToString("o")));
                    // WaitAny returns the lowest signalled index, so index 1 means the mutex was
                    // acquired and cancellation had not fired. Index 0 means cancellation won, and
                    // the call is skipped without producing any result.
                    if (WaitHandle.WaitAny(new WaitHandle[] { token.WaitHandle,
                        stateCallCustomfunctionMutex }) == 1)
                    {
                      Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                          "[{0}]|aquired stateCallCustomfunctionMutex|{1}", ssIntf.DisplayName,
                          DateTime.Now.ToString("o")));
                      try
                      {
                        // Both custom-function kinds reach this cast; each must implement
                        // IStateCallCustomfunction_Call, or the cast throws before the inner try
                        // and no result is queued.
                        IStateCallCustomfunction_Call callCustomfunction =
                        (IStateCallCustomfunction_Call)command;
                        string asyncCookie, rawAsyncCookie;
                        try
                        {
                          // The connector gives back a raw cookie and a processed cookie. Only the
                          // raw one is stored in the result; asyncCookie is used only as a local.
                          retCode = connector.StateCallCustomfunction(
                              callCustomfunction.Plugin, callCustomfunction.Function,
                              callCustomfunction.ParamNameJson, out rawAsyncCookie, out asyncCookie);
                        }
                        catch (Exception ex)
                        {
                          // A connector exception becomes result code -999 with the literal string
                          // "null" as the raw cookie, so the caller still gets a result for its
                          // cookie; the exception message goes to asyncCookie only.
                          retCode = -999;
                          rawAsyncCookie = "null";
                          asyncCookie = ex.Message;
                        }
                        Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                            "[{0}]|adding call result|{1}|{2}|{3}|{4}", ssIntf.DisplayName,
                            DateTime.Now.ToString("o"), callCustomfunction.AsyncCookie, retCode,
                            rawAsyncCookie));
                        // The caller's AsyncCookie, not the connector's, is the key of the result,
                        // so callers pair results with their requests by the cookie they supplied.
                        stateCallCustomfunctionResultQueue.Enqueue(new StateCallCustomfunction_Result
                        {
                          AsyncCookie = callCustomfunction.AsyncCookie,
                          CallResult = retCode,
                          RawAsyncCookie = rawAsyncCookie
                        });
                        // The handler runs before the mutex is released, so a handler that waits
                        // on the same mutex from another thread would block until this block
                        // finishes.
                        if (StateCallCustomfunctionResultQueueChanged != null)
                        {
                          try
                          {
                            StateCallCustomfunctionResultQueueChanged();
                          }
                          catch (Exception ex)
                          {
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                                "[{0}]|ex during raise StateCallCustomfunctionResultQueueChanged|{1}|{2}",
                                ssIntf.DisplayName, DateTime.Now.ToString("o"), ex));
                          }
                        }
                      }
                      finally
                      {
                        // A Mutex must be released by the thread that acquired it; doing it in
                        // finally on this thread keeps the lock from being held after an
                        // exception.
                        stateCallCustomfunctionMutex.ReleaseMutex();
                        Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                            "[{0}]|released stateCallCustomfunctionMutex|{1}", ssIntf.DisplayName,
                            DateTime.Now.ToString("o")));
                      }
                    }
                    else
                    {
                      Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                          "[{0}]|NOT aquired stateCallCustomfunctionMutex|{1}", ssIntf.DisplayName,
                          DateTime.Now.ToString("o")));
                    }
                  }
                  break;
                default:
                  break;
                }
              }

              Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                  "[{0}]|command:done|{1}|{2}|{3}|{4}", ssIntf.DisplayName,
                  DateTime.Now.ToString("o"), command, command.getType(), retCode));
              // Only a shutdown that succeeded (0), or one that was skipped because the DLL file
              // is missing (-2), ends the loop; any other code keeps the consumer running.
              if (command.getType() == SerializedDpCall.sdc_InitHostShutdown)
              {
                if ((retCode == 0) || (-2 == retCode))
                {
                  Trace.WriteLineIf(ssIntf.Enabled, string.Format(
                      "[{0}]|InitHostShutdown finished|{1}|{2}|{3}", ssIntf.DisplayName,
                      DateTime.Now.ToString("o"), command, retCode));
                  break;
                }
              }
            }
            catch (OperationCanceledException)
            {
              // Cancellation during Take ends the loop normally, after which the connector is
              // disposed and the exit trace is written.
              break;
            }
            catch (Exception ex)
            {
              // Any other failure in one command is logged and the loop continues with the next
              // token, so one bad command does not stop the thread.
              valvivex.lib.ValvivexContainer.LogException(ex, "ValvivexAssitConnectorThread.ConsumerProc",
                  new StackTrace(true), null);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Reached only for failures outside the per-command try, such as creating the connector,
        // registering the listener or disposing the connector.
        Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ValvivexAssitConnector.Thread FAILED|{1}|{2}",
            ssIntf.DisplayName, DateTime.Now.ToString("o"), ex.ToString()));
      }
      Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ValvivexAssitConnector.ThreadStart|{1}",
          ssIntf.DisplayName, DateTime.Now.ToString("o")));
    }


    /// <summary>
    /// Same token protocol as commandsEnqueue but without tracing; commands added here run before
    /// any waiting normal command.
    /// </summary>
    public void priorityCommandsEnqueue(ISerializedDpCall command)
    {
      priorityCommands.Enqueue(command);
      commandsQueue.Add(new object());
    }


    /// <summary>
    /// Non-blocking: returns false when no result is waiting. Each result is returned once, oldest
    /// first, to whichever caller dequeues it first.
    /// </summary>
    public bool TryPopStateCallCustomfunctionResult(out StateCallCustomfunction_Result stateCallCustomfunction_Result)
    {
      return (stateCallCustomfunctionResultQueue.TryDequeue(out stateCallCustomfunction_Result));
    }
  }
}
