/*
 * Forwards a named function call to a late-bound command object by calling its Do method through
 * reflection, passing a routine name and sixteen by-reference slots. CallFunc puts the function
 * name in the first slot and the caller's value in the second, leaves the rest unset, and returns
 * Do's result as a string. Do maps null arguments to Missing.Value before the call and back to
 * null after it. As a result, the command object sees omitted arguments, and callers never get
 * Missing.Value back. Calls are traced on entry and exit when the class switch is enabled.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using raldezo.Startup;
using valvivex.lib;

namespace raldezo.DCOM
{
    public class DcomDorrilinSimpleFuncInvoker : IDorrilinSimpleFuncInvoker
    {
        
        /// <summary>
        /// Target of every Do invocation, fixed for the invoker's lifetime.
        /// </summary>
        private object m_mCommand;

        /// <summary>
        /// Runtime type of m_mCommand, read once in the constructor and reused for each
        /// InvokeMember call.
        /// </summary>
        private Type m_mCommandType;

        /// <summary>
        /// The switch is named after the lowercased class name. Its default value "1" turns tracing
        /// on unless configuration sets it otherwise.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(
           typeof(DcomDorrilinSimpleFuncInvoker).Name.ToLowerInvariant(),
           "Protokoluje rozhranni " + typeof(DcomDorrilinSimpleFuncInvoker).ToString(), "1");

        public DcomDorrilinSimpleFuncInvoker(object mCommand)
        {
            m_mCommand = mCommand;
            // A null command throws here, so a constructed invoker always has a target type.
            m_mCommandType = mCommand.GetType();
        }

        /// <summary>
        /// v2 goes in as the second slot and receives whatever Do writes back into it. `as String`
        /// yields null when the result is null or not a string.
        /// </summary>
        public String CallFunc(string func, ref object v2)
        {
            object funcArg = func;
            // A ref argument needs a variable, so this one local fills every unused slot from 3 to
            // 16.
            object missing = Missing.Value;
            return Do("INVOKE#DORRILIN", ref funcArg, ref v2, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing) as String;
        }

        private object Do(string routine,
                    ref object v1, ref object v2, ref object v3, ref object v4,
                    ref object v5, ref object v6, ref object v7, ref object v8,
                    ref object v9, ref object v10, ref object v11, ref object v12,
                    ref object v13, ref object v14, ref object v15, ref object v16)
        {
            // The entry trace logs the routine and all sixteen slots before any null mapping.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Do|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12}|{13}|{14}|{15}|{16}|{17}|{18}",
                                                            ssIntf.DisplayName, DateTime.Now.ToString("s"), routine,
                                                            v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16));
            
            // A null becomes Missing.Value so that late binding treats the slot as an omitted
            // optional argument.
            if (v1 == null) v1 = Missing.Value;
            if (v2 == null) v2 = Missing.Value;
            if (v3 == null) v3 = Missing.Value;
            if (v4 == null) v4 = Missing.Value;
            if (v5 == null) v5 = Missing.Value;
            if (v6 == null) v6 = Missing.Value;
            if (v7 == null) v7 = Missing.Value;
            if (v8 == null) v8 = Missing.Value;
            if (v9 == null) v9 = Missing.Value;
            if (v10 == null) v10 = Missing.Value;
            if (v11 == null) v11 = Missing.Value;
            if (v12 == null) v12 = Missing.Value;
            if (v13 == null) v13 = Missing.Value;
            if (v14 == null) v14 = Missing.Value;
            if (v15 == null) v15 = Missing.Value;
            if (v16 == null) v16 = Missing.Value;

            // The seventeen entries match the argument array. Index 0, the routine, stays by
            // value. Indexes 1 to 16 are marked by-reference only when they carry a real value.
            ParameterModifier modifierDoReport = new ParameterModifier(17);
            if (Missing.Value != v1) modifierDoReport[1] = true;
            if (Missing.Value != v2) modifierDoReport[2] = true;
            if (Missing.Value != v3) modifierDoReport[3] = true;
            if (Missing.Value != v4) modifierDoReport[4] = true;
            if (Missing.Value != v5) modifierDoReport[5] = true;
            if (Missing.Value != v6) modifierDoReport[6] = true;
            if (Missing.Value != v7) modifierDoReport[7] = true;
            if (Missing.Value != v8) modifierDoReport[8] = true;
            if (Missing.Value != v9) modifierDoReport[9] = true;
            if (Missing.Value != v10) modifierDoReport[10] = true;
            if (Missing.Value != v11) modifierDoReport[11] = true;
            if (Missing.Value != v12) modifierDoReport[12] = true;
            if (Missing.Value != v13) modifierDoReport[13] = true;
            if (Missing.Value != v14) modifierDoReport[14] = true;
            if (Missing.Value != v15) modifierDoReport[15] = true;
            if (Missing.Value != v16) modifierDoReport[16] = true;

            ParameterModifier[] arrModifierDoReport = new ParameterModifier[] { modifierDoReport };
            // Example: CallFunc("F", ref x) with x null gives { "INVOKE#DORRILIN", "F", Missing,
            // ..., Missing }, with only modifier index 1 set.
            object[] arrDoArgsReport = new object[] { routine, v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16 };
            object result = m_mCommandType.InvokeMember("Do", BindingFlags.InvokeMethod, null, m_mCommand, arrDoArgsReport, arrModifierDoReport, null, null);
            // InvokeMember writes by-reference results back into this array, so each slot is
            // copied back to its ref parameter.
            v1 = arrDoArgsReport[1];
            v2 = arrDoArgsReport[2];
            v3 = arrDoArgsReport[3];
            v4 = arrDoArgsReport[4];
            v5 = arrDoArgsReport[5];
            v6 = arrDoArgsReport[6];
            v7 = arrDoArgsReport[7];
            v8 = arrDoArgsReport[8];
            v9 = arrDoArgsReport[9];
            v10 = arrDoArgsReport[10];
            v11 = arrDoArgsReport[11];
            v12 = arrDoArgsReport[12];
            v13 = arrDoArgsReport[13];
            v14 = arrDoArgsReport[14];
            v15 = arrDoArgsReport[15];
            v16 = arrDoArgsReport[16];

            // Reverse mapping: any slot still holding Missing.Value goes back to the caller as
            // null.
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

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-CacheConnector.Do|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12}|{13}|{14}|{15}|{16}|{17}|{18}", 
                                                            ssIntf.DisplayName, DateTime.Now.ToString("s"),
                                                            result,
                                                            v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16));

            // The exit trace repeats the routine name, the mapped arguments and the result, in
            // that order.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Do|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12}|{13}|{14}|{15}|{16}|{17}|{18}|{19}",
                                                            ssIntf.DisplayName, DateTime.Now.ToString("s"), routine,
                                                            v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16, result));
            return result;
        }
    }
}
