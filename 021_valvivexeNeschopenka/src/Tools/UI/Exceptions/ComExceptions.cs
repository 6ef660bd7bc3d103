using System;
using System.ComponentModel;
using System.Text;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Net;
using valvivex.eNeschopenka.Tools.UI.Exceptions;

namespace valvivex.eNeschopenka.Tools.UI.Exceptions
{
    /// <summary>
    /// Exception to be shown to a user.
    /// </summary> 
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class UserException : VALVIVEX.Tools.Exceptions.VALVIVEXException
    {
        /// <summary>
        /// Creates a new exception.
        /// </summary>
        /// <param name="message">An exception message to be shown to a user.</param>
        public UserException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Creates a new exception.
        /// </summary>
        /// <param name="message">An exception message to be shown to a user.</param>
        /// <param name="helpParam">Help file parameter.</param>
        public UserException(string message, string helpParam)
            : base(message)
        {
            HelpParam = helpParam;
        }
        /// <summary>
        /// Creates a new exception wrapping another exception.
        /// </summary>
        /// <param name="message">An exception message to be shown to a user.</param>
        /// <param name="innerException">An exception to be wrapped.</param>
        public UserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Creates a new exception wrapping another exception.
        /// </summary>
        /// <param name="message">An exception message to be shown to a user.</param>
        /// <param name="innerException">An exception to be wrapped.</param>
        /// <param name="helpParam">Help file parameter.</param>
        public UserException(string message, Exception innerException,
            string helpParam)
            : base(message, innerException)
        {
            HelpParam = helpParam;
        }
        /// <summary>
        /// Creates a new exception. For internal use only.
        /// </summary>
        protected UserException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            HelpCommand = (HelpNavigator)info.GetValue("HelpCommand",
                typeof(HelpNavigator));
            HelpParam = info.GetString("HelpParam");
        }

        /// <summary>
        /// Default constructor, has been overridden. Do not use.
        /// </summary>
        [Obsolete("You should always specify an error message.")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public UserException()
            : base("Unknown exception occurred")
        {
        }

        /// <summary>
        /// Provides a link to help file.
        /// </summary>
        [DefaultValue(null)]
        public override string HelpLink
        {
            get { return base.HelpLink; }
            set { base.HelpLink = value; }
        }

        private HelpNavigator helpCommand = HelpNavigator.AssociateIndex;
        /// <summary>
        /// Specifies how help will be opened if <see cref="HelpLink"/> is set.
        /// Default is <see cref="HelpNavigator.AssociateIndex"/>.
        /// </summary>
        [DefaultValue(HelpNavigator.AssociateIndex)]
        public HelpNavigator HelpCommand
        {
            get { return helpCommand; }
            set { helpCommand = value; }
        }

        private string helpParam;
        /// <summary>
        /// Specifies help parameter if <see cref="HelpLink"/> is set and
        /// <see cref="HelpCommand"/> is set to anything else rather than 
        /// <see cref="HelpNavigator.TableOfContents"/>.
        /// </summary>
        [DefaultValue(null)]
        public string HelpParam
        {
            get { return helpParam; }
            set { helpParam = value; }
        }

        /// <summary>
        /// Stores exception properties that are exception instance specific.
        /// </summary>
        [SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
            Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);

            info.AddValue("HelpCommand", HelpCommand, typeof(HelpNavigator));
            info.AddValue("HelpParam", HelpParam, typeof(string));
        }
    }

    #region UserWebException

    /// <summary>
    /// Exception describing ASP.NET server common problem to be shown to Windows application user.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [Serializable]
    public class UserWebException : UserException
    {
        /// <summary>
        /// Creates a new exception.
        /// </summary>
        /// <param name="message">An exception message to be shown to a user.</param>
        public UserWebException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Creates a new exception.
        /// </summary>
        /// <param name="message">An exception message to be shown to a user.</param>
        /// <param name="helpParam">Help file parameter.</param>
        public UserWebException(string message, string helpParam)
            : base(message, helpParam)
        {
        }
        /// <summary>
        /// Creates a new exception wrapping another exception.
        /// </summary>
        /// <param name="message">An exception message to be shown to a user.</param>
        /// <param name="innerException">An exception to be wrapped.</param>
        public UserWebException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Creates a new exception wrapping another exception.
        /// </summary>
        /// <param name="message">An exception message to be shown to a user.</param>
        /// <param name="innerException">An exception to be wrapped.</param>
        /// <param name="helpParam">Help file parameter.</param>
        public UserWebException(string message, Exception innerException,
            string helpParam)
            : base(message, innerException, helpParam)
        {
        }

        /// <summary>
        /// Creates a new exception. For internal use only.
        /// </summary>
        protected UserWebException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Status
        /// </summary>
        public WebExceptionStatus Status
        {
            get
            {
                WebException we = InnerException as WebException;
                if (we != null)
                    return we.Status;
                return WebExceptionStatus.UnknownError;
            }
        }

        public static UserWebException FromWebException(WebException ex)
        {
            if (ex.Status == WebExceptionStatus.NameResolutionFailure)
            {
                // Unable to connect because of DNS failure
                return new UserWebException("Nebylo možné určit adresu vzdáleného počítače.\r\n" +
                    "Zkontrolujte prosím připojení k internetu a nastavení DNS brány.", ex);
            }
            return new UserWebException("Komunikace se vzdáleným serverem selhala.", ex);
        }
    }
    #endregion
}
