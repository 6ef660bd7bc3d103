/*
 * Adapts a COM automation object, created late-bound from a ProgID, to the remoting contract, so
 * callers make the same NetDo call whichever contract implementation they hold. The constructor
 * builds a locator string, creates the COM instance and calls its Login. NetDo forwards to the
 * object's Do method with the locator prepended as the first argument. Dispose calls Logout and
 * releases the instance. The COM instance and its type are shared by these steps, so NetDo works
 * only between construction and Dispose.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DORRILIN
{
	/// <summary>
	/// Proxy pro .COM interface
	/// </summary>
	public class DcomProxy : IDisposable, DORRILIN.Interface.IRemotingContract
	{
		/// <summary>
		/// The only routine name NetDo accepts; it also starts every locator string.
		/// </summary>
		const string INVOKE_DORRILIN = "INVOKE#DORRILIN";

		/// <summary>
		/// Late-bound COM instance: every call reaches it through InvokeMember on m_mCommandType,
		/// never through a typed interface.
		/// </summary>
		private object m_mCommand;
		private Type m_mCommandType;

		/// <summary>
		/// Sent as argument 0 of every Do call; built once in the constructor from the URL.
		/// </summary>
		private string locator;

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="url">URL vzdáleného serveru</param>
		public DcomProxy(string url)
		{
			this.locator = createLocator(url);
			// GetTypeFromProgID returns null when the ProgID is not registered, and CreateInstance
			// then throws on the null type.
			m_mCommandType = Type.GetTypeFromProgID("MISOLE.MISCommand.1");
			this.m_mCommand = Activator.CreateInstance(m_mCommandType);

			// Login gets a single Missing.Value, which late-bound COM invocation passes as an
			// omitted optional argument.
			object value = Missing.Value;
			object[] parameters = new object[] { value };
			object result = m_mCommandType.InvokeMember("Login",BindingFlags.InvokeMethod, null, m_mCommand, parameters);
			// The result is unboxed as short, so a Login return of any other type throws
			// InvalidCastException here.
			int act = (short)result;
		}

		/// <summary>
		/// Joins the constant and the URL with a NUL character between them; for url "srv1" the
		/// result is INVOKE#DORRILIN, then NUL, then srv1.
		/// </summary>
		private static string createLocator(string url)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(INVOKE_DORRILIN);
			sb.Append('\0');
			sb.Append(url);
			return sb.ToString();
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Logout has to run before ReleaseComObject, because the instance cannot be invoked
			// once it is released.
			m_mCommandType.InvokeMember("Logout",BindingFlags.InvokeMethod, null, m_mCommand, new object[0]);
			Marshal.ReleaseComObject(m_mCommand);
			m_mCommand = null;
		}

		#endregion

		#region IRemotingContract Members

		public object NetDo(string routine,
			ref object v1, ref object v2, ref object v3,
			ref object v4, ref object v5, ref object v6,
			ref object v7, ref object v8, 
			ref object v9, ref object v10,
			ref object v11, ref object v12, ref object v13,
			ref object v14, ref object v15, ref object v16
			)
		{
			// string.Equals is ordinal and case-sensitive, so only the exact constant passes.
			if (!INVOKE_DORRILIN.Equals(routine))
				throw new ArgumentException("Nepodporovaný DCOM command.","routine");

			// Null arguments become Missing.Value so the COM method treats them as omitted.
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

			// One flag per element of the 17-element parameters array. Index 0, the locator, stays
			// false. Each supplied argument is marked by-reference so Do can write a value back
			// into it.
			ParameterModifier md = new ParameterModifier(17);

			if (!Missing.Value.Equals(v1)) md[1] = true;
			if (!Missing.Value.Equals(v2)) md[2] = true;
			if (!Missing.Value.Equals(v3)) md[3] = true;
			if (!Missing.Value.Equals(v4)) md[4] = true;
			if (!Missing.Value.Equals(v5)) md[5] = true;
			if (!Missing.Value.Equals(v6)) md[6] = true;
			if (!Missing.Value.Equals(v7)) md[7] = true;
			if (!Missing.Value.Equals(v8)) md[8] = true;
			if (!Missing.Value.Equals(v9)) md[9] = true;
			if (!Missing.Value.Equals(v10)) md[10] = true;
			if (!Missing.Value.Equals(v11)) md[11] = true;
			if (!Missing.Value.Equals(v12)) md[12] = true;
			if (!Missing.Value.Equals(v13)) md[13] = true;
			if (!Missing.Value.Equals(v14)) md[14] = true;
			if (!Missing.Value.Equals(v15)) md[15] = true;
			if (!Missing.Value.Equals(v16)) md[16] = true;

			ParameterModifier[] mds = new ParameterModifier[] { md };

			// Prepending the locator shifts caller argument vN to index N, which is why the
			// modifier indexes start at 1.
			object[] parameters = new object[17] { locator,
				v1, v2, v3, 
				v4, v5, v6,
				v7, v8,
				v9, v10,
				v11, v12, v13,
				v14, v15, v16
												 };
			// Exceptions thrown inside Do surface wrapped in TargetInvocationException, the shape
			// Proxy.Mount and Proxy.Unmount inspect.
			object result = m_mCommandType.InvokeMember("Do",BindingFlags.InvokeMethod, null, m_mCommand, parameters, mds, null, null);
			// By-reference results are written back into the parameters array, so they must be
			// copied out to the ref arguments here.
			v1 = parameters[1];
			v2 = parameters[2];
			v3 = parameters[3];
			v4 = parameters[4];
			v5 = parameters[5];
			v6 = parameters[6];
			v7 = parameters[7];
			v8 = parameters[8];
			v9 = parameters[9];
			v10 = parameters[10];
			v11 = parameters[11];
			v12 = parameters[12];
			v13 = parameters[13];
			v14 = parameters[14];
			v15 = parameters[15];
			v16 = parameters[16];

			// Reverses the earlier mapping, so callers see null rather than Missing.Value for
			// slots that stayed omitted.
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

			return result;
		}

		public string NetXecute(string command)
		{
			// Throws on every call; this proxy supports only NetDo.
			throw new ArgumentException("Nepodporovaný DCOM Xecute command.","command");
		}

		#endregion
	}
}
