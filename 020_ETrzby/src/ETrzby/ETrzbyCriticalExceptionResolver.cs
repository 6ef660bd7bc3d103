using System;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.CriticalError;

namespace ETrzby
{
    /// <summary>
    /// Controls informations displayed by a critical error dialog.
    /// </summary>
    class ETrzbyCriticalExceptionResolver : VALVIVEX.Tools.ICriticalExceptionResolver
    {
        #region Attributes

        private DefaultCriticalExceptionResolver _inner;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes empty instance of the <see cref="ETrzbyCriticalExceptionResolver" /> class.
        /// </summary>
        public ETrzbyCriticalExceptionResolver() 
        {
            _inner = new DefaultCriticalExceptionResolver();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the current user
        /// </summary>
        public string UserName
        {
            get { return this._inner.UserName; }
            set { this._inner.UserName = value; }
        }

        /// <summary>
        /// Gets or sets the email of the current user
        /// </summary>
        public string UserEmail
        {
            get { return this._inner.UserEmail; }
            set { this._inner.UserEmail = value; }
        }

        /// <summary>
        /// Gets or sets the HCP code of the current user
        /// </summary>
        public string UserHcpCode
        {
            get { return this._inner.UserHcpCode; }
            set { this._inner.UserHcpCode = value; }
        }

        /// <summary>
        /// Gets or sets the license serial number of the current user
        /// </summary>
        public string UserLicenceSerialNumber
        {
            get { return this._inner.UserLicenceSerialNumber; }
            set { this._inner.UserLicenceSerialNumber = value; }
        }

        /// <summary>
        /// Gets or sets the build time of the assembly.
        /// </summary>
        /// <value>The build time.</value>
        public DateTime? BuildTime
        {
            get { return this._inner.BuildTime; }
            set { this._inner.BuildTime = value; }
        }

        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        public string ProductName
        {
            get { return this._inner.ProductName; }
            set { this._inner.ProductName = value; }
        }

        /// <summary>
        /// Gets or sets the product version.
        /// </summary>
        /// <value>The product version.</value>
        public string ProductVersion
        {
            get { return this._inner.ProductVersion; }
            set { this._inner.ProductVersion = value; }
        }

        #endregion

        #region ICriticalExceptionResolver members

        /// <summary>
        /// Displays error dialog. Should be called within an exception handler block.
        /// </summary>
        /// <param name="dlgOwner">Owner of the dialog shown.</param>
        /// <param name="e">Exception that caused critical error.</param>        
        /// <param name="sourceStack">Stack trace of the caller.</param>
        public void Resolve(IWin32Window dlgOwner, Exception e, System.Diagnostics.StackTrace sourceStack)
        {
            this._inner.FailException2(e, null, sourceStack, null, dlgOwner, _inner.UserLicenceSerialNumber, _inner.ProductName);
        }

        #endregion
    }
}
