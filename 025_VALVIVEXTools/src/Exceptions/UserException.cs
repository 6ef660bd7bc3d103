using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;

namespace VALVIVEX.Tools.Exceptions
{
    /// <summary>
    /// Exception to be shown to a user.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserException : VALVIVEXException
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
        public UserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Creates a new exception wrapping another exception.
        /// </summary>
        public UserException(string message, Exception innerException, string helpParam)
            : base(message, innerException)
        {
            HelpParam = helpParam;
        }
        /// <summary>
        /// Creates a new exception. For internal use only.
        /// </summary>
        protected UserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            HelpCommand = (HelpNavigator)info.GetValue("HelpCommand", typeof(HelpNavigator));
            HelpParam = info.GetString("HelpParam");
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
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);

            info.AddValue("HelpCommand", HelpCommand, typeof(HelpNavigator));
            info.AddValue("HelpParam", HelpParam, typeof(string));
        }
    }
}
