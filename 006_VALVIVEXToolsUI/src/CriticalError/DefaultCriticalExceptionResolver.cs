/*
 * Collects context for a fatal error, logs it and shows a modal error-report dialog. Callers
 * either supply user, licence and product details through the constructors and properties, or call
 * FailException2, which fills in serial number, product name and version from the running process,
 * writes a log entry and only then opens the dialog. Every dialog is built by CreateForm, which
 * copies the resolver's current property values into the form's descriptor, so properties must be
 * set before Resolve, ResolveEx or ResolveError is called. ResolveError serves callers that have
 * only error text and a raw window handle.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Windows.Forms;

using VALVIVEX.Tools.Helpers;

using valvivex.lib;

#endregion

namespace VALVIVEX.Tools.UI.CriticalError
{
	/// <summary>
	/// Implements interface to resolve critical exception
	/// </summary>
	public class DefaultCriticalExceptionResolver : ICriticalExceptionResolver, IValvivexExceptionResolver, IValvivexG2ErrorResolver
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultCriticalExceptionResolver"/> class.
		/// </summary>
		public DefaultCriticalExceptionResolver()
		{
			var url = System.Configuration.ConfigurationManager.AppSettings["ExceptionService"];
			if (url == null || (url = url.Trim()) == string.Empty)
				url = "http://www.errors.example/ExceptionService/";
			this.Url = url;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultCriticalExceptionResolver"/> class.
		/// </summary>
		public DefaultCriticalExceptionResolver(string url)
		{
			this.Url = url;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultCriticalExceptionResolver"/> class.
		/// </summary>
		/// <param name="url">URL of exception handling service.</param>
		/// <param name="userName">Name of user.</param>
		/// <param name="userEmail">E-mail of user.</param>
		/// <param name="userHcpCode">SÚKL HCP code of user.</param>
		/// <param name="userLicenceSerialNumber">Serial number of user's licence.</param>
		/// <param name="productName">Name of product.</param>
		/// <param name="productVersion">Version of product.</param>
		public DefaultCriticalExceptionResolver(string url, string userName, string userEmail,
			string userHcpCode, string userLicenceSerialNumber, string productName, string productVersion)
		{
			this.Url = url;
			this.UserName = userName;
			this.UserEmail = userEmail;
			this.UserHcpCode = userHcpCode;
			this.UserLicenceSerialNumber = userLicenceSerialNumber;
			this.ProductName = productName;
			this.ProductVersion = productVersion;
		}

		#endregion //Constructors
		#region Properties

		/// <summary>
		/// Get or sets build time of the given product
		/// </summary>
		public DateTime? BuildTime { get; set; }

		/// <summary>
		/// Gets or sets name of a product.
		/// </summary>
		/// <value>Name of a product.</value>
		public string ProductName { get; set; }

		/// <summary>
		/// Gets or sets version of a product.
		/// </summary>
		/// <value>Version of a product.</value>
		public string ProductVersion { get; set; }

		private string _url;
		/// <summary>
		/// Gets or sets URL of exception handling services.
		/// </summary>
		/// <value>URL of exception handling services.</value>
		public string Url
		{
			get { return _url; }
			set
			{
				if (value == null || (value = value.Trim()) == string.Empty)
					throw new ArgumentNullException("value");
				if (!value.StartsWith("http://")
					&& !value.StartsWith("https://"))
					throw new ArgumentException(string.Format("Value of the URL must start with valid prefix http:// or https://. Current value is '{0}'", value));
				_url = value;
			}
		}

		/// <summary>
		/// Gets or sets the email address of the user.
		/// </summary>
		/// <value>E-mail of user.</value>
		public string UserEmail { get; set; }

		/// <summary>
		/// Gets or sets SÚKL HCP code of the user.
		/// </summary>
		/// <value>SÚKL HCP code of the user.</value>
		public string UserHcpCode { get; set; }

		/// <summary>
		/// Gets or sets serial number of the licence used by the user.
		/// </summary>
		/// <value>Serial number of the licence.</value>
		public string UserLicenceSerialNumber { get; set; }

		/// <summary>
		/// Gets or sets the name of the user.
		/// </summary>
		/// <value>Name of user.</value>
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets SAP CustomerId.
		/// </summary>
		/// <value>SAP CustomerId.</value>
		public string SapId { get; set; }

		/// <summary>
		/// Gets or sets the current zoom level
		/// </summary>
		public int? Zoom { get; set; }
		#endregion //Properties

		#region Private Members

		/// <summary>
		/// Fail the exception.
		/// Use this method when Exception exceeds the current thread. It means it is not caught
		/// by nowhere
		/// </summary>
		/// <param name="ex">Critical exception which caused fail</param>
		/// <param name="detailMessage">Message with detailed information about the exception</param>
		/// <param name="sourceStack">call stack where the exception thrown</param>
		/// <param name="trackLines">steps of user to replicate the error</param>
		/// <param name="dlgOwner">Handle of modal dialog/owner of modal dialog
		/// Should be closed after touching (Close() method). If null Application.ActiveForm
		/// is used as owner</param>
		public void FailException(Exception ex, string detailMessage, StackTrace sourceStack, string[] trackLines, object dlgOwner)
		{
			// Serial number and product are passed as null, so FailException2 always takes both
			// from the running process.
			FailException2(ex, detailMessage, sourceStack, trackLines, dlgOwner, null, null);
		}

		/// <summary>
		/// Fail the exception.
		/// Use this method when Exception exceeds the current thread. It means it is not caught
		/// by nowhere
		/// </summary>
		/// <param name="ex">Critical exception which caused fail</param>
		/// <param name="detailMessage">Message with detailed information about the exception</param>
		/// <param name="sourceStack">call stack where the exception thrown</param>
		/// <param name="trackLines">steps of user to replicate the error</param>
		/// <param name="dlgOwner">Owner of modal dialog
		/// Should be closed after touching (Close() method). If null Application.ActiveForm
		/// is used as owner</param>
		/// <param name="serialNo">The serial no.</param>
		/// <param name="product">The product.</param>
		public void FailException2(Exception ex, string detailMessage, StackTrace sourceStack, string[] trackLines, object dlgOwner, string serialNo, string product)
		{
			ExceptionContextInfo ctx = new ExceptionContextInfo();

			// An owner that is not an IWin32Window, null included, ends up as null here, and
			// ResolveEx then shows the dialog without an owner and in the taskbar.
			var wnd = dlgOwner as System.Windows.Forms.IWin32Window;

			string stepsToReplicate = null;
			// Given track lines are joined with CRLF, so {"Open", "Save"} becomes "Open\r\nSave";
			// otherwise the steps come from ExceptionContextInfo. The same text feeds both the log
			// context and the dialog.
			if (trackLines != null)
				stepsToReplicate = string.Join("\r\n", trackLines);
			else
				stepsToReplicate = ExceptionContextInfo.ObtainStepsToReplicate();

			// get product name and serial number ...
			string name = null;
			string sn = null;

			// The process lookup runs when at least one argument is blank, yet each non-blank
			// argument still wins on its own: serialNo "123" with product null stores serial "123"
			// and the looked-up name. When both are given, name and sn stay null and are not used.
			if (string.IsNullOrWhiteSpace(serialNo) || string.IsNullOrWhiteSpace(product))
				ExceptionContextInfo.ObtainProductNameAndSerialNo(ref name, ref sn);

			if (!string.IsNullOrWhiteSpace(serialNo))
				this.UserLicenceSerialNumber = serialNo;
			else
				this.UserLicenceSerialNumber = sn;
			if (!string.IsNullOrWhiteSpace(product))
				this.ProductName = product;
			else
				this.ProductName = name;
			// The version is looked up by the product name just chosen, falling back to
			// ExceptionContextInfo when the result is blank. Exceptions from either lookup are
			// swallowed, leaving the earlier or a blank version, so reporting goes on.
			try
			{
				ProductVersion = cgmupdateConnector.TryFindProductInfos(ProductName);
				if (string.IsNullOrWhiteSpace(ProductVersion))
					ProductVersion = ExceptionContextInfo.ObtainProductVersion();
			}
			catch
			{ ; }

			// ObtainProcessInfo also writes ctx.ProductVersion through its out argument, and the
			// assignment below replaces it with the resolved version, so this call must stay
			// first. The ctx members are passed by ref and out, which C# allows only for fields.
			ExceptionContextInfo.ObtainProcessInfo(ref ctx.ModuleFileNameWithoutExtension, out ctx.Directory, out ctx.ProductVersion);
			ctx.MachineId = MachineId.ID;
			ctx.ProductName = ProductName;
			ctx.ProductVersion = ProductVersion;
			ctx.SerialNo = UserLicenceSerialNumber;
			ctx.StepsToReplicate = stepsToReplicate;

			// Logging completes before the modal dialog opens, so the entry exists whatever the
			// user then does in the dialog.
			ExceptionContextInfo.LogException(ex, detailMessage, sourceStack, trackLines, ctx);

			// Without a supplied trace, a new one with file information is captured here, so it
			// shows the path into this method rather than the point where the exception was
			// thrown.
			ResolveEx(wnd, ex, sourceStack ?? new StackTrace(true), stepsToReplicate, detailMessage);
		}

		/// <summary>
		/// Resolves the specified exception.
		/// </summary>
		/// <param name="dlgOwner">The DLG owner.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="sourceCallStack">The source call stack.</param>
		public void Resolve(IWin32Window dlgOwner, Exception exception, StackTrace sourceCallStack)
		{
			this.ResolveEx(dlgOwner, exception, sourceCallStack, null, null);
		}

		/// <summary>
		/// Resolves the specified exception.
		/// </summary>
		/// <param name="dlgOwner">The DLG owner.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="sourceCallStack">The source call stack.</param>
		public void ResolveEx(IWin32Window dlgOwner, Exception exception, StackTrace sourceCallStack, string stepsToReplikate = null, string comment = null)
		{
			// ShowDialog blocks until the user closes the dialog, and the using block then
			// disposes it. Steps and comment are set here because CreateForm does not set them;
			// Resolve leaves both null.
			using (var dialog = CreateForm(exception, sourceCallStack))
			{
				dialog.Descriptor.StepsToReplicate = stepsToReplikate;
				dialog.Descriptor.Comment = comment;
				if (dlgOwner == null)
					dialog.ShowInTaskbar = true;
				dialog.ShowDialog(dlgOwner);
			}
		}

		/// <summary>
		/// Creates the form.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="sourceCallStack">The source call stack.</param>
		/// <returns></returns>
		internal CriticalErrorForm CreateForm(Exception exception, StackTrace sourceCallStack)
		{
			// The exception may be null, as ResolveError passes when only text is available.
			var dlg = new CriticalErrorForm(exception, sourceCallStack, this.Url);
			dlg.Descriptor.Name = this.UserName;
			dlg.Descriptor.Email = this.UserEmail;
			dlg.Descriptor.HcpCode = this.UserHcpCode;
			dlg.Descriptor.SerialNumber = this.UserLicenceSerialNumber;

			dlg.Descriptor.Product = ProductName;
			dlg.Descriptor.ProductVersion = ProductVersion;
			dlg.Descriptor.BuildTime = this.BuildTime;

			dlg.Descriptor.SapId = SapId;
			dlg.Descriptor.Zoom = Zoom;

			// ProductName "App" with the title "Critical error" gives "App - Critical error"; a
			// null or empty name leaves the title unchanged.
			if (!String.IsNullOrEmpty(ProductName))
				dlg.Text = ProductName + " - " + dlg.Text;

			return dlg;
		}

		/// <summary>
		/// Resolves the error.
		/// </summary>
		/// <param name="dlgOwnerHandle">The DLG owner handle.</param>
		/// <param name="exceptionText">The exception text.</param>
		/// <param name="sourceStackText">The source stack text.</param>
		/// <param name="headerText">The header text.</param>
		public void ResolveError(int dlgOwnerHandle, string exceptionText, string sourceStackText, string headerText)
		{
			// Empty text is rejected like null, because this path has no exception object and the
			// text is the only error content handed to the dialog.
			if (String.IsNullOrEmpty(exceptionText))
				throw new ArgumentNullException("exceptionText");

			try
			{	// SHOULD NOT THROW - JUST IN CASE ;)
				// A failure here is only traced, so the saved error is still shown.
				UIHelper.ApplyVisualSettings(true, false);
			}
			catch (Exception x)
			{
				Trace.WriteLine(x.ToString());
			}
			// A fresh stack trace is captured only when no saved trace text exists; with saved
			// text the form gets a null trace and the text goes on the descriptor instead.
			StackTrace callStack = (String.IsNullOrEmpty(sourceStackText)) ?
				new StackTrace(true) : null;

			using (var dlg = CreateForm(null, callStack))
			{
				dlg.Descriptor.ExceptionText = exceptionText;
				if (!String.IsNullOrEmpty(sourceStackText))
					dlg.Descriptor.SourceStackText = sourceStackText;
				if (!String.IsNullOrEmpty(headerText))
					dlg.HeaderText = headerText;
				// Handle 0 means no owner window, so the dialog goes in the taskbar; the int
				// handle is widened to IntPtr for the window lookup.
				if (dlgOwnerHandle == 0)
					dlg.ShowInTaskbar = true;
				dlg.ShowDialog(UIHelper.WindowFromHandle(new IntPtr(dlgOwnerHandle)));
			}
		}


		#endregion
	}
}
