/*
 * Exposes a COM class with a dual interface generated from its public methods, which mirror the
 * DpConnect entry points but return int instead of DP_RETURN_CODE. Only dpinitSetDbPath calls into
 * the native library: it forwards its four paths to dpinit_setDbPath and casts the returned code
 * to int. Every other method returns 0, null or nothing, without any native call.
 */
using DocPortal;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DocPortal
{
  /// <summary>
  /// Wrapper pro metody v dpconnect.dll pro puouziti v dll licence-maker.dll
  /// </summary>
  [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
  [Guid("1128F9E6-2D18-4072-9B56-74A1B5947DC0")]
  public class DpWrapper
  {
    /// <summary>
    /// Returns 0 without calling dpconnect.dll; the same holds for every method below except
    /// dpinitSetDbPath.
    /// </summary>
    public int dpbuild_clear(string collectionName) { return 0; }
    public int dpbuild_clearAll() { return 0; }
    /// <summary>
    /// Returns null rather than any collection content.
    /// </summary>
    public string dpbuild_get(string collectionName) { return null; }
    public int dpbuild_listAddItem(string collectionName, string item) { return 0; }
    public int dpbuild_listBegin(string collectionName) { return 0;  }
    public int dpbuild_tableAddRow(string collectionName, string p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10, string p11, string p12, string p13, string p14, string p15, string p16, string p17, string p18, string p19, string p20, string p21, string p22, string p23, string p24) { return 0; }
    public int dpbuild_tableBegin(string collectionName, int columnRow) { return 0; }
    
    /// <summary>
    /// The name drops the underscore used by the DpConnect entry and by the other methods here, so
    /// COM callers must use dpinitSetDbPath. The native return code is passed through as its
    /// integer value.
    /// </summary>
    public int dpinitSetDbPath(string binaryPath, string globalFixPath, string globalVariablePath, string localPath) 
    {
      return (int)DpConnect.dpinit_setDbPath(binaryPath, globalFixPath, globalVariablePath, localPath);
    }
    public int dpinit_done() { return 0; }
    public void dpinit_enterMsgLoop() { }
    public int dpinit_hostShutdown() { return 0; }
    public int dpinit_setFlags(int flags) { return 0; }
    /// <summary>
    /// Accepts a structHostApi but does not pass it on, so no callbacks reach the library through
    /// this class.
    /// </summary>
    public int dpinit_setHostAPI(structHostApi hostApi) { return 0; }
    public int dpinit_setHostinformation(string key, string value) { return 0; }
    public int dpinit_setObjectstateFlags(string objectName, int flags) { return 0; }
    public int dpinit_setObjectstatePropertyFlags(string objectName, string property, int flags) { return 0; }
    public int dpinit_setSupportedHostactionObjects(string objectName) { return 0; }
    public int dpinit_setSupportedHostactionObjectState(string objectName, string stateName) { return 0; }
    public int dpinit_setSupportedHostactionProperty(string objectName, string property) { return 0; }
    public int dpinternal_setFlags(int flags, int qtConnectionType) { return 0; }
    public int dpstate_beginObjectState(string objectName, string objectId, string stateName, int actionId) { return 0; }
    /// <summary>
    /// The StringBuilder outputs are left exactly as the caller passed them.
    /// </summary>
    public int dpstate_callPluginFunction(string plugin, string function, Boolean synchronous, string p0, string p1, string p2, string p3, string p4, string p5, string p6, StringBuilder o0, StringBuilder o1, StringBuilder o2, StringBuilder o3, StringBuilder o4, StringBuilder o5, StringBuilder o6) { return 0; }
    public int dpstate_commitObjectState(int stateId) { return 0; }
    public int dpstate_setObjectProperty(int stateId, string property, string value) { return 0; }
    public int dpstate_setParentObject(int stateId, string parentObjectName, string parentObjectId) { return 0; }
  }
}
