/*
 * Hosts the sales-record processing as a Windows service. Start runs Initialize, which sets up
 * file logging, starts the static task processor and then opens a web service host; stop runs
 * Uninitialize, which closes the host and stops the processor. The host is built from the
 * configuration file when that file declares the web service, and otherwise in code with two
 * loopback HTTP endpoints. Either way it gets the same user name validator and authentication
 * manager. The shared state is the host field plus the process-wide Trace listeners and task
 * processor settings.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using ETrzbyServer;
using ETrzbyServer.Processing;
using ETrzbyServer.Authentication;
using Microsoft.VisualBasic.Logging;

namespace ETrzbyServerService
{
    public partial class Service : ServiceBase
    {
        /// <summary>
        /// The service is registered and controlled under this name, and the installer, the event
        /// source check and the log file base name all use it.
        /// </summary>
        public const string SERVICE_NAME = "valvivex.etrzby-1";

        #region private fields

        /// <summary>
        /// Initialize fills this and Uninitialize always resets it to null, so Uninitialize can run
        /// after a partial start or run twice without touching an old host.
        /// </summary>
        private ServiceHost _serviceHost = null;
        #endregion

        public Service()
        {
            // The name is assigned after InitializeComponent because that method sets a
            // placeholder name that would otherwise remain.
            InitializeComponent();
            this.ServiceName = SERVICE_NAME;
        }

        /// <summary>
        /// Reads a property of an installed Windows Installer product. The buffer length is passed
        /// in characters and comes back as the value's length, which ResolveValvivexServerRootDir
        /// uses to size a second call.
        /// </summary>
        [DllImport("msi.dll")]
        public static extern Int32 MsiGetProductInfo(string szProduct, string szProperty,
            System.Text.StringBuilder lpValueBuf, ref Int32 pcchValueBuf);
        
        #region Service Events

        protected override void OnStart(string[] args)
        {
            Trace.WriteLine("+ OnStart");

            try
            {
                this.Initialize();
                
                Trace.WriteLine("- OnStart");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("x OnStart: " + ex.ToString());
                // Rethrowing makes the service framework report the start as failed rather than
                // leave a running service with nothing opened.
                throw;
            }
        }

        protected override void OnStop()
        {
            Trace.WriteLine("+ OnStop");

            try
            {
                this.Uninitialize();

                Trace.WriteLine("- OnStop");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("x OnStop: " + ex.ToString());
                throw;
            }

        }

        #endregion

        /// <summary>
        /// OnStart and the debug mode in Program both call this. The listener is created first so
        /// that every later step, including a failure, reaches the log file. The processor is
        /// started before the host opens, so it is already running when the first request can
        /// arrive.
        /// </summary>
        internal void Initialize()
        {
            // Create ETrzbyAutoroll trace listener
            CreateETrzbyAutorollTraceListener();

            try
            {
                Trace.WriteLine("Starting processing ETrzbyServer...");
                // The processor receives the event source only when that source is registered;
                // otherwise its EventSource keeps its current value.
                if (EventLog.SourceExists(SERVICE_NAME))
                    TaskProcessor2.EventSource = SERVICE_NAME;
                TaskProcessor2.StartProcessing();
                Trace.WriteLine("ETrzbyServer processing was started.");


                Trace.WriteLine("Initializing ETrzby web service...");
                _serviceHost = CreateETrzbyWebService();
                Trace.WriteLine("ETrzby web service was initialized");

                Trace.WriteLine("Opening ETrzby web service...");
                // Open waits at most 20 seconds, and a timeout or a failure to bind the port falls
                // through to the catch below.
                _serviceHost.Open(new TimeSpan(0, 0, 20));
                Trace.WriteLine("ETrzby web service was open");


                // Debug output
                foreach (ServiceEndpoint endpoint in _serviceHost.Description.Endpoints)
                    Trace.WriteLine("ETrzby web service is listening on URI: " + endpoint.ListenUri.ToString());

            }
            catch // when initialization fails, uninitialize
            {
                // A cleanup failure is only logged, so that it cannot replace the original
                // exception, which is rethrown.
                try
                {
                    this.Uninitialize();
                }
                catch (Exception ex2)
                {
                    Trace.WriteLine("Cleanup failure after failed initialization: " + ex2.ToString());
                }
                throw;
            }
        }

        internal void Uninitialize()
        {
            try
            {
                Trace.WriteLine("Closing ETrzby web service host...");
                if (_serviceHost != null)
                    _serviceHost.Close(TimeSpan.FromSeconds(10));
                Trace.WriteLine("Closed ETrzby web service host");
            }
            catch (CommunicationException ex)
            {
                // A host that failed to close within 10 seconds, or hit a communication error, is
                // aborted so that its listener is released at once.
                if (_serviceHost != null)
                    _serviceHost.Abort();
                Trace.WriteLine(ex.ToString());
            }
            catch (System.TimeoutException ex)
            {
                if (_serviceHost != null)
                    _serviceHost.Abort();
                Trace.WriteLine(ex.ToString());
            }
            finally
            {
                // This block also runs when Close throws an exception other than the two caught
                // ones. The field is then still cleared and the processor still asked to stop, and
                // that exception then propagates.
                _serviceHost = null;
                Trace.WriteLine("Stopping processing ETrzbyServer...");
                TaskProcessor2.StopProcessing(10000);
                Trace.WriteLine("ETrzbyServer processing was stopped.");
            }
        }

        /// <summary>
        /// If the configuration file declares a service named ETrzbyServer.ETrzbyWebService,
        /// endpoints are read from configuration; otherwise they are built in code. The credential
        /// and authorization settings below are applied in both cases.
        /// </summary>
        private static ServiceHost CreateETrzbyWebService()
        {
            bool useConfiguredService = false;


            ServicesSection servicesSection = ConfigurationManager.GetSection("system.serviceModel/services") as ServicesSection;
            if (servicesSection != null)
            {
                foreach (ServiceElement serviceElement in servicesSection.Services)
                {
                    if (serviceElement.Name == "ETrzbyServer.ETrzbyWebService")
                    {
                        useConfiguredService = true;
                        break;
                    }
                }
            }

            ServiceHost serviceHost;
            Type webServiceType = typeof(ETrzbyWebService);

            if (useConfiguredService)
            {
                serviceHost = new ServiceHost(webServiceType);
                Trace.WriteLine("ETrzby web service was configured from the configuration file");
            }
            else
            {
                serviceHost = CreateETrzbyWebServiceHost(webServiceType, typeof(IETrzbyWebService));
                Trace.WriteLine("ETrzby web service was configured in code");
            }

			// Setup authentication
			// Level #1 - user name + password validation with a custom validator
			serviceHost.Credentials.UserNameAuthentication.UserNamePasswordValidationMode = System.ServiceModel.Security.UserNamePasswordValidationMode.Custom;
            // A validator of this type that is already set, for example from configuration, is
            // kept; any other validator is replaced.
            if (!(serviceHost.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator is NoneUserNamePasswordValidator))
			{
				serviceHost.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator
					= new NoneUserNamePasswordValidator();
			}

			// Level #2 - check credentials using our own service authentication manager
			// (Mono's WCF has no ServiceAuthenticationManager: there a service behavior does the same work)
			if (Type.GetType("Mono.Runtime") != null)
				serviceHost.Description.Behaviors.Add(new ETrzbyWebServiceAuthenticationBehavior());
			else
				SetETrzbyWebServiceAuthenticationManager(serviceHost);

			// Level #3 - leave permission check based on 
			// the result of the ServiceAuthenticationManager validation.
			serviceHost.Authorization.PrincipalPermissionMode = PrincipalPermissionMode.Custom;
			
            return serviceHost;
        }

        private static void SetETrzbyWebServiceAuthenticationManager(ServiceHost serviceHost)
        {
			if (!(serviceHost.Authentication.ServiceAuthenticationManager is ETrzbyWebServiceAuthenticationManager))
			{
				serviceHost.Authentication.ServiceAuthenticationManager
					= new ETrzbyWebServiceAuthenticationManager();
			}
        }

        /// <summary>
        /// Exposes one contract twice on the loopback address at port 12397: with HTTP Basic
        /// credentials at the base address, and with Windows sign-in at the base address followed
        /// by /WA. Because the address is the loopback one, only local clients can connect.
        /// </summary>
        private static ServiceHost CreateETrzbyWebServiceHost(Type serviceType, Type contractType)
		{
			// Create two HTTP endpoints: one with Basic and one with Windows authentication.

			#region HTTP binding, username + custom validation

			string baseAddress = string.Format("http://{0}:12397/etrzby/etrzby-1", System.Net.IPAddress.Loopback);
			Uri serviceAddress = new Uri(baseAddress);

			// Create host over Uri
			ServiceHost serviceHost = new ServiceHost(serviceType, serviceAddress);

			// Create basic Http binding with Basic user credentials, Exact hostname matching
			var httpBinding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
			// Exact matching makes the endpoint answer only requests whose host name matches the
			// address as written, not other names for the machine.
			httpBinding.HostNameComparisonMode = HostNameComparisonMode.Exact;
			// TransportCredentialOnly carries the credentials at HTTP level over plain HTTP,
			// without message security. The user name and password then go to the validator that
			// the caller sets.
			httpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
			httpBinding.Security.Transport.Realm = "etrzby";
			var httpEndpointAddress = new EndpointAddress(baseAddress);
			var contract = ContractDescription.GetContract(contractType, serviceType);
			var httpEndpoint = new ServiceEndpoint(contract, httpBinding, httpEndpointAddress);
			httpEndpoint.Name = "ETrzbyWebService_BasicAuth";
			serviceHost.Description.Endpoints.Add(httpEndpoint);

			#endregion

			#region HTTP binding, Windows authentication

			var windowsBinding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
			windowsBinding.HostNameComparisonMode = HostNameComparisonMode.Exact;
			windowsBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
			// The Windows endpoint needs its own path because both endpoints share the same port
			// and base address.
			var windowsEndpointAddress = new EndpointAddress(baseAddress+"/WA");
			var windowsEndpoint = new ServiceEndpoint(contract, windowsBinding, windowsEndpointAddress);
			windowsEndpoint.Name = "ETrzbyWebService_WindowsAuth";
			serviceHost.Description.Endpoints.Add(windowsEndpoint);

			#endregion

			#region Metadata and Core documentation

			// Check to see if the service host already has a ServiceMetadataBehavior

			ServiceMetadataBehavior smd = serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
			// If not, add one
			if (smd == null)
			{
				smd = new ServiceMetadataBehavior();
				// This publishes the service metadata by HTTP GET at the base address.
				smd.HttpGetEnabled = true;
				serviceHost.Description.Behaviors.Add(smd);
			}
			else
			{
				// An existing behavior is changed rather than added again, since a description
				// cannot hold two behaviors of the same type.
				smd.HttpGetEnabled = true;
			}

			var sdb = serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
			if (sdb == null)
			{
				sdb = new ServiceDebugBehavior
				{
					IncludeExceptionDetailInFaults = true
				};
				serviceHost.Description.Behaviors.Add(sdb);
			}
			else
			{
				sdb.IncludeExceptionDetailInFaults = true;
			}

			#endregion

			return serviceHost;
        }

        /// <summary>
        /// Adds a daily log file named after the service under the server product's logs folder.
        /// Nothing is added when a listener with the same name, compared case-insensitively, is
        /// already registered, for example from configuration. Nothing is added either when the
        /// product is not installed or its logs folder does not exist; tracing then goes only to
        /// the existing listeners.
        /// </summary>
        private static void CreateETrzbyAutorollTraceListener()
        {
            // Find trace listener
            TraceListener traceListener = null;

            const string listenerName = "etrzby-autoroll";
            foreach (TraceListener listener in Trace.Listeners)
            {
                if (string.Equals(listener.Name, listenerName, StringComparison.OrdinalIgnoreCase))
                {
                    traceListener = listener;
                    break;
                }
            }

            // If not found, add it
            if (traceListener == null)
            {
                string logPath = ResolveValvivexServerRootDir();
                if (!string.IsNullOrWhiteSpace(logPath))
                {

                    logPath = Path.Combine(logPath, "logs");
                    if (Directory.Exists(logPath))
                    {
                        // With AutoFlush each trace line is written out at once instead of waiting
                        // in a buffer, and an indent size of zero keeps lines unindented.
                        Trace.AutoFlush = true;
                        Trace.IndentSize = 0;

                        // Each day starts a new file, MaxFileSize caps one file at 1000000 bytes,
                        // and every entry carries its thread id.
                        traceListener =
                            new FileLogTraceListener(listenerName)
                            {
                                TraceOutputOptions = TraceOptions.ThreadId,
                                Location = LogFileLocation.Custom,
                                CustomLocation = logPath,
                                MaxFileSize = 1000000L,
                                Append = true,
                                LogFileCreationSchedule = LogFileCreationScheduleOption.Daily,
                                BaseFileName = SERVICE_NAME
                            };
                        Trace.Listeners.Add(traceListener);
                        
                    }

                }
            }
        }

        /// <summary>
        /// Returns the install folder of a Windows Installer product, or null when that product is
        /// not installed. Any other error becomes the same exception that .NET raises for that
        /// Win32 code.
        /// </summary>
        private static string ResolveValvivexServerRootDir()
        {
            const string productCode = "{8FE2C676-72E8-4024-9066-710FE32112E8}";

            var installLocation = new StringBuilder(260);
            int size = installLocation.Capacity;

            // 1st call, return cchValueBuf required.
            int hr = MsiGetProductInfo(productCode, "InstallLocation",
                installLocation, ref size);

            // The first call reports the needed length without the terminating null, so one
            // character is added. The checked keyword turns an int overflow into an exception
            // instead of a negative size.
            if (hr == 234) // ERROR_MORE_DATA
            {
                // increase size and retry.
                installLocation.Capacity = size = checked(size + 1);
                hr = MsiGetProductInfo(productCode, "InstallLocation",
                    installLocation, ref size);
            }

            if (hr != 0) // ERROR_SUCCESS
            {
                Trace.WriteLine(string.Format("MsiGetProductInfo for CGMSERVER returned '{0}'.", hr));

				if (hr == 1605) // ERROR_UNKNOWN_PRODUCT
                    return null;

                // Translate error code into exactly the same exception as .Net would
                throw Marshal.GetExceptionForHR(GetHRForWin32Error(hr));
            }

            return installLocation.ToString();
        }


        /// <summary>
        /// Turns a Win32 error code into an HRESULT. A value whose top bit is already set is
        /// returned unchanged; otherwise its low 16 bits go under the Win32 facility, so for
        /// example 5 becomes 0x80070005.
        /// </summary>
        private static Int32 GetHRForWin32Error(Int32 num)
        {
            // num is widened to long for the mask, and a negative int sign-extends, so this test
            // sees its top bit as set.
            if ((num & 0x80000000L) == 0x80000000L)
                return num;
            return unchecked((int)0x80070000)
                | (num & 0xFFFF);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }

        #endregion
    }
}
