/*
 * Registers the executable as an automatically started Windows service under the LocalSystem
 * account, and installs or removes it on demand. The constructor builds the two installers that
 * the install framework runs. InstallService and UninstallService drive that framework on this
 * same assembly, and an install always removes an existing registration first.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;

namespace ETrzbyServerService
{
    [RunInstaller(true)]
    public class Installer: System.Configuration.Install.Installer
    {
        public Installer()
        {
			InitializeComponent();

			var serviceProcessInstaller = new ServiceProcessInstaller();
			serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

			var serviceInstaller = new ServiceInstaller();
			serviceInstaller.ServiceName = Service.SERVICE_NAME;
			serviceInstaller.StartType = ServiceStartMode.Automatic;

            Installers.Add(serviceProcessInstaller);
			Installers.Add(serviceInstaller);
        }

        private static bool IsServiceInstalled()
        {
			return Array.Exists(ServiceController.GetServices(),
				(S) => { return S.ServiceName == Service.SERVICE_NAME; });
        }

		internal static void InstallService()
		{
			// Removing any existing service first lets a repeat install re-register instead of
			// failing on a service name that is already taken.
			UninstallService();

			ManagedInstallerClass.InstallHelper(new string[]{
				Assembly.GetExecutingAssembly().Location
			});
		}

		internal static void UninstallService()
		{
			// Uninstall runs only when the service control manager lists this name, so removing an
			// absent service does nothing.
			if (IsServiceInstalled())
			{
				ManagedInstallerClass.InstallHelper(new string[]{
					"/u",
					Assembly.GetExecutingAssembly().Location
				});
			}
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
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

        #endregion
    }
}
