/*
 * Entry point that picks between service mode and a hand-run mode. When the service control
 * manager starts it, it runs Service through ServiceBase.Run. When run interactively, it reads
 * switches either to run the same Service in a debug session that a message box holds open, or to
 * install or uninstall it through Installer. Results appear in message boxes unless quiet, and
 * failures come back as HRESULT exit codes.
 */
using System;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ServiceModel.Configuration;

namespace ETrzbyServerService
{
    internal static class Program
    {
        #region Static methods

        
        static int Main(params string[] args)
        {
			// If this application is launched as a console application, install (or uninstall) this service.
			// Console.InputEncoding but Console.OutputEncoding are not set for .UserInteractive=true,
			// therefore all text output could be garbled when passed from other system processes.
			// We risk that user cannot read all command line errors, but at least for all of the actually used
			// invocation paramters no text output is necessary.
			// (Mono reports every process as not interactive: there the service runs under mono-service, which hooks
			// ServiceBase's RunService before it runs this Main, and a process started without it is the hand-run mode)
			if (Environment.UserInteractive || (Type.GetType("Mono.Runtime") != null && typeof(ServiceBase).GetField("RunService", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)?.GetValue(null) == null))
			{
				// Try to run as console application or install/uninstall the service.
				try
				{
					bool showHelp = false;

					// runs as CustomAction or from command line
					if (args != null)
					{
						// Each switch matches case-insensitively with a leading / or -, optional
						// surrounding spaces and an optional long form, so "-D", "/debug" and " -d
						// " all match. Debug wins over every other switch.
						if (Array.Exists(args, (X) => { return System.Text.RegularExpressions.Regex.IsMatch(X, @"(?i)^\s*[/-]d(ebug)?\s*$"); }))
						{
							// Run as a windows program
							Service S = new Service();

							// These are the same steps that OnStart and OnStop run, so debug mode
							// behaves like the service but runs in the user's session and account.
							S.Initialize();

							MessageBox.Show("eTrzby service is running. Click OK to stop the service.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);

							S.Uninitialize();
						}
						else
						{
							bool quiet = false;
							if (Array.Exists(args, (X) => { return System.Text.RegularExpressions.Regex.IsMatch(X, @"(?i)^\s*[/-]q(uiet)?\s*$"); }))
							{
								quiet = true;
							}

							try
							{
								// This accepts "i", "instal" and "install". Install is tested
								// before uninstall, so a command line carrying both installs.
								if (Array.Exists(args, (X) => { return System.Text.RegularExpressions.Regex.IsMatch(X, @"(?i)^\s*[/-]i(nstall?)?\s*$"); }))
								{
									// Install service
									Installer.InstallService();

									if (!quiet)
										MessageBox.Show("Service was successfully installed.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
								}
								else if (Array.Exists(args, (X) => { return System.Text.RegularExpressions.Regex.IsMatch(X, @"(?i)^\s*[/-]u(ninstall?)?\s*$"); }))
								{
									// Uninstall service
									Installer.UninstallService();

									if (!quiet)
										MessageBox.Show("Service was successfully uninstalled.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
								}
								else
								{
									// Some garbage arguments - fail quietly (E_INVALIDARG) or show help
									if (quiet)
										return unchecked((int)0x80070057);

									// An empty argument array also reaches this point and shows
									// help.
									showHelp = true;
								}
							}
							catch (Exception ex)
							{
								if (!quiet)
									MessageBox.Show(GetExceptionMessage(ex), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
								// The exit code is the HRESULT that .NET maps the exception to, so
								// a calling setup action can tell failures apart.
								return Marshal.GetHRForException(ex);
							}
						}
					}
					else
					{
						// No command line - show help
						showHelp = true;
					}

					if (showHelp)
					{
						MessageBox.Show("Usage:\r\n" +
							"\t-d[ebug]\r\n" +
							"\t     Runs as a windows program\r\n\r\n" +
							"\t-i[nstal]\r\n" +
							"\t     Installs the service\r\n\r\n" +
							"\t-u[ninstal]\r\n" +
							"\t     Uninstalls the service\r\n\r\n" +
							"\t-q[uiet]\r\n" +
							"\t     Doesn't show (un)instal result message\r\n\r\n",
							"Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(GetExceptionMessage(ex), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Catches failures outside the install branch, such as those in debug mode;
					// these are always shown, because the quiet switch does not apply here.
					return Marshal.GetHRForException(ex);
				}

			}
			else
			{
				ServiceBase.Run(new ServiceBase[] { new Service() });
			}

			// Success
			return 0;
        }



		/// <summary>
		/// Joins the message of an exception and of each inner exception with " ---&gt; ". For
		/// example, a message A wrapping an inner message B gives "A ---&gt; B".
		/// </summary>
		private static string GetExceptionMessage(Exception ex)
		{
			var sb = new StringBuilder();

			for (; ex != null; ex = ex.InnerException)
			{
				if (sb.Length > 0)
				{
					sb.Append(" ---> ");
				}
				sb.Append(ex.Message);
			}

			return sb.ToString();
		}

		#endregion
	}
}
