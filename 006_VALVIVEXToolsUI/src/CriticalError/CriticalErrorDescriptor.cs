/*
 * Collects an error report from exception and call-stack text, user-entered fields such as name,
 * email and steps, and machine facts read from the environment, then flattens it all into a
 * one-row DataSet. The constructor first renders the exception and stack on a helper thread under
 * the invariant culture, and falls back to plain ToString. Machine facts are computed properties:
 * DPI and machine id are kept in static caches after their first successful lookup, while memory,
 * OS version and bitness are read on each access. CreateDataSet is the export step, and it turns
 * empty strings and missing values into DBNull. CriticalErrorDescriptorCmp derives from
 * BindableComponent with this type as its argument.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.UI.Properties;

namespace VALVIVEX.Tools.UI.CriticalError
{
    [Serializable]
    internal class CriticalErrorDescriptor : ICloneable
    {
        public CriticalErrorDescriptor()
        {
        }

        /// <summary>
        /// Either argument may be null, and then the matching text stays null. Each text is first
        /// rendered under the invariant culture. If that yields null or empty, for example because
        /// rendering threw on the helper thread, the object's own ToString under the caller's
        /// culture is used instead.
        /// </summary>
        public CriticalErrorDescriptor(Exception e, StackTrace sourceStack)
        {
            if (e != null)
            {
                this.ExceptionText = CriticalErrorDescriptor.TryGetLocaleInvariantString(e);
                if (string.IsNullOrEmpty(this.ExceptionText))
                {
                    this.ExceptionText = e.ToString();
                }
            }

            if (sourceStack != null)
            {
                this.SourceStackText = CriticalErrorDescriptor.TryGetLocaleInvariantString(sourceStack);
                if (string.IsNullOrEmpty(this.SourceStackText))
                {
                 this.SourceStackText = sourceStack.ToString();
                }
            }
        }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Name { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Email { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string StepsToReplicate { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Comment { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string HcpCode { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SerialNumber { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Product { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ProductVersion { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime? BuildTime { get; set; }

        /// <summary>
        /// This and the following machine properties are computed on each read and not stored, so a
        /// clone or a later CreateDataSet shows the machine at that moment.
        /// </summary>
        public string OSVersion { get { return Environment.OSVersion.ToString(); } }

        /// <summary>
        /// Gives total physical memory in bytes as an invariant-culture number. It is empty when
        /// the system call reports failure and null if the call threw.
        /// </summary>
        public string TotalPhysicalMemory { get { return CriticalErrorDescriptor.TryToGetTotalPhysicalMemoryString(); } }

        public int OsBits
        {
            get
            {
                // Reports the operating system, not this process: a 32-bit process on 64-bit
                // Windows still yields 64.
                return Environment.Is64BitOperatingSystem ? 64 : 32;
            }
        }

        /// <summary>
        /// Pointer size in bytes times 8, so 4 gives 32 for a 32-bit process and 8 gives 64.
        /// </summary>
        public int AppBits { get { return 8 * IntPtr.Size; } }

        public int? DPI
        {
            get
            {
                // Null when the DPI lookup failed; the first successful value is kept for the rest
                // of the process.
                return CriticalErrorDescriptor.TryGetDPI();
            }
        }

        /// <summary>
        /// Base64 of the SID found for the machine name, cached after the first success; null while
        /// the lookup keeps throwing.
        /// </summary>
        public string MachineId { get { return CriticalErrorDescriptor.TryGetMachineId(); } }

        public string MachineName { get { return Environment.MachineName; } }

        [Bindable(true)]
        public string ExceptionData
        {
            // Null texts concatenate as empty, so both headings appear even without an exception
            // or a stack.
            get { return "ExceptionText:\r\n" + this.ExceptionText + "\r\n\r\nSourceCallStack:\r\n" + this.SourceStackText; }
        }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SapId { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int? Zoom { get; set; }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SourceStackText { get; set; }

        /// <summary>
        /// Process-wide caches shared by all descriptors. Null means not yet obtained or the last
        /// attempt failed, so each lookup is retried until one succeeds.
        /// </summary>
        private static int? osBits = null;
        private static int? dpi = null;
        private static string machineId = null;

        /// <summary>
        /// Builds the dataset ExceptionDescriptor with one table, Exception, holding exactly one
        /// row. Rows.Add matches values to columns by position, so the argument list below must
        /// follow the column order declared here.
        /// </summary>
        public DataSet CreateDataSet()
        {
            var ds = new DataSet("ExceptionDescriptor");
            DataTable por = ds.Tables.Add("Exception");

            por.Columns.Add("Name", typeof(string));
            por.Columns.Add("Email", typeof(string));
            por.Columns.Add("StepsToReplicate", typeof(string));
            por.Columns.Add("Comment", typeof(string));
            por.Columns.Add("Product", typeof(string));
            por.Columns.Add("ProductVersion", typeof(string));
            por.Columns.Add("OSVersion", typeof(string));
            por.Columns.Add("TotalPhysicalMemory", typeof(string));
            por.Columns.Add("OsBits", typeof(int));
            por.Columns.Add("AppBits", typeof(int));
            por.Columns.Add("DPI", typeof(int));
            por.Columns.Add("MachineId", typeof(string));
            por.Columns.Add("MachineName", typeof(string));
            por.Columns.Add("ExceptionText", typeof(string));
            por.Columns.Add("SourceStackText", typeof(string));
            // The ICZ column is filled from HcpCode.
            por.Columns.Add("ICZ", typeof(string));
            por.Columns.Add("SerialNumber", typeof(string));
            por.Columns.Add("BuildTime", typeof(DateTime));
            por.Columns.Add("SapId", typeof(string));
            por.Columns.Add("Zoom", typeof(int));

            // The serial number is stored lowercased, while SapId is kept as given.
            object serialNumber = (!string.IsNullOrEmpty(this.SerialNumber))? this.SerialNumber.ToLowerInvariant() : DBNull.Value as object;
            object sapId = (!string.IsNullOrEmpty(this.SapId))? this.SapId : DBNull.Value as object;
            // Without a SapId, a serial number that starts with c in any case doubles as the
            // SapId. For example, SapId null and SerialNumber C1234 give sapId c1234.
            if (sapId is DBNull)
            {
                if (!string.IsNullOrEmpty(this.SerialNumber) && this.SerialNumber.ToLowerInvariant().StartsWith("c"))
                {
                    sapId = this.SerialNumber.ToLowerInvariant();
                }
            }
            // Null or empty strings and missing nullable values are written as DBNull, so the row
            // holds no value rather than an empty string. OsBits and AppBits are always present.
            por.Rows.Add(
                (!string.IsNullOrEmpty(this.Name))? this.Name : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.Email))? this.Email : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.StepsToReplicate))? this.StepsToReplicate : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.Comment))? this.Comment : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.Product))? this.Product : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.ProductVersion))? this.ProductVersion : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.OSVersion))? this.OSVersion : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.TotalPhysicalMemory))? this.TotalPhysicalMemory : DBNull.Value as object,
                this.OsBits,
                this.AppBits,
                !this.DPI.HasValue? DBNull.Value as object : this.DPI.Value,
                (!string.IsNullOrEmpty(this.MachineId))? this.MachineId : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.MachineName))? this.MachineName : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.ExceptionText))? this.ExceptionText : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.SourceStackText))? this.SourceStackText : DBNull.Value as object,
                (!string.IsNullOrEmpty(this.HcpCode)) ? this.HcpCode : DBNull.Value as object,
                serialNumber,                
                (this.BuildTime as object ?? DBNull.Value),
                sapId,
                this.Zoom.HasValue? this.Zoom.Value as object : DBNull.Value as object);

            // Marks the new row Unchanged, so the dataset reports no pending changes.
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Shallow copy. Every stored member is a string or a nullable value, so changing a
        /// property on the copy leaves the original untouched.
        /// </summary>
        public CriticalErrorDescriptor Clone()
        {
            return(CriticalErrorDescriptor)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        [DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ExceptionText { get; set; }

        /// <summary>
        /// Returns null for a null object or on any failure, after tracing the exception. The
        /// constructor treats null as the cue to fall back to ToString.
        /// </summary>
        private static string TryGetLocaleInvariantString(object obj)
        {
            try
            {
                if (obj == null)
                    return null;

                return GetLocaleInvariantString(obj);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            return null;
        }

        private static string GetLocaleInvariantString(object obj)
        {
            string outputString = null;
            // Rendering runs on a fresh thread whose culture and UI culture are set to invariant.
            // Messages and numbers therefore come out culture-neutral without changing the
            // caller's thread culture.
            var thr = new Thread(
                delegate()
                    {
                        try
                        {
                            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                            outputString = CriticalErrorDescriptor.ObjectToString(obj);
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine(e.ToString());
                        }
                    });

            // Join blocks until the worker ends, so outputString is read only after the worker
            // wrote it, or left it null because rendering threw.
            thr.Start();
            thr.Join();
            Thread.MemoryBarrier();
            return outputString;
        }

        /// <summary>
        /// Generic FaultException types with one type argument are formatted with a resource
        /// template from the type, the message and the Detail value, with Detail itself passed
        /// recursively through this method. Any other object, or a failure or empty result here,
        /// falls back to obj.ToString.
        /// </summary>
        internal static string ObjectToString(object obj)
        {
            if (obj == null)
                return null;

            string outputString = null;

            try
            {
                var e = obj as Exception;
                if (e != null)
                {
                    var eType = e.GetType();
                    // The type is matched by its full-name prefix, where the backtick marks the
                    // generic FaultException<T>; the non-generic FaultException does not match.
                    if (eType.IsGenericType && eType.FullName.StartsWith("System.ServiceModel.FaultException`"))
                    {
                        if (eType.GetGenericArguments().Length == 1)
                        {
                            // Detail is a public property in all FaultException<T> types.
                            var detail = eType.InvokeMember("Detail", BindingFlags.GetProperty, null, e, null);
                            // A null Detail contributes an empty string to the template.
                            outputString = string.Format(Properties.Resources.SFxFaultExceptionToString3, eType, e.Message, (detail != null? CriticalErrorDescriptor.ObjectToString(detail) : string.Empty));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }

            if (string.IsNullOrEmpty(outputString))
            {
                outputString = obj.ToString();
            }

            return outputString;
        }

        private static string TryToGetTotalPhysicalMemoryString()
        {
            try
            {
                var msex = new NativeMethods.MEMORYSTATUSEX();
                // GlobalMemoryStatusEx requires the structure's own size in dwLength before the
                // call.
                msex.dwLength = ((uint)Marshal.SizeOf(typeof(NativeMethods.MEMORYSTATUSEX)));

                if (NativeMethods.GlobalMemoryStatusEx(msex) == false)
                    return string.Empty;

                return msex.ullTotalPhys.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Pointer size is checked first, because a 64-bit process implies a 64-bit OS. Otherwise
        /// IsWow64Process reports whether this 32-bit process runs under WOW64 on a 64-bit OS. If
        /// that call fails, the cache stays null.
        /// </summary>
        private static int? TryGetOsBits()
        {
            if (osBits == null)
            {
                try
                {
                    if (IntPtr.Size == 8)
                        osBits = 64;
                    else
                    {
                        using (Process currentProcess = Process.GetCurrentProcess())
                        {
                            bool res = false;
                            if (NativeMethods.IsWow64Process(currentProcess.Handle, out res))
                            {
                                osBits = res ? 64 : 32;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
            }

            return osBits;
        }

        private static int? TryGetDPI()
        {
            if (dpi == null)
            {
                try
                {
                    // Keeps only the Width of the system DPI reported by the form base class.
                    dpi = BaseFormTemplate<FakeGuiParams>.GetCurrentSystemDpi().Width;
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
            }

            return dpi;
        }

        private static string TryGetMachineId()
        {
            if (machineId == null)
            {
                try
                {
                    machineId = GetMachineId();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
            }

            return machineId;
        }

        /// <summary>
        /// Looks up the account named like the machine and returns its SID bytes as Base64. It uses
        /// the two-call pattern: a first call with no buffers to learn the SID and domain-name
        /// sizes, then a second call with buffers of those sizes.
        /// </summary>
        private static string GetMachineId()
        {
            string hostName = Environment.MachineName;
            int cbSid = 0, cchDomainName = 0;
            int whichAccount;
            byte[] rgbSid = null;
            bool callContinue =
                    NativeMethods.LookupAccountName(null, hostName, rgbSid, ref cbSid, null, ref cchDomainName, out whichAccount);

            // With empty buffers the first call must fail; success would leave no sizes to
            // allocate from.
            if (callContinue == true)
                throw new InvalidOperationException("Unexpected return value true of LookupAccountName().");

            int error = Marshal.GetLastWin32Error();
            // Any failure other than a too-small buffer is thrown as the matching exception.
            if (error != 122) // ERROR_INSUFFICIENT_BUFFER
                throw Marshal.GetExceptionForHR(NativeMethods.GetHRForWin32Error(error));

            var strDomainName = new StringBuilder(cchDomainName);
            rgbSid = new byte[cbSid];
            if (NativeMethods.LookupAccountName(null, hostName, rgbSid, ref cbSid,
                strDomainName, ref cchDomainName, out whichAccount) == false)
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());

            // Only the SID is kept; the domain name and account type are discarded.
            return Convert.ToBase64String(rgbSid);
        }
    }
    /// <summary>
    /// Gives CriticalErrorDescriptor the behaviour of BindableComponent and adds nothing itself.
    /// </summary>
    internal class CriticalErrorDescriptorCmp : BindableComponent<CriticalErrorDescriptor>
    {
        public CriticalErrorDescriptorCmp()
        {
        }
    }
}
