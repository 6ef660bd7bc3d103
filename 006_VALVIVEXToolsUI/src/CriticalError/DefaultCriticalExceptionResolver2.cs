/*
 * Exposes the default resolver to COM hosts through IValvivexG2CriticalErrorResolver by forwarding
 * every property and ResolveError to a single inner DefaultCriticalExceptionResolver. The inner
 * instance is built with its parameterless constructor, so the configured service address is read
 * and validated when this object is created. Nullable build time and zoom get plain-value forms
 * for COM in which zero stands for absent. UICulture lets the host set the current thread's UI
 * culture before calling ResolveError.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

using valvivex.lib;

#endregion

namespace VALVIVEX.Tools.UI.CriticalError
{
	/// <summary>
	/// Implements interface to resolve critical exception.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None)]
	[Guid("FA07A610-59B8-4614-B107-81CF71CDBF5F")]
	[Description("Default resolver of critical exceptions.")]
	public class DefaultCriticalExceptionResolver2 : IValvivexG2CriticalErrorResolver
	{
		/// <summary>
		/// Inner resolver implementation.
		/// </summary>
		DefaultCriticalExceptionResolver _inner = new DefaultCriticalExceptionResolver();

		#region Properties

		/// <summary>
		/// Gets or sets URL of exception handling services.
		/// </summary>
		/// <value>URL of exception handling services.</value>
		public string Url { get { return _inner.Url; } set { _inner.Url = value; } }
		/// <summary>
		/// Gets or sets the name of the user.
		/// </summary>
		/// <value>Name of user.</value>
		public string UserName { get { return _inner.UserName; } set { _inner.UserName = value; } }
		/// <summary>
		/// Gets or sets the email address of the user.
		/// </summary>
		/// <value>E-mail of user.</value>
		public string UserEmail { get { return _inner.UserEmail; } set { _inner.UserEmail = value; } }
		/// <summary>
		/// Gets or sets SÚKL HCP code of the user.
		/// </summary>
		/// <value>SÚKL HCP code of the user.</value>
		public string UserHcpCode { get { return _inner.UserHcpCode; } set { _inner.UserHcpCode = value; } }
		/// <summary>
		/// Gets or sets serial number of the licence used by the user.
		/// </summary>
		/// <value>Serial number of the licence.</value>
		public string UserLicenceSerialNumber { get { return _inner.UserLicenceSerialNumber; } set { _inner.UserLicenceSerialNumber = value; } }
		/// <summary>
		/// Gets or sets SAP CustomerId.
		/// </summary>
		/// <value>SAP CustomerId.</value>
		public string SapId { get { return _inner.SapId; } set { _inner.SapId = value; } }
		/// <summary>
		/// Gets or sets name of a product.
		/// </summary>
		/// <value>Name of a product.</value>
		public string ProductName { get { return _inner.ProductName; } set { _inner.ProductName = value; } }
		/// <summary>
		/// Gets or sets version of a product.
		/// </summary>
		/// <value>Version of a product.</value>
		public string ProductVersion { get { return _inner.ProductVersion; } set { _inner.ProductVersion = value; } }
		/// <summary>
		/// Get or sets build time of the given product
		/// </summary>
		public DateTime? BuildTime { get { return _inner.BuildTime; } set { _inner.BuildTime = value; } }
		/// <summary>
		/// Get or sets build time of the given product (parameter for IValvivexG2CriticalErrorResolver interface - COM API)
		/// </summary>
		DateTime IValvivexG2CriticalErrorResolver.BuildTime
		{
			// COM has no nullable dates, so an absent build time is returned as OLE Automation
			// date zero.
			get
			{
				DateTime? value = BuildTime;
				if (value != null && value.HasValue)
					return value.Value;
				return DateTime.FromOADate(0.0d);
			}
			set
			{
				// Both DateTime.MinValue and OLE Automation date zero are read as absent, so the
				// value the getter returns for a missing time goes back in as null.
				BuildTime = ((value != default(DateTime)) && (value != DateTime.FromOADate(0.0d))) ? (DateTime?)value : null;
			}
		}
		/// <summary>
		/// Gets or sets the current zoom level
		/// </summary>
		public int? Zoom { get { return _inner.Zoom; } set { _inner.Zoom = value; } }
		/// <summary>
		/// Gets or sets the current zoom level (parameter for IValvivexG2CriticalErrorResolver interface - COM API)
		/// </summary>
		int IValvivexG2CriticalErrorResolver.Zoom
		{
			// 0 stands for no zoom both ways: null reads as 0 and writing 0 stores null, so a real
			// zoom level of 0 cannot be set through COM.
			get { return Zoom ?? 0; }
			set { Zoom = (value != 0) ? (int?)value : null; }
		}

		#endregion


		/// <summary>
		/// Gets or sets the culture to be used for an UI culture.
		/// </summary>
		/// <value>The language.</value>
		public string UICulture
		{
			get
			{
				// Reports the calling thread's UI culture rather than a value stored in this
				// object.
				return CultureInfo.CurrentUICulture.Name;
			}
			set
			{
				SetLanguage(value);
			}
		}

		/// <summary>
		/// Sets the default language for the UI.
		/// </summary>
		/// <param name="culture">The language code.</param>
		void SetLanguage(string culture)
		{
			// An empty name selects the invariant culture; otherwise CreateSpecificCulture maps a
			// neutral name to a specific one, such as "en" to "en-US", and an unknown name throws.
			// Only the current thread changes, so it takes effect just for ResolveError calls made
			// on that thread.
			var info = string.IsNullOrEmpty(culture) ? CultureInfo.InvariantCulture : CultureInfo.CreateSpecificCulture(culture);
			Thread.CurrentThread.CurrentUICulture = info;
		}

		/// <summary>
		/// Resolves saved critical error (e.g. after restart).
		/// </summary>
		/// <param name="dlgOwnerHandle">The DLG owner handle.</param>
		/// <param name="exceptionText">The exception text.</param>
		/// <param name="sourceStackText">The source stack text.</param>
		/// <param name="headerText">The header text.</param>
		public void ResolveError(int dlgOwnerHandle, string exceptionText, string sourceStackText, string headerText)
		{
			// Properties set on this wrapper already live in _inner, so the dialog built here sees
			// them.
			_inner.ResolveError(dlgOwnerHandle, exceptionText, sourceStackText, headerText);
		}

	}
}
