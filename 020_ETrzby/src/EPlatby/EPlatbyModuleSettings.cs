/*
 * The card-payment module's settings, set by ComEPlatbyStarter.Init from its init parameters.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using VALVIVEX.Tools;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.UI.Common;

namespace EPlatby
{
    internal static class EPlatbyModuleSettings
    {
        private static EPlatbyInitParams _initParams = new EPlatbyInitParams();
        private static ICriticalExceptionResolver _criticalExceptionResolver;
        private static IUserPreferencesPersistor _userPreferences;

        internal static void Initialize(EPlatbyInitParams initParams)
        {
            _initParams = initParams ?? throw new ArgumentNullException(nameof(initParams));
            _criticalExceptionResolver = initParams.CriticalExceptionResolver ?? new ETrzby.ETrzbyCriticalExceptionResolver
            {
                UserName = initParams.EmployeeName,
                UserEmail = initParams.EmployeeEmail,
                UserHcpCode = initParams.HcpCode,
                UserLicenceSerialNumber = initParams.LicenceSerial,
                BuildTime = PEHelper.GetBuildTimeUtcFromPEHeader(Assembly.GetExecutingAssembly()),
                ProductName = initParams.ProductName,
                ProductVersion = initParams.ProductVersion
            };
        }

        internal static int FormScalingFactor => _initParams.FormScalingFactor == 0 ? 100 : _initParams.FormScalingFactor;

        internal static string DefaultHelpUrl => _initParams.DefaultHelpUrl;

        internal static ICriticalExceptionResolver CriticalExceptionResolver =>
            _criticalExceptionResolver ?? (_criticalExceptionResolver = new ETrzby.ETrzbyCriticalExceptionResolver { BuildTime = PEHelper.GetBuildTimeUtcFromPEHeader(Assembly.GetExecutingAssembly()) });

        internal static IUserPreferencesPersistor UserPreferences
        {
            get
            {
                if (_userPreferences == null)
                {
                    string prefix = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Replace(' ', '_').Replace('.', '_');
                    System.Threading.Interlocked.CompareExchange(ref _userPreferences, new ETrzby.UserPreferences(prefix + "_EPlatbyUserPreferences.xml"), null);
                }
                return _userPreferences;
            }
        }
    }
}
