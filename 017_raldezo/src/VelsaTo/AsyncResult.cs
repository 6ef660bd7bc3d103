/*
 * Holds a call's result code, error message and JSON result as public fields and prints them
 * pipe-separated.
 */
using System.Diagnostics;


namespace raldezo.VelsaTo {
  public class AsyncResult {
    public int callResult;
    public string errorMessage;
    public string jsonResult;

    /// <summary>
    /// A BooleanSwitch named after the lowercased class name, defaulting to "1", which is on.
    /// </summary>
    static BooleanSwitch ssIntf = new BooleanSwitch(typeof(AsyncResult).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(AsyncResult).ToString()}", "1");

    public override string ToString() {
      return $"AsyncResult|{callResult}|{jsonResult}|{errorMessage}";
    }  // public string ToString()

  }  // public class AsyncResult
}
