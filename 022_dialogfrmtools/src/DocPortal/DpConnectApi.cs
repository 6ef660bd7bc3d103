/*
 * Declares the entry points of the native dpconnect.dll for platform invoke, plus the structure of
 * four callbacks handed to it. Every call goes straight to the library with no managed logic. In
 * the entries that declare CharSet.Ansi, strings are converted to ANSI in the system code page on
 * the way in and out. Most entries return DP_RETURN_CODE, while dpstate_beginObjectState returns
 * an int of the same type as the stateId taken by the other dpstate_ calls.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace DocPortal {
  public class DpConnect {
    [DllImport("dpconnect.dll", EntryPoint="dpbuild_clear", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpbuild_clear(string collectionName);

    [DllImport("dpconnect.dll", EntryPoint="dpbuild_clearAll")]
    public static extern DP_RETURN_CODE dpbuild_clearAll();

    [DllImport("dpconnect.dll", EntryPoint="dpbuild_get", CharSet=CharSet.Ansi)]
    public static extern string dpbuild_get(string collectionName);

    [DllImport("dpconnect.dll", EntryPoint="dpbuild_listAddItem", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpbuild_listAddItem(string collectionName, string item);

    [DllImport("dpconnect.dll", EntryPoint="dpbuild_listBegin", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpbuild_listBegin(string collectionName);

    /// <summary>
    /// Takes the collection name and the column values p0 to p24 as separate arguments, so every
    /// call supplies all 25 strings.
    /// </summary>
    [DllImport("dpconnect.dll", EntryPoint="dpbuild_tableAddRow", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpbuild_tableAddRow(string collectionName, string p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10, string p11, string p12, string p13, string p14, string p15, string p16, string p17, string p18, string p19, string p20, string p21, string p22, string p23, string p24);

    [DllImport("dpconnect.dll", EntryPoint="dpbuild_tableBegin", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpbuild_tableBegin(string collectionName, int columnRow);

    [DllImport("dpconnect.dll", EntryPoint="dpinit_done")]
    public static extern DP_RETURN_CODE dpinit_done();

    /// <summary>
    /// Declared void, so the library gives no return code for it.
    /// </summary>
    [DllImport("dpconnect.dll", EntryPoint="dpinit_enterMsgLoop")]
    public static extern void dpinit_enterMsgLoop();

    [DllImport("dpconnect.dll", EntryPoint="dpinit_hostShutdown")]
    public static extern DP_RETURN_CODE dpinit_hostShutdown();

    /// <summary>
    /// Unlike all other entries, this one names the library with a docportal\\ relative path, so
    /// the loader looks for the file in that subfolder.
    /// </summary>
    [DllImport("docportal\\dpconnect.dll", EntryPoint="dpinit_setDbPath", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpinit_setDbPath(string binaryPath, string globalFixPath, string globalVariablePath, string localPath);

    [DllImport("dpconnect.dll", EntryPoint="dpinit_setFlags")]
    public static extern DP_RETURN_CODE dpinit_setFlags(int flags);

    /// <summary>
    /// structHostApi is a class with sequential layout, so the marshaler passes a pointer to an
    /// unmanaged copy of its four function pointers. The delegates stored in it must stay
    /// referenced in managed code for as long as the library may call them, or the garbage
    /// collector can free them.
    /// </summary>
    [DllImport("dpconnect.dll", EntryPoint="dpinit_setHostAPI", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpinit_setHostAPI(structHostApi hostApi);

    [DllImport("dpconnect.dll", EntryPoint="dpinit_setHostinformation", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpinit_setHostinformation(string key, string value);

    [DllImport("dpconnect.dll", EntryPoint="dpinit_setObjectstateFlags", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpinit_setObjectstateFlags(string objectName, int flags);

    [DllImport("dpconnect.dll", EntryPoint="dpinit_setObjectstatePropertyFlags", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpinit_setObjectstatePropertyFlags(string objectName, string property, int flags);

    [DllImport("dpconnect.dll", EntryPoint="dpinit_setSupportedHostactionObjects", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpinit_setSupportedHostactionObjects(string objectName);

    [DllImport("dpconnect.dll", EntryPoint="dpinit_setSupportedHostactionObjectState", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpinit_setSupportedHostactionObjectState(string objectName, string stateName);

    [DllImport("dpconnect.dll", EntryPoint="dpinit_setSupportedHostactionProperty", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpinit_setSupportedHostactionProperty(string objectName, string property);

    [DllImport("dpconnect.dll", EntryPoint="dpinternal_setFlags")]
    public static extern DP_RETURN_CODE dpinternal_setFlags(int flags, int qtConnectionType);

    /// <summary>
    /// Returns a plain int rather than DP_RETURN_CODE; its type matches the stateId parameter of
    /// dpstate_commitObjectState, dpstate_setObjectProperty and dpstate_setParentObject.
    /// </summary>
    [DllImport("dpconnect.dll", EntryPoint="dpstate_beginObjectState", CharSet=CharSet.Ansi)]
    public static extern int dpstate_beginObjectState(string objectName, string objectId, string stateName, int actionId);

    /// <summary>
    /// Takes seven string inputs p0 to p6 and seven StringBuilder outputs o0 to o6. For each output
    /// the marshaler hands the library a buffer of the builder's capacity and copies back what it
    /// writes, so callers must size each capacity beforehand. By default the Boolean is marshaled
    /// as a 4-byte Win32 BOOL.
    /// </summary>
    [DllImport("dpconnect.dll", EntryPoint="dpstate_callPluginFunction", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpstate_callPluginFunction(string plugin, string function, Boolean synchronous, string p0, string p1, string p2, string p3, string p4, string p5, string p6, StringBuilder o0, StringBuilder o1, StringBuilder o2, StringBuilder o3, StringBuilder o4, StringBuilder o5, StringBuilder o6);

    [DllImport("dpconnect.dll", EntryPoint="dpstate_commitObjectState")]
    public static extern DP_RETURN_CODE dpstate_commitObjectState(int stateId);

    [DllImport("dpconnect.dll", EntryPoint="dpstate_setObjectProperty", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpstate_setObjectProperty(int stateId, string property, string value);

    [DllImport("dpconnect.dll", EntryPoint="dpstate_setParentObject", CharSet=CharSet.Ansi)]
    public static extern DP_RETURN_CODE dpstate_setParentObject(int stateId, string parentObjectName, string parentObjectId);
  }
  // Four function pointers one after another: sequential layout puts them at 0, 4, 8, 12 on 32 bits and at
  // pointer-size steps on 64 bits, where fixed offsets of 4 do not load.
  [StructLayout(LayoutKind.Sequential)]
  public class structHostApi {
    /// <summary>
    /// UnmanagedType.FunctionPtr turns each delegate field into a native function pointer in the
    /// marshaled structure.
    /// </summary>
    [MarshalAs(UnmanagedType.FunctionPtr)]
    public HostBeginHostAction dphost_beginHostAction;
    [MarshalAs(UnmanagedType.FunctionPtr)]
    public HostSetParentObject dphost_setParentObject;
    [MarshalAs(UnmanagedType.FunctionPtr)]
    public HostSetActionProperty dphost_setActionProperty;
    [MarshalAs(UnmanagedType.FunctionPtr)]
    public HostCommitObjectState dphost_commitObjectState;
  }
}
