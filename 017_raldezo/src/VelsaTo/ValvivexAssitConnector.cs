/*
 * Wraps a late-bound COM engine behind typed C# methods. The constructor gets the engine either
 * directly by CLSID or from a host object that hands it out. Most other methods pack their
 * arguments into an object array and call the engine member of the same name through
 * Type.InvokeMember, then return its int, bool or string result. Out parameters come back by
 * marking array slots as by-reference so the engine writes into them. SendQueryResultToAssist
 * first turns scan query tables into XML bytes, InitSetDbPath first makes sure a serials.db file
 * exists, and Dispose releases the held objects; every traced call writes entry and exit lines
 * under one shared BooleanSwitch.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Xml;

namespace raldezo.VelsaTo
{
	/// <summary>
	/// Holds one engine connection per instance; the engine object lives only in the private fields
	/// below, so every wrapper depends on the constructor having succeeded.
	/// </summary>
	public class ValvivexAssitConnector: IDisposable
	{
		/// <summary>
		/// Switch name is the lower-cased class name, and its default value "1" leaves tracing on
		/// unless the application config sets the switch otherwise; DisplayName supplies the
		/// bracketed prefix on every trace line below.
		/// </summary>
		private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ValvivexAssitConnector).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(ValvivexAssitConnector)}", "1");

		/// <summary>
		/// Set only in separate-process mode, where it owns the engine object; Dispose releases it
		/// only when it is non-null.
		/// </summary>
		private object dialogHost = null;
		/// <summary>
		/// Target of every InvokeMember call in this class; calls resolve members by name at run
		/// time, so a misspelled member name fails only when that call runs.
		/// </summary>
		private object dpConnector = null;

		// The engine is created by its CLSID, which only COM on Windows does (Mono aborts in Activator.CreateInstance);
		// where there is no COM, the engine's stand-in is handed in here.
		internal static Func<object> CreateDpConnector;

		/// <summary>
		/// Order matters: file logging is set up first so that the creation trace and any creation
		/// failure land in the log, then the engine is created in one of two modes chosen from app
		/// settings.
		/// </summary>
		public ValvivexAssitConnector()
		{
			// init trace output 
			var mslog = ConfigurationManager.AppSettings["DorrilinLog"];
			// File logging is optional; without the DorrilinLog setting, trace output goes only to
			// whatever listeners are already configured.
			if (mslog!=null)
			{
				// Any failure opening the log file is swallowed, so a bad log path never prevents
				// the connector from being created.
				try
				{
					// Trace.Listeners is process-wide, so looking up the listener by name keeps a
					// second instance from adding a second writer on the same file.
					if (Trace.Listeners["dorrilin"] == null)
					{
						// Append keeps earlier log content, and FileShare.ReadWrite lets other
						// writers or readers open the same file while this stream holds it.
						var stream = new StreamWriter(new FileStream(mslog, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
						// Flushes after each write so trace lines reach the file at once, even if
						// the process ends without closing the stream.
						stream.AutoFlush = true;
						Trace.Listeners.Add(new TextWriterTraceListener(stream, "dorrilin"));
					}
				}
				catch { }
			}

			// Trace lines follow one format: [switch name]|marker|ISO 8601 round-trip
			// timestamp|values, with "+" marking entry to a member and "-" marking exit or
			// failure.
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+ValvivexAssitConnector|{DateTime.Now:o}");

			try
			{
				// Only the exact string "1" selects separate-process mode; a missing setting or
				// any other value such as "true" takes the direct branch.
				var useSeparateProcessStr = ConfigurationManager.AppSettings["AssistInSeparateProcess"];

				if ("1".Equals(useSeparateProcessStr))
				{
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|AssistInSeparateProcess mode|{DateTime.Now:o}");

					// create DialogHost
	
					Type dialogHostType = Type.GetTypeFromCLSID(new Guid("CD326C18-2571-49BC-B756-06AA6CA8DBF7"));

					// Logs the resolved type; if the class is not registered, the failure
					// typically shows up at CreateInstance below as a COMException.
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|dialogHostType|{DateTime.Now:o}|{dialogHostType}");

					try
					{
						// The host object is created first because the engine in this mode is
						// obtained from it, not created directly.
						dialogHost = Activator.CreateInstance(dialogHostType);
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|created dialogHost|{DateTime.Now:o}|{dialogHost}");

						// create sub-object dialogtools.DpConnector.1
						var args = new object[] { "dialogtools.DpConnector.1" };
						// Asks the host's CreateObject member for the engine by its ProgID string;
						// like most calls here it uses GetProperty binding, while
						// DInitEnterMsgLoop alone uses InvokeMethod.
						dpConnector = dialogHost.GetType().InvokeMember("CreateObject", BindingFlags.GetProperty, null, dialogHost, args);
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|created dpConnector|{DateTime.Now:o}|{dpConnector}");
					}
					catch (COMException exc)
					{
						// Both creation branches log the same text, so the
						// "AssistInSeparateProcess mode" line written earlier is what tells which
						// branch failed.
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Failed CoCreateInstance DpAsyncConnector|{DateTime.Now:o}");
						// Written unconditionally, so the exception detail reaches the trace even
						// when the switch is off.
						Trace.WriteLine(exc.ToString());
						// Rethrown to the outer catch, which logs a FAILED line and rethrows
						// again, so the constructor fails and the caller never gets an instance.
						throw;
					}
				}
				else
				{
					// create DpAsyncConnector class
					Type dpConnectorType = Type.GetTypeFromCLSID(new Guid("F1F107DC-ED45-4E57-86AC-677C214216D0"));

					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|dpConnectorType|{DateTime.Now:o}|{dpConnectorType}");

					try
					{
						// A provided CreateDpConnector delegate takes precedence, and the CLSID
						// type resolved above is then not instantiated.
						dpConnector = CreateDpConnector != null ? CreateDpConnector() : Activator.CreateInstance(dpConnectorType);
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|created dpConnector|{DateTime.Now:o}|{dpConnector}");
					}
					catch (COMException exc)
					{
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Failed CoCreateInstance DpAsyncConnector|{DateTime.Now:o}");
						Trace.WriteLine(exc.ToString());
						throw;
					}
				}
			}
			catch (Exception exc)
			{
				// Catches every exception type from either branch; the bare throw keeps the
				// original stack trace for the caller.
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-ValvivexAssitConnector FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-ValvivexAssitConnector|{DateTime.Now:o}");
		}

		/// <summary>
		/// DispId values mark the dispatch ids these members carry when the class is exposed
		/// through COM; calls into the engine go by member name, not by these ids.
		/// </summary>
		[DispId(25)]
		public int BuildClear([In] string collectionName)
		{
			// Each wrapper follows the same shape: trace entry with arguments, call the engine by
			// name, cast the result, trace exit with the result; a non-int result makes the cast
			// throw, which is logged and rethrown like an engine failure.
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+BuildClear|{DateTime.Now:o}|{collectionName}");
			int result;

			try
			{
				var args = new object[] { collectionName };
				// The engine result is unboxed with a direct (int) cast, so the engine must return
				// an Int32 exactly; a boxed short or long would throw InvalidCastException.
				result = (int)dpConnector.GetType().InvokeMember("BuildClear", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildClear FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildClear|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Same pattern as BuildClear but with an empty argument array.
		/// </summary>
		[DispId(26)]
		public int BuildClearAll()
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+BuildClearAll|{DateTime.Now:o}");
			int result;

			try
			{
				var args = new object[] { };
				// An empty args array means the engine member is called with no parameters.
				result = (int)dpConnector.GetType().InvokeMember("BuildClearAll", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildClearAll FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildClearAll|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Same pattern as BuildClear, returning the engine's string; a null result passes through
		/// the cast and is returned as null.
		/// </summary>
		[DispId(24)]
		public  string BuildGet([In] string collectionName)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+BuildGet|{DateTime.Now:o}|{collectionName}");
			string result;

			try
			{
				var args = new object[] { collectionName };
				// The (string) cast accepts null, so a null engine result is returned as null
				// rather than throwing.
				result = (string)dpConnector.GetType().InvokeMember("BuildGet", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildGet FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildGet|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Passes collection name and item in that order; the engine decides how the item is added.
		/// </summary>
		[DispId(23)]
		public int BuildListAddItem([In] string collectionName,[In] string item)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+BuildListAddItem|{DateTime.Now:o}|{collectionName}|{item}");
			int result;

			try
			{
				var args = new object[] { collectionName, item };
				result = (int)dpConnector.GetType().InvokeMember("BuildListAddItem", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildListAddItem FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildListAddItem|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Same single-argument pattern as BuildClear.
		/// </summary>
		[DispId(22)]
		public int BuildListBegin([In] string collectionName)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+BuildListBegin|{DateTime.Now:o}|{collectionName}");
			int result;

			try
			{
				var args = new object[] { collectionName };
				result = (int)dpConnector.GetType().InvokeMember("BuildListBegin", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildListBegin FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildListBegin|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Fixed signature of a collection name plus 25 cell values p0 to p24; callers with fewer
		/// cells pass null or empty strings for the rest.
		/// </summary>
		[DispId(21)]
		public int BuildTableAddRow(
			[In] string collectionName,
			[In] string p0,
			[In] string p1,
			[In] string p2,
			[In] string p3,
			[In] string p4,
			[In] string p5,
			[In] string p6,
			[In] string p7,
			[In] string p8,
			[In] string p9,
			[In] string p10,
			[In] string p11,
			[In] string p12,
			[In] string p13,
			[In] string p14,
			[In] string p15,
			[In] string p16,
			[In] string p17,
			[In] string p18,
			[In] string p19,
			[In] string p20,
			[In] string p21,
			[In] string p22,
			[In] string p23,
			[In] string p24
			)
		{
			// Only the collection name is traced, so cell values never appear in the log.
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+BuildTableAddRow|{DateTime.Now:o}|{collectionName}");
			int result;

			try
			{
				// The array holds 26 entries in parameter order: index 0 is the collection name
				// and indexes 1 to 25 are p0 to p24.
				object[] args = new object[] {
					collectionName,
					p0,
					p1,
					p2,
					p3,
					p4,
					p5,
					p6,
					p7,
					p8,
					p9,
					p10,
					p11,
					p12,
					p13,
					p14,
					p15,
					p16,
					p17,
					p18,
					p19,
					p20,
					p21,
					p22,
					p23,
					p24
				};

				result = (int)dpConnector.GetType().InvokeMember("BuildTableAddRow", BindingFlags.GetProperty, null, dpConnector, args);
            }
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildTableAddRow FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildTableAddRow|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// columnRow is boxed as an int and passed positionally after the collection name.
		/// </summary>
		[DispId(20)]
		public int BuildTableBegin([In] string collectionName,[In] int columnRow)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+BuildTableBegin|{DateTime.Now:o}|{collectionName}|{columnRow}");
			int result;

			try
			{
				var args = new object[] { collectionName, columnRow };
				result = (int)dpConnector.GetType().InvokeMember("BuildTableBegin", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildTableBegin FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-BuildTableBegin|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Returns bool through Convert.ToBoolean instead of a cast, so the engine may answer with
		/// a bool or a number.
		/// </summary>
		[DispId(32)]
		public bool CancelAsync([In] string asyncCookie)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+CancelAsync|{DateTime.Now:o}|{asyncCookie}");
			bool result;

			try
			{
				var args = new object[] { asyncCookie };
				// Convert.ToBoolean maps a null result to false and any non-zero numeric result to
				// true, for example 1 becomes true and 0 becomes false.
				result = Convert.ToBoolean(dpConnector.GetType().InvokeMember("CancelAsync", BindingFlags.GetProperty, null, dpConnector, args));
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-CancelAsync FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-CancelAsync|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Unlike the other wrappers this call writes no trace lines and has no catch, so engine
		/// exceptions reach the caller without being logged.
		/// </summary>
		[DispId(12)]
		public void DInitEnterMsgLoop()
		{
			var args = new object[] { };
			// Uses InvokeMethod binding, the only engine call in this class that does not use
			// GetProperty.
			dpConnector.GetType().InvokeMember("DInitEnterMsgLoop", BindingFlags.InvokeMethod, null, dpConnector, args);

		}
		/// <summary>
		/// Releases the engine first and the host second, and the fields keep their references
		/// afterwards.
		/// </summary>
		public void Dispose()
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Dispose|{DateTime.Now:o}");
			try
			{
				// ReleaseComObject throws for a null argument or an object that is not a COM
				// object, such as one returned by CreateDpConnector; the catch below absorbs that.
				Marshal.ReleaseComObject(dpConnector);
				if (dialogHost!=null)
				{
					Marshal.ReleaseComObject(dialogHost);
				}
			}
			catch (Exception exc)
			{
				// Any release failure is written to trace unconditionally and swallowed, so
				// Dispose itself does not throw.
				Trace.WriteLine(exc);
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Dispose|{DateTime.Now:o}");
		}
		/// <summary>
		/// Two int arguments passed in order flags then qtConnectionType.
		/// </summary>
		[DispId(27)]
		public int dpinternalSetFlags([In] int flags,[In] int qtConnectionType)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+dpinternalSetFlags|{DateTime.Now:o}|{flags}|{qtConnectionType}");
			int result;

			try
			{
				var args = new object[] { flags, qtConnectionType };
				result = (int)dpConnector.GetType().InvokeMember("dpinternalSetFlags", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-dpinternalSetFlags FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-dpinternalSetFlags|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// The listener object is passed to the engine as is; the int result is returned to the
		/// caller unchanged.
		/// </summary>
		[DispId(35)]
		public int EventListenerRegister([In] object listener)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+EventListenerRegister|{DateTime.Now:o}|{listener}");
			int result;

			try
			{
				var args = new object[] { listener };
				result = (int)dpConnector.GetType().InvokeMember("EventListenerRegister", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-EventListenerRegister FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-EventListenerRegister|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Takes an int and, like CancelAsync, converts the engine's answer with Convert.ToBoolean,
		/// so null gives false.
		/// </summary>
		[DispId(36)]
		public bool EventListenerRevoke([In] int cookie)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+EventListenerRevoke|{DateTime.Now:o}|{cookie}");
			bool result;

			try
			{
				var args = new object[] { cookie };
				result = Convert.ToBoolean(dpConnector.GetType().InvokeMember("EventListenerRevoke", BindingFlags.GetProperty, null, dpConnector, args));
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-EventListenerRevoke FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-EventListenerRevoke|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// The eight-argument InvokeMember with null modifiers, culture and named parameters
		/// behaves like the five-argument form used elsewhere.
		/// </summary>
		[DispId(13)]
		public int InitDone()
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitDone|{DateTime.Now:o}");
			int result;

			try
			{
				var args = new object[] { };
				result = (int)dpConnector.GetType().InvokeMember("InitDone", BindingFlags.GetProperty, null, dpConnector, args, null, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitDone FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitDone|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Same pattern as InitDone: no arguments, int result.
		/// </summary>
		[DispId(14)]
		public int InitHostShutdown()
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitHostShutdown|{DateTime.Now:o}|");
			int result;

			try
			{
				var args = new object[] { };
				result = (int)dpConnector.GetType().InvokeMember("InitHostShutdown", BindingFlags.GetProperty, null, dpConnector, args, null, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitHostShutdown FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitHostShutdown|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// dllName defaults to "0" and ver to 0; the defaults are forwarded to the engine like any
		/// explicit values.
		/// </summary>
		[DispId(4)]
		public int InitSetDbPath([In] string binaryPath, [In] string globalFixPath, [In] string globalVariablePath, [In] string localPath, [In] string dllName = "0", [In] int ver = 0)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetDbPath|{DateTime.Now:o}|{binaryPath}|{globalFixPath}|{globalVariablePath}|{localPath}|{dllName}|{ver}");
			int result;

			try
			{
				// Runs before the engine sees the paths so that a missing or empty serials.db
				// under globalFixPath is restored first; its failures are swallowed, so the engine
				// call always follows.
				FixSerialsDbIfNeeded(globalFixPath);


				var args = new object[] { binaryPath, globalFixPath, globalVariablePath, localPath, dllName, ver };
				// A ParameterModifier with no slot set marks every argument as by-value, so
				// nothing is copied back into args after the call.
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("InitSetDbPath", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetDbPath FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetDbPath|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Same pattern as InitSetDbPath without the file check: one int argument, all by value.
		/// </summary>
		[DispId(28)]
		public int InitSetFlags([In] int flags)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetFlags|{DateTime.Now:o}|{flags}");
			int result;

			try
			{
				var args = new object[] { flags };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("InitSetFlags", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetFlags FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetFlags|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// No arguments, int result, same pattern as InitDone.
		/// </summary>
		[DispId(11)]
		public int InitSetHostAPI()
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetHostAPI|{DateTime.Now:o}|");
			int result;

			try
			{
				var args = new object[] { };
				result = (int)dpConnector.GetType().InvokeMember("InitSetHostAPI", BindingFlags.GetProperty, null, dpConnector, args, null, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetHostAPI FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetHostAPI|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Key and value are passed in that order and both are traced in full.
		/// </summary>
		[DispId(5)]
		public int InitSetHostinformation([In] string key,[In] string Value)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetHostinformation|{DateTime.Now:o}|{key}|{Value}");
			int result;

			try
			{
				var args = new object[] { key, Value };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("InitSetHostinformation", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetHostinformation FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetHostinformation|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Object name then int flags, both by value.
		/// </summary>
		[DispId(9)]
		public int InitSetObjectstateFlags([In] string objectName,[In] int flags)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetObjectstateFlags|{DateTime.Now:o}|{objectName}|{flags}");
			int result;

			try
			{
				var args = new object[] { objectName, flags };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("InitSetObjectstateFlags", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetObjectstateFlags FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetObjectstateFlags|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Object name, property name and int flags, passed in that order.
		/// </summary>
		[DispId(10)]
		public int InitSetObjectstatePropertyFlags([In] string objectName,[In] string property,[In] int flags)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetObjectstatePropertyFlags|{DateTime.Now:o}|{objectName}|{property}|{flags}");
			int result;

			try
			{
				var args = new object[] { objectName, property, flags };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("InitSetObjectstatePropertyFlags", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetObjectstatePropertyFlags FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetObjectstatePropertyFlags|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Single object name, by value.
		/// </summary>
		[DispId(6)]
		public int InitSetSupportedHostactionObjects([In] string objectName)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetSupportedHostactionObjects|{DateTime.Now:o}|{objectName}");
			int result;

			try
			{
				var args = new object[] { objectName };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("InitSetSupportedHostactionObjects", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetSupportedHostactionObjects FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetSupportedHostactionObjects|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Object name then state name, by value.
		/// </summary>
		[DispId(7)]
		public int InitSetSupportedHostactionObjectState([In] string objectName,[In] string stateName)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetSupportedHostactionObjectState|{DateTime.Now:o}|{objectName}|{stateName}");
			int result;

			try
			{
				var args = new object[] { objectName, stateName };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("InitSetSupportedHostactionObjectState", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetSupportedHostactionObjectState FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetSupportedHostactionObjectState|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Object name then property name, by value.
		/// </summary>
		[DispId(8)]
		public int InitSetSupportedHostactionProperty([In] string objectName,[In] string property)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InitSetSupportedHostactionProperty|{DateTime.Now:o}|{objectName}|{property}");
			int result;

			try
			{
				var args = new object[] { objectName, property };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("InitSetSupportedHostactionProperty", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetSupportedHostactionProperty FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InitSetSupportedHostactionProperty|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// send query result to assist
		/// </summary>
		public int SendQueryResultToAssist(IPatientScanQuery query, IScanQueryResult queryResult)
		{
			// Only the result object's ToString appears in this entry line; the full XML is traced
			// once built.
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+SendQueryResultToAssist|{DateTime.Now:o}|{queryResult}");
			int result;

			try
			{
				////package the result to xml...
				// patient_result
				//  queryResult
				//    table[name="patient"]
				//      rows
				//        row
				//           value [name = xxx, value=aaa]
				//           value [name = xxx_short,value = yyy]
				//      columns
				//         column[name=üüü]
				var tableSchemaBuilder = new AssistTableSchemaBuilder();

				// XmlResolver is null so the document never resolves external resources while
				// being built or saved.
				var doc = new System.Xml.XmlDocument
				{
					XmlResolver = null
				};
				// Root element; it is appended to the document only after all tables are added, so
				// a document without tables still carries an empty queryResult element.
				XmlElement qr = doc.CreateElement("queryResult");

				// rozbal tabely
				var tables = (queryResult is IScanQueryResult2 qr2) ? qr2.Tables : ((queryResult!=null && !string.IsNullOrWhiteSpace(queryResult.TableName)) ? new IScanQueryResultTable[] { new ScanQueryResultTableAdaptor(queryResult) } : new IScanQueryResultTable[] { });

				foreach (var table in tables)
				{
					XmlElement qrTable = doc.CreateElement("table");
					// The table name is lower-cased for both the XML attribute and the schema
					// lookup below, so "Patient" and "patient" are treated alike.
					var tableName = table.TableName.ToLowerInvariant();
					qrTable.SetAttribute("name", tableName);

					//  radky
					var rows = table.Rows;
					XmlElement qrRows = doc.CreateElement("rows");
					// Collects every key seen in any row; the set keeps one copy of each key,
					// compared case-sensitively.
					HashSet<string> rowColNames = new HashSet<string>();

					foreach (var row in rows)
					{
						XmlElement qrRow = doc.CreateElement("row");
						foreach (var kv in row)
						{
							XmlElement c = doc.CreateElement("value");
							// Row value names keep their original case, while the column names
							// written below are lower-cased.
							c.SetAttribute("name", kv.Key);
							c.SetAttribute("value", kv.Value);
							rowColNames.Add(kv.Key);
							qrRow.AppendChild(c);
						}
						qrRows.AppendChild(qrRow);
					}



					// Declared column names are added to the keys found in rows, so a column with
					// no values in any row still appears.
					if (table.ColumnNames!= null && table.ColumnNames.Length>0)
					{
						foreach(var cn in table.ColumnNames)
						{
							rowColNames.Add(cn);
						}
					}

					string[] sqlColumnNames;
					// Only when neither rows nor declared names give any column is the schema
					// builder consulted, for example an empty "patient" table takes its columns
					// from the schema if one is defined, else the single column "id".
					if (rowColNames.Count==0)
					{
						var tableDef = tableSchemaBuilder.GetTableDef(tableName);
						if (tableDef!=null)
						{
							sqlColumnNames = tableDef.ColumnNames;
						} else {
							// fallback no schema
							sqlColumnNames = new string[] { "id" };
						}
					} else
					{
						// Example: rows with keys Name and Birth plus declared ColumnNames
						// ["Name"] give a set of two, so two column elements are written.
						sqlColumnNames = new string[rowColNames.Count];
						rowColNames.CopyTo(sqlColumnNames, 0);
					}

					XmlElement qrColumns = doc.CreateElement("columns");
					foreach (var c in sqlColumnNames)
					{
						XmlElement cc = doc.CreateElement("column");
						// Column names are lower-cased here, so Name is written as name.
						cc.SetAttribute("name", c.ToLowerInvariant());
						qrColumns.AppendChild(cc);
					}

					// Columns are appended before rows, so inside each table element the columns
					// block comes first.
					qrTable.AppendChild(qrColumns);
					qrTable.AppendChild(qrRows);
					qr.AppendChild(qrTable);
				}
				doc.AppendChild(qr);

				// Traces the whole XML, including every row value, whenever the switch is enabled.
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ScanPatientResult|{DateTime.Now:o}|{doc.OuterXml}");

				byte[] buffer;
				using (var memStream = new MemoryStream())
				{
					// The serialized document is sent as a byte array rather than as a string.
					doc.Save(memStream);
					buffer = memStream.ToArray();
				}

				// query is first dereferenced here, after the XML is built; a null query throws at
				// this point and goes to the catch below.
				object[] args = new object[] { query.ScanActionId, query.PatientId, buffer };
				// The engine member called is SendScanQueryResult, whose name differs from this
				// method's, with scan action id, patient id and XML bytes in that order.
				result = (int)dpConnector.GetType().InvokeMember("SendScanQueryResult", BindingFlags.GetProperty, null, dpConnector, args);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-SendQueryResultToAssist FAILED|{DateTime.Now:o}|{exc}");
				// Logged and then thrown again to the caller.
				throw exc;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-SendQueryResultToAssist|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Four arguments by value: object name, object id, state name and int action id.
		/// </summary>
		[DispId(15)]
		public int StateBeginObjectState([In] string objectName,[In] string objectId,[In] string stateName,[In] int actionId)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+StateBeginObjectState|{DateTime.Now:o}|{objectName}|{objectId}|{stateName}|{actionId}");
			int result;

			try
			{
				var args = new object[] { objectName, objectId, stateName, actionId };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("StateBeginObjectState", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateBeginObjectState FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateBeginObjectState|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Returns two strings through out parameters that the engine fills in during the call.
		/// </summary>
		[DispId(48)]
		public int StateCallCustomfunction(
		 [In] string plugin,
		 [In] string function,
		 [In] string paramNameJson,
		 out string asyncCookie,
		 out string errorMessage)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+StateCallCustomfunction|{DateTime.Now:o}|{plugin}|{function}|{paramNameJson}");
			int result;

			try
			{
				// Slots 3 and 4 hold empty strings only as placeholders for the two out values.
				object[] args = new object[] { plugin,
				 function,
				 paramNameJson,
				 "",
				 "" };
				var parameterModifiers = new ParameterModifier(args.Length);
				// Marking slots 3 and 4 as by-reference makes the COM call write the engine's
				// values back into args, which are read right after the call.
				parameterModifiers[3] = true;
				parameterModifiers[4] = true;
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("StateCallCustomfunction", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
				// Both outs are copied whatever the result code is, and either may be null if the
				// engine wrote null.
				asyncCookie = (string)args[3];
				errorMessage = (string)args[4];
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCallCustomfunction FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCallCustomfunction|{DateTime.Now:o}|{result}|{asyncCookie}|{errorMessage}");
			return result;
		}
		/// <summary>
		/// Same by-reference setup as StateCallCustomfunction, but the JSON output is kept only on
		/// success.
		/// </summary>
		[DispId(29)]
		public int StateCallCustomfunctionSynchronous(
		 [In] string plugin,
		 [In] string function,
		 [In] string paramNameJson,
		 out string returnParamJson,
		 out string errorMessage)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+StateCallCustomfunctionSynchronous|{DateTime.Now:o}|{plugin}|{function}|{paramNameJson}");
			int result;

			try
			{
				object[] args = new object[] { plugin,
				 function,
				 paramNameJson,
				 "",
				 ""  };
				var parameterModifiers = new ParameterModifier(args.Length);
				parameterModifiers[3] = true;
				parameterModifiers[4] = true;
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("StateCallCustomfunctionSynchronous", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
				// A non-zero result discards the returned JSON and gives "", while errorMessage
				// below is still copied.
				if (result == 0)
				{
					returnParamJson = (string)args[3];
				} else
				{
					returnParamJson = "";
				}
				errorMessage = (string)args[4];

				// A null JSON on success becomes the text "null", so callers always get a string
				// that parses as JSON; for example result 0 with nothing written gives "null", and
				// result 5 gives "".
				if (returnParamJson == null)
				{
					returnParamJson = "null";
				}
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCallCustomfunctionSynchronous FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCallCustomfunctionSynchronous|{DateTime.Now:o}|{result}|{returnParamJson}|{errorMessage}");
			return result;
		}
		/// <summary>
		/// Fixed signature of plugin, function, a synchronous flag, seven inputs p0 to p6 and seven
		/// outputs o0 to o6.
		/// </summary>
		[DispId(19)]
		public int StateCallPluginFunction(
		 [In] string plugin,
		 [In] string function,
		 [In] bool synchronous,
		 [In] string p0,
		 [In] string p1,
		 [In] string p2,
		 [In] string p3,
		 [In] string p4,
		 [In] string p5,
		 [In] string p6,
		 out string o0,
		 out string o1,
		 out string o2,
		 out string o3,
		 out string o4,
		 out string o5,
		 out string o6)
		{
			// Like DInitEnterMsgLoop this method has no catch, so engine failures propagate
			// without a FAILED trace line and the exit line is written only when the call returns.
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+StateCallPluginFunction|{DateTime.Now:o}|{plugin}|{function}|{synchronous}");
			// Layout: index 0 plugin, 1 function, 2 the bool flag, 3 to 9 the inputs p0 to p6, and
			// 10 to 16 placeholders for the outputs.
			var args = new object[] {
				 plugin,
				 function,
				 synchronous,
				 p0,
				 p1,
				 p2,
				 p3,
				 p4,
				 p5,
				 p6,
				 "",
				 "",
				 "",
				 "",
				 "",
				 "",
				 ""  };
			var parameterModifiers = new ParameterModifier(args.Length);
			// Slots 10 to 16 are marked by-reference so the engine's output values are written
			// back into args.
			parameterModifiers[10] = true;
			parameterModifiers[11] = true;
			parameterModifiers[12] = true;
			parameterModifiers[13] = true;
			parameterModifiers[14] = true;
			parameterModifiers[15] = true;
			parameterModifiers[16] = true;
			var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

			var result = (int)dpConnector.GetType().InvokeMember("StateCallPluginFunction", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			// Outputs are read only on result 0; any other result sets all seven outs to "" and
			// ignores what the engine wrote.
			if (result==0)
			{
				o0 = (string)args[10];
				o1 = (string)args[11];
				o2 = (string)args[12];
				o3 = (string)args[13];
				o4 = (string)args[14];
				o5 = (string)args[15];
				o6 = (string)args[16];
			} else
			{
				o0 = "";
				o1 = "";
				o2 = "";
				o3 = "";
				o4 = "";
				o5 = "";
				o6 = "";
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCallPluginFunction|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// One int argument, by value.
		/// </summary>
		[DispId(18)]
		public int StateCommitObjectState([In] int stateId)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+StateCommitObjectState|{DateTime.Now:o}|{stateId}");
			int result;

			try
			{
				var args = new object[] { stateId };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("StateCommitObjectState", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCommitObjectState FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCommitObjectState|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// The JSON text is traced in full at entry.
		/// </summary>
		[DispId(34)]
		public int StateCommitObjectStateAsJson([In] string json)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+StateCommitObjectStateAsJson|{DateTime.Now:o}|{json}");
			int result;

			try
			{
				var args = new object[] { json };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("StateCommitObjectStateAsJson", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCommitObjectStateAsJson FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateCommitObjectStateAsJson|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Only stateId is traced; property and value are not logged.
		/// </summary>
		[DispId(17)]
		public int StateSetObjectProperty([In] int stateId,[In] string property,[In] string Value)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+StateSetObjectProperty|{DateTime.Now:o}|{stateId}");
			int result;

			try
			{
				var args = new object[] { stateId, property, Value };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("StateSetObjectProperty", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateSetObjectProperty FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateSetObjectProperty|{DateTime.Now:o}|{result}");
			return result;
		}
		/// <summary>
		/// Only stateId is traced; the parent object name and id are not logged.
		/// </summary>
		[DispId(16)]
		public int StateSetParentObject([In] int stateId,[In] string parentObjectName,[In] string parentObjectId)
		{
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+StateSetParentObject|{DateTime.Now:o}|{stateId}");
			int result;

			try
			{
				var args = new object[] { stateId, parentObjectName, parentObjectId };
				var parameterModifiers = new ParameterModifier(args.Length);
				var parameterModifiers_args = new ParameterModifier[] { parameterModifiers };

				result = (int)dpConnector.GetType().InvokeMember("StateSetParentObject", BindingFlags.GetProperty, null, dpConnector, args, parameterModifiers_args, null, null);
			}
			catch (Exception exc)
			{
				Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateSetParentObject FAILED|{DateTime.Now:o}|{exc}");
				throw;
			}
			Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-StateSetParentObject|{DateTime.Now:o}|{result}");
			return result;
		}

		/// <summary>
		/// Restores serials.db under globalFixPath from an embedded resource when the file is
		/// missing or empty; any existing non-empty file is left alone.
		/// </summary>
		private static void FixSerialsDbIfNeeded(string globalFixPath)
		{
			try
			{
				// Only the exact setting "1" for DisableFixSerialsDb turns the check off; any
				// other value or no setting keeps it on.
				if (!("1".Equals(ConfigurationManager.AppSettings["DisableFixSerialsDb"])))
				{

					var serialsFileInfo = new FileInfo(Path.Combine(globalFixPath, "serials.db"));
					// Both a missing file and a zero-length file count as needing replacement; a
					// file of any other size is kept as is.
					if (!serialsFileInfo.Exists || serialsFileInfo.Length == 0)
					{
						// Written before the resource is looked up, so this line appears even when
						// no resource is found and nothing gets written.
						Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|replacing serials.db|{DateTime.Now:o}");

						// no input file or zero size file...
						using (var embeddedSerialsDb = Assembly.GetExecutingAssembly().GetManifestResourceStream("raldezo.serials.db"))
						if (embeddedSerialsDb != null)
						{
							// FileInfo.Create creates or truncates the file; it is reached only
							// when the named resource exists in this assembly.
							using (var output = serialsFileInfo.Create())
							{
								// Copies the resource bytes unchanged into the new file.
								embeddedSerialsDb.CopyTo(output);
							}
						}
					}
                } else
				{ 
					Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|FixSerialsDbIfNeeded disabled|{DateTime.Now:o}");
                } 
			}
			catch (Exception exc)
			{
				// Every failure, including a null path or an IO error, is written unconditionally
				// and swallowed, so the caller continues as if the check had succeeded.
				Trace.WriteLine($"FixStreamDbIfNeeded failed");
				Trace.WriteLine(exc.ToString());
			}
		}

		/// <summary>
		/// Presents a single-table IScanQueryResult as an IScanQueryResultTable so
		/// SendQueryResultToAssist can treat both result kinds with one loop.
		/// </summary>
		class ScanQueryResultTableAdaptor : IScanQueryResultTable
		{
			/// <summary>
			/// The wrapped result is held by reference, and each property below reads from it when
			/// accessed.
			/// </summary>
			private IScanQueryResult scanQueryResult;

			public ScanQueryResultTableAdaptor(IScanQueryResult scanQueryResult)
			{
				this.scanQueryResult = scanQueryResult;
			}

			/// <summary>
			/// Always empty, so columns for a wrapped result come only from row keys or, when there
			/// are none, from the schema lookup.
			/// </summary>
			public string[] ColumnNames => new string[] { };
			/// <summary>
			/// Returns the wrapped result's Rows array itself on each access.
			/// </summary>
			public IDictionary<string, string>[] Rows => this.scanQueryResult.Rows;

			/// <summary>
			/// Passed through unchanged; lower-casing happens in SendQueryResultToAssist.
			/// </summary>
			public string TableName => this.scanQueryResult.TableName;
		}
	}
}
