using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using VALVIVEX.Tools.Helpers;
using VALVIVEX.Tools.UI.Common;
using ETrzby.Configuration;
using ICriticalExceptionResolver = VALVIVEX.Tools.ICriticalExceptionResolver;

namespace ETrzby
{
    // Initializes module settings

    internal static class ModuleSettings
    {
        #region Variables & Constants

        private static InitParams _initParams;
        private static UserPreferences _userPreferences;
        private static ICriticalExceptionResolver _criticalExceptionResolver;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="initParams">The initialize parameters.</param>
        /// <exception cref="ArgumentNullException"></exception>
        internal static void Initialize(InitParams initParams)
        {
            if (initParams == null)
            {
                throw new ArgumentNullException("initParams");
            }

            _initParams = initParams;

            if (initParams.CriticalExceptionResolver != null)
            {
                CriticalExceptionResolver = initParams.CriticalExceptionResolver;
                return;
            }

            CriticalExceptionResolver = new ETrzbyCriticalExceptionResolver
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

        internal static void UnInitialize()
        {
            _initParams = null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the critical exception resolver.
        /// </summary>
        /// <value>The critical exception resolver.</value>
        internal static ICriticalExceptionResolver CriticalExceptionResolver
        {
            get
            {
                return _criticalExceptionResolver ?? 
                    (_criticalExceptionResolver = new ETrzbyCriticalExceptionResolver { BuildTime = PEHelper.GetBuildTimeUtcFromPEHeader(Assembly.GetExecutingAssembly()) });
            }

            private set
            {
                _criticalExceptionResolver = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether default credentials are used for connection to server.
        /// </summary>
        /// <value><c>true</c> if default credentials are used; otherwise, <c>false</c>.</value>
        internal static bool UseDefaultCredentials { get { return _initParams.UseDefaultCredentials; } }

        /// <summary>
        /// Gets the name of the remote server.
        /// </summary>
        /// <value>The name of the remote server.</value>
        internal static string ServerName { get { return _initParams.ServerName; } }

        /// <summary>
        /// Gets the username used for authentication to <see cref="ServerName"/>.
        /// </summary>
        /// <value>The username value.</value>
        internal static string Username { get { return _initParams.Username; } }

        /// <summary>
        /// Gets the password used for authentication to <see cref="ServerName"/>.
        /// </summary>
        internal static SecureString SecurePassword { get { return _initParams.SecurePassword; } }

        /// <summary>
        /// Gets the type of the AIS.
        /// </summary>
        /// <value>The type of the AIS.</value>
        internal static string AisType { get { return _initParams.AisType; } }

        /// <summary>
        /// Gets the AIS URL.
        /// </summary>
        /// <value>The AIS URL.</value>
        internal static string AisUrl { get { return _initParams.AisUrl; } }

        /// <summary>
        /// Gets the GUID of the client company.
        /// </summary>
        /// <value>The GUID of the client company.</value>
        internal static Guid? GUID_Company { get { return _initParams.GUID_Company; } }

        /// <summary>
        /// Gets a value indicating whether bypass of server certificate validation is enabled.
        /// </summary>
        /// <value><c>true</c> if certificate validation is bypassed; otherwise, <c>false</c>.</value>
        internal static bool BypassServerCertificateValidation
        {
            get { return Defaults.Instance.Common.BypassServerCertificateValidation; }
        }

        /// <summary>
        /// Amount of days before user certificate expires to warn user.
        /// </summary> 
        internal static int CertExpirationWarningDaysBefore
        {
            get { return Defaults.Instance.Common.CertExpirationWarningDaysBefore; }
        }

        /// <summary>
        /// Enables the Application.EnableVisualStyles method call.
        ///  Should be always true! Can be configured to got visual studio working with disabled visual style.
        /// </summary>
        public static bool EnableVisualStyles
        {
            get { return Defaults.Instance.Common.EnableVisualStyles; }
        }

        /// <summary>
        /// Gets a value indicating whether compatible text rendering is used.
        /// </summary>
        /// <value><c>true</c> if compatible text rendering is used; otherwise, <c>false</c>.</value>
        public static bool UseCompatibleTextRendering
        {
            get { return Defaults.Instance.Common.UseCompatibleTextRendering; }
        }

        /// <summary>
        /// Gets the form scaling factor. The default value is 100.
        /// </summary>
        /// <value>The scaling factor.</value>
        public static int FormScalingFactor { get { return _initParams.FormScalingFactor; } }

        /// <summary>
        /// Gets the URL of help file.
        /// </summary>
        /// <value>The default help URL.</value>
        public static string DefaultHelpUrl { get { return _initParams.DefaultHelpUrl; } }

        /// <summary>
        /// Gets the trial expiration date.
        /// </summary>
        /// <value>The trial expiration.</value>
        internal static DateTime? TrialExpiration
        {
            get { return _initParams == null ? (DateTime?) null : _initParams.TrialExpiration; }
        }

        /// <summary>
        /// Gets the URL of order creating.
        /// </summary>
        /// <value>The trial order URL.</value>
        internal static string TrialOrderUrl
        {
            get { return _initParams == null ? null : _initParams.TrialOrderUrl; }
        }

        /// <summary>
        /// Gets the user preferences.
        /// </summary>
        /// <value>The user preferences.</value>
        internal static IUserPreferencesPersistor UserPreferences
        {
            get
            {
                if (_userPreferences == null)
                {
                    string localAppDataPart = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
                    localAppDataPart = localAppDataPart.Replace(' ', '_');
                    localAppDataPart = localAppDataPart.Replace('.', '_');
                    if (!string.IsNullOrEmpty(localAppDataPart))
                    {
                        localAppDataPart += "_";
                    }

                    System.Threading.Interlocked.CompareExchange(ref _userPreferences, new UserPreferences(localAppDataPart + "ETrzbyUserPreferences.xml"), null);
                }

                return _userPreferences;
            }
        }
        #endregion
    }
}
