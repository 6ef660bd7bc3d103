/*
 * Fetches the service startup status through a late-bound COM command object. RetrieveMessage
 * calls CallFunc with a function name and a second argument; CallFunc pads the call out to Do's
 * fixed sixteen by-ref arguments; Do invokes the object's own Do method by reflection and copies
 * the by-ref results back. The returned string is parsed by StartupMessage.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using DORRILIN.Interface;

namespace raldezo.Warmup2
{
    public class ServicesStartupInfoDcomRetriever : IServicesStartupInfoRetriever
    {
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(
            typeof(ServicesStartupInfoDcomRetriever).Name.ToLowerInvariant(),
            $@"Protokoluje rozhranni {typeof(ServicesStartupInfoDcomRetriever)}", "1");

        /// <summary>
        /// The command object and its runtime type are captured once, and every call is dispatched
        /// through that type by reflection.
        /// </summary>
        private readonly object m_mCommand;
        private readonly Type m_mCommandType;

        public ServicesStartupInfoDcomRetriever(object mCommand)
        {
            m_mCommand = mCommand;
            m_mCommandType = mCommand.GetType();
        }

        public IStartupMessage RetrieveMessage()
        {
            // Boxed once because CallFunc takes the value by reference.
            var v = (object) 200;
            return new StartupMessage(CallFunc("IValvivexServerSupport.WaitServicesStatus", ref v));
        }

        /// <summary>
        /// Passes the function name as the first argument and v2 as the second; the remaining
        /// fourteen slots get Type.Missing, which is the same object as Missing.Value, so Do treats
        /// them as omitted. Through the as cast, a result that is not a string becomes null.
        /// </summary>
        private string CallFunc(string func, ref object v2)
        {
            object v1 = func;

            object Missing = Type.Missing;
            return Do("INVOKE#DORRILIN", ref v1, ref v2, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing,
                ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing, ref Missing) as string;
        }

        /// <summary>
        /// Wraps a reflection call to the command's Do method with a routine name plus sixteen
        /// by-ref arguments. Nulls are turned into Missing.Value on the way in and back into null
        /// on the way out, so callers only ever see null for absent values.
        /// </summary>
        private object Do(string routine, ref object v1, ref object v2, ref object v3, ref object v4,
            ref object v5, ref object v6, ref object v7, ref object v8, ref object v9, ref object v10, ref object v11,
            ref object v12, ref object v13, ref object v14, ref object v15, ref object v16)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Do|{DateTime.Now:s}|{routine}|{v1}|{v2}|{v3}|{v4}|{v5}|{v6}|{v7}|{v8}|{v9}|{v10}|{v11}|{v12}|{v13}|{v14}|{v15}|{v16}");

            if (v1 == null)
                v1 = Missing.Value;
            if (v2 == null)
                v2 = Missing.Value;
            if (v3 == null)
                v3 = Missing.Value;
            if (v4 == null)
                v4 = Missing.Value;
            if (v5 == null)
                v5 = Missing.Value;
            if (v6 == null)
                v6 = Missing.Value;
            if (v7 == null)
                v7 = Missing.Value;
            if (v8 == null)
                v8 = Missing.Value;
            if (v9 == null)
                v9 = Missing.Value;
            if (v10 == null)
                v10 = Missing.Value;
            if (v11 == null)
                v11 = Missing.Value;
            if (v12 == null)
                v12 = Missing.Value;
            if (v13 == null)
                v13 = Missing.Value;
            if (v14 == null)
                v14 = Missing.Value;
            if (v15 == null)
                v15 = Missing.Value;
            if (v16 == null)
                v16 = Missing.Value;

            //Assumes that you have 17 parameters in the first function
            var xBy = new ParameterModifier(17);

            if (!Missing.Value.Equals(v1)) xBy[1] = true;
            if (!Missing.Value.Equals(v2)) xBy[2] = true;
            if (!Missing.Value.Equals(v3)) xBy[3] = true;
            if (!Missing.Value.Equals(v4)) xBy[4] = true;
            if (!Missing.Value.Equals(v5)) xBy[5] = true;
            if (!Missing.Value.Equals(v6)) xBy[6] = true;
            if (!Missing.Value.Equals(v7)) xBy[7] = true;
            if (!Missing.Value.Equals(v8)) xBy[8] = true;
            if (!Missing.Value.Equals(v9)) xBy[9] = true;
            if (!Missing.Value.Equals(v10)) xBy[10] = true;
            if (!Missing.Value.Equals(v11)) xBy[11] = true;
            if (!Missing.Value.Equals(v12)) xBy[12] = true;
            if (!Missing.Value.Equals(v13)) xBy[13] = true;
            if (!Missing.Value.Equals(v14)) xBy[14] = true;
            if (!Missing.Value.Equals(v15)) xBy[15] = true;
            if (!Missing.Value.Equals(v16)) xBy[16] = true;

            var aParams = new[] {routine, v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16};
            var modifiers = new[] {xBy};
            // InvokeMember writes by-ref outputs back into aParams, which is why the values are
            // read back from the array right after the call.
            var result = m_mCommandType.InvokeMember("Do", BindingFlags.InvokeMethod, null, m_mCommand, aParams,
                modifiers, null, null);
            v1 = aParams[1];
            v2 = aParams[2];
            v3 = aParams[3];
            v4 = aParams[4];
            v5 = aParams[5];
            v6 = aParams[6];
            v7 = aParams[7];
            v8 = aParams[8];
            v9 = aParams[9];
            v10 = aParams[10];
            v11 = aParams[11];
            v12 = aParams[12];
            v13 = aParams[13];
            v14 = aParams[14];
            v15 = aParams[15];
            v16 = aParams[16];


            // Reference comparison works here because Missing.Value is a single shared instance.
            if (v1 == Missing.Value) v1 = null;
            if (v2 == Missing.Value) v2 = null;
            if (v3 == Missing.Value) v3 = null;
            if (v4 == Missing.Value) v4 = null;
            if (v5 == Missing.Value) v5 = null;
            if (v6 == Missing.Value) v6 = null;
            if (v7 == Missing.Value) v7 = null;
            if (v8 == Missing.Value) v8 = null;
            if (v9 == Missing.Value) v9 = null;
            if (v10 == Missing.Value) v10 = null;
            if (v11 == Missing.Value) v11 = null;
            if (v12 == Missing.Value) v12 = null;
            if (v13 == Missing.Value) v13 = null;
            if (v14 == Missing.Value) v14 = null;
            if (v15 == Missing.Value) v15 = null;
            if (v16 == Missing.Value) v16 = null;
            
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-CacheConnector.Do|{DateTime.Now:s}|{result}|{v1}|{v2}|{v3}|{v4}|{v5}|{v6}|{v7}|{v8}|{v9}|{v10}|{v11}|{v12}|{v13}|{v14}|{v15}|{v16}");

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Do|{DateTime.Now:s}|{routine}|{v1}|{v2}|{v3}|{v4}|{v5}|{v6}|{v7}|{v8}|{v9}|{v10}|{v11}|{v12}|{v13}|{v14}|{v15}|{v16}|{result}");
            
            return result;
        }
    }
}
