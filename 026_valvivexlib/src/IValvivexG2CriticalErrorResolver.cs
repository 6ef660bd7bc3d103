using System;
using System.Runtime.InteropServices;

namespace valvivex.lib
{
    /// <summary>
    /// COM face of the critical-error dialog: the host sets the user and product and shows a saved error.
    /// </summary>
    [ComVisible(true)]
    public interface IValvivexG2CriticalErrorResolver
    {
        string Url { get; set; }
        string UserName { get; set; }
        string UserEmail { get; set; }
        string UserHcpCode { get; set; }
        string UserLicenceSerialNumber { get; set; }
        string SapId { get; set; }
        string ProductName { get; set; }
        string ProductVersion { get; set; }
        DateTime BuildTime { get; set; }
        int Zoom { get; set; }
        string UICulture { get; set; }

        void ResolveError(int dlgOwnerHandle, string exceptionText, string sourceStackText, string headerText);
    }
}
