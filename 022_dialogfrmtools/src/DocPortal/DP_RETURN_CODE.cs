/*
 * The return code of the document portal's dpconnect.dll functions. DpWrapper hands it to COM callers as its
 * number, so only the numeric value counts; no value is named by the callers.
 */
namespace DocPortal
{
  public enum DP_RETURN_CODE : int
  {
  }
}
