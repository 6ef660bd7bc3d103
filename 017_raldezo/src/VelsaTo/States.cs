/*
 * Plain data holders for serialized calls, with one class per call kind. Each ISerializedDpCall
 * subclass reports its kind through getType, which returns a SerializedDpCall member. Each also
 * formats its fields in ToString for logging. StateCallCustomfunction_Call takes its values once
 * in the constructor and exposes them read-only. The other call classes and
 * StateCallCustomfunction_Result use public fields that callers set directly.
 */
using System.Linq;
using System.Text;

namespace raldezo.VelsaTo
{
    ///<summary>prepare function call</summary>
    public class StateCallCustomfunction_Call : ISerializedDpCall, IStateCallCustomfunction_Call
    {

        private string asyncCookie;
        private string function;
        private string paramNameJson;
        private string plugin;
        /// <summary>
        /// The constructor's parameter order is cookie, plugin, function, params. Callers must
        /// follow that order, not the order of the fields.
        /// </summary>
        public StateCallCustomfunction_Call(string _asyncCookie, string _plugin, string _function, string _paramNameJson)
        {
            this.asyncCookie = _asyncCookie;
            this.function = _function;
            this.paramNameJson = _paramNameJson;
            this.plugin = _plugin;
        }

        public string AsyncCookie
        {
            get
            {
                return asyncCookie;
            }
        }

        public string Function
        {
            get
            {
                return function;
            }
        }

        public string ParamNameJson
        {
            get
            {
                return paramNameJson;
            }
        }

        public string Plugin
        {
            get
            {
                return plugin;
            }
        }

        /// <summary>
        /// This value identifies the call kind, so each class must return its own member.
        /// </summary>
        public override SerializedDpCall getType()
        {
            return SerializedDpCall.sdc_StateCallCustomfunction;
        }

        public override string ToString()
        {
            // Null fields appear as empty text, because concatenating a string with null adds
            // nothing.
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("plugin=" + this.Plugin);
            sb.Append(", function=" + this.Function);
            sb.Append(", paramNameJson=" + this.ParamNameJson);
            sb.Append(", asyncCookie=" + this.AsyncCookie);
            return sb.ToString();
        }

    }

    ///<summary> result
    ///</summary>
    public class StateCallCustomfunction_Result
    {
        /// <summary>
        /// This is a public mutable field with no checks. The default is null.
        /// </summary>
        public string AsyncCookie;
        /// <summary>
        /// An unset CallResult reads as 0.
        /// </summary>
        public int CallResult;


        public string RawAsyncCookie;

        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("asyncCookie=" + this.AsyncCookie);
            sb.Append(", rawAsyncCookie=" + this.RawAsyncCookie);
            // ToString lists the fields in the order AsyncCookie, RawAsyncCookie, CallResult.
            sb.Append(", callResult=" + this.CallResult.ToString());
            return sb.ToString();
        }

    }

    /// <summary>call plugin function</summary>
    public class StateCallPluginFunction_Call : ISerializedDpCall
    {
        /// <summary>
        /// There are seven p fields and seven o fields, all strings. Their meaning is not set in
        /// this class, because getType and ToString are its only behaviour.
        /// </summary>
        public string function;
        public string o0;
        public string o1;
        public string o2;
        public string o3;
        public string o4;
        public string o5;
        public string o6;
        public string p0;
        public string p1;
        public string p2;

        public string p3;

        public string p4;

        public string p5;

        public string p6;

        public string plugin;

        /// <summary>
        /// The default is false unless a caller sets it.
        /// </summary>
        public bool synchronous;

        public override SerializedDpCall getType()
        {
            return SerializedDpCall.sdc_StateCallPluginFunction;
        }

        public override string ToString()
        {
            // The order is plugin, function, synchronous, p0 to p6, then o0 to o6. Unset fields
            // appear empty.
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("plugin=" + this.plugin);
            sb.Append(", function=" + this.function);
            sb.Append(", synchronous=" + this.synchronous.ToString());
            sb.Append(", p0=" + this.p0);
            sb.Append(", p1=" + this.p1);
            sb.Append(", p2=" + this.p2);
            sb.Append(", p3=" + this.p3);
            sb.Append(", p4=" + this.p4);
            sb.Append(", p5=" + this.p5);
            sb.Append(", p6=" + this.p6);
            sb.Append(", o0=" + this.o0);
            sb.Append(", o1=" + this.o1);
            sb.Append(", o2=" + this.o2);
            sb.Append(", o3=" + this.o3);
            sb.Append(", o4=" + this.o4);
            sb.Append(", o5=" + this.o5);
            sb.Append(", o6=" + this.o6);
            return sb.ToString();
        }
    }

    /// <summary>commit object state</summary>
    public class StateCommitObjectStateAsJson_Call : ISerializedDpCall
    {
        /// <summary>
        /// The JSON is held as raw text and is not parsed or checked here.
        /// </summary>
        public string json;

        public override SerializedDpCall getType()
        {
            return SerializedDpCall.sdc_StateCommitObjectStateAsJson;
        }

        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("json=" + this.json);
            return sb.ToString();
        }
    }

    /// <summary>commit object state</summary>
    public class StateCommitObjectState_Call : ISerializedDpCall
    {
        /// <summary>
        /// An unset stateId reads as 0.
        /// </summary>
        public int stateId;

        public override SerializedDpCall getType()
        {
            return SerializedDpCall.sdc_StateCommitObjectState;
        }

        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("stateId=" + this.stateId.ToString());
            return sb.ToString();
        }
    }

    /// <summary>set object property</summary>
    public class StateSetObjectProperty_Call : ISerializedDpCall
    {
        /// <summary>
        /// property and value are free text. Nothing here checks that the property exists.
        /// </summary>
        public string property;

        public int stateId;

        public string value;

        public override SerializedDpCall getType()
        {
            return SerializedDpCall.sdc_StateSetObjectProperty;
        }

        /// <summary>
        /// The order is stateId, property, value.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("stateId=" + this.stateId.ToString());
            sb.Append(", property=" + this.property);
            sb.Append(", value=" + this.value);
            return sb.ToString();
        }
    }

    /// <summary>set parent object</summary>
    public class StateSetParentObject_Call : ISerializedDpCall
    {
        /// <summary>
        /// The parent's id and name are stored separately, and both may be null.
        /// </summary>
        public string parentObjectId;

        public string parentObjectName;

        public int stateId;

        public override SerializedDpCall getType()
        {
            return SerializedDpCall.sdc_StateSetParentObject;
        }

        /// <summary>
        /// The order is stateId, parentObjectName, parentObjectId, which differs from the field
        /// declaration order.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("stateId=" + this.stateId.ToString());
            sb.Append(", parentObjectName=" + this.parentObjectName);
            sb.Append(", parentObjectId=" + this.parentObjectId);
            return sb.ToString();
        }
    }
}
