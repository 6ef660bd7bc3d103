/*
 * Declares the late-bound COM contract through which a host program drives bubble notifications.
 * It covers configuring the module, putting an icon in the notification area, and showing bubbles
 * for the various message kinds. The CreateEmpty methods return parameter objects that the caller
 * fills and passes back to Init, ShowEKontrolBubble or ShowClickBoxBubble, and each of these has a
 * variant taking XML instead. Errors are kept for GetLastException, and AutoShowExceptions decides
 * whether they are also shown at the end of each call. The Guid fixes the interface identity seen
 * by registered clients, and no DispId attributes are given, so exported dispatch IDs come from
 * member order.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using VALVIVEX.Tools.ComTypes;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.Exceptions.Base;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// COM interface of the bubble component (version 2)
    /// </summary>
    [ComVisible(true)]
    [Guid("CD6BEA66-C433-42E4-B882-45B2BBF689B4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Description("COM interface of the bubble component")]
    public interface IBubbleComponent
    {
        /// <summary>
        /// Gets or sets whether to display an exception at the end of each interface method call.
        /// Default is true.
        /// </summary>
        bool AutoShowExceptions
        {
            // When this is true, each method shows its own exception before returning.
            // GetLastException keeps the last exception per thread, so a host that turns this off
            // must read it on the same thread that made the failing call.
            [Description("Gets or sets whether to display an exception at the end of each interface method call. " +
                "Default is true.")]
            get;
            // The setter has no Description of its own; the text on the getter covers the whole
            // property.
            set;
        }

        /// <summary>
        /// Returns the last exception from this interface in this thread.
        /// </summary>
        [Description("Returns the last exception from this interface in this thread.")]
        Exception GetLastException();

        /// <summary>
        /// Displays the exception as a MessageBox or sending window, depending on the exception type.
        /// If the exception is null, it does nothing.
        /// </summary>
        [Description("Displays the exception as a MessageBox or sending window, depending on the exception type. " +
            "If the exception is null, it does nothing.")]
        void ShowException(int hwndOwner, Exception exception);

        /// <summary>
        /// Releases all resources used by the component.
        /// </summary>
        [Description("Releases all resources used by the component.")]
        void Dispose();

        /// <summary>
        /// Gets or sets duration of the bubble form auto hide process in seconds.
        /// Default is 1.
        /// </summary>
        int AutoHideDuration
        {
            // Measures how long the hiding itself takes, in seconds; for example, 1 means the
            // bubble takes one second to disappear once hiding starts. This is separate from the
            // autoHideDelay parameter of the Show methods, which defaults to 10.
            [Description("Gets or sets duration of the bubble form auto hide process in seconds. Default is 1.")]
            get;
            // The value is in whole seconds, not milliseconds.
            set;
        }

        /// <summary>
        /// Gets or sets custom scaling factor of the bubble form in percents.
        /// Allowed values are from 60 to 160.
        /// Default is 100.
        /// </summary>
        int FormScalingFactor
        {
            // A percentage of the normal size: 100 keeps it, and 125 turns a 200-pixel width into
            // 250. Values below 60 or above 160 fall outside the declared contract.
            [Description("Gets or sets custom scaling factor of the bubble form in percents. Allowed values are from 60 " +
                "to 160. Default is 100.")]
            get;
            // IInitParams declares a property of the same name, with the same range and default,
            // for setting this through Init.
            set;
        }

        /// <summary>
        /// Creates and shows the specified icon in the system notification area (system tray).
        /// At least iconFilePath argument is required. The text is optional and may be maximum 63 characters long.
        /// </summary>
        [Description("Creates and shows the specified icon in the system notification area (system tray). " +
            "At least iconFilePath argument is required. The text is optional and may be maximum 63 characters long.")]
        void CreateNotifyIcon(string iconFilePath, string textMax63Chars = "");

        /// <summary>
        /// Shows the bubble notification form.
        /// All arguments are optional.
        /// </summary>
        [Description("Shows the bubble notification form. All arguments are optional.")]
        void ShowBubble(string htmlContent, string link = "", BubbleSkin skin = BubbleSkin.Default,
            int autoHideDelay = 10, string messageId = "");

        /// <summary>
        /// Shows the bubble notification form with RSS message.
        /// </summary>
        [Description("Shows the bubble notification form with RSS message.")]
        void ShowRssMessageBubble(string description, string title = "", string headline = "", string link = "",
            int autoHideDelay = 10, string messageId = "");

        /// <summary>
        /// Maximum number of documents in the list.
        /// Default is 0, which means unlimited.
        /// </summary>
        int MaxDocumentCount
        {
            // Caps how many documents the bubble list holds, with 0 meaning no cap; for example, 5
            // keeps at most five. Documents carry a message ID so that the same message is not
            // listed twice.
            [Description("Maximum number of documents in the list. Default is 0, which means unlimited.")]
            get;
            // ShowBubbleWindow displays this list only when it holds at least one document; with
            // an empty list it does nothing.
            set;
        }

        /// <summary>
        /// Creates and shows the standard VALVIVEX icon in the system notification area (system tray).
        /// The text is optional and may be maximum 63 characters long.
        /// </summary>
        [Description("Creates and shows the standard VALVIVEX icon in the system notification area (system tray). " +
            "The text is optional and may be maximum 63 characters long.")]
        void CreateValvivexNotifyIcon(string textMax63Chars = "");

        /// <summary>
        /// Creates an empty object with initialization parameters of the module.
        /// </summary>
        [Description("Creates an empty object with initialization parameters of the module.")]
        IInitParams CreateEmptyInitParams();

        /// <summary>
        /// Initializes module
        /// </summary>
        [Description("Initializes module")]
        void Init(IInitParams pars);

        /// <summary>
        /// Initializes module by XML string.
        /// </summary>
        [Description("Initializes module by XML string.")]
        void InitByXmlString(string xml);

        /// <summary>
        /// Initializes module by XML stream.
        /// </summary>
        [Description("Initializes module by XML stream.")]
        void InitByXmlStream(IStream stream);

        /// <summary>
        /// Gets a value indicating whether the module has been initialized by Init or InitByXmlStream.
        /// </summary>
        bool IsInitialized
        {
            // Read-only; callers cannot set it, and the Init methods are the only members here
            // that initialize the module.
            [Description("Gets a value indicating whether the module has been initialized by Init or InitByXmlStream.")]
            get;
        }

        /// <summary>
        /// Gets or sets UI culture to use for resources.
        /// Default is null.
        /// </summary>
        string UICulture
        {
            // The culture is given as a string, and null is the declared default.
            [Description("Gets or sets UI culture to use for resources. Default is null.")]
            get;
            // Takes the same string form the getter returns.
            set;
        }

        /// <summary>
        /// Gets or sets version of the GUI. Currently supported are 1 or 2.
        /// Default value is 2.
        /// </summary>
        int GuiVersion
        {
            // Only the values 1 and 2 are supported, and 2 is the default; any other value falls
            // outside the declared contract.
            [Description("Gets or sets version of the GUI. Currently supported are 1 or 2. Default value is 2.")]
            get;
            // Declared as a plain int, so the interface itself does not restrict which numbers a
            // client may pass.
            set;
        }

        /// <summary>
        /// Creates an empty object with parameters for ShowEKontrolBubble method.
        /// </summary>
        [Description("Creates an empty object with parameters for ShowEKontrolBubble method.")]
        IEKontrolBubbleParams CreateEmptyEKontrolBubbleParams();

        /// <summary>
        /// Shows the bubble notification form, if there is at least one document; otherwise does nothing.
        /// All arguments are optional.
        /// </summary>
        [Description("Shows the bubble notification form, if there is at least one document; otherwise does nothing. " +
            "All arguments are optional.")]
        void ShowBubbleWindow(int autoHideDelay = 10);

        /// <summary>
        /// Shows the bubble notification form with internal information.
        /// </summary>
        [Description("Shows the bubble notification form with internal information.")]
        void ShowInternalInfoBubble(string description, string title = "", string link = "",
            int autoHideDelay = 10, string messageId = null);

        /// <summary>
        /// Shows the bubble notification form with partner message.
        /// </summary>
        [Description("Shows the bubble notification form with partner message.")]
        void ShowPartnerMessageBubble(string description, string title = "", string link = "",
            int autoHideDelay = 10, string messageId = null);

        /// <summary>
        /// Shows the bubble notification form with eKontrol information.
        /// </summary>
        [Description("Shows the bubble notification form with eKontrol information.")]
        void ShowEKontrolBubble(IEKontrolBubbleParams bubbleParams, int autoHideDelay = 10, string messageId = null);

        /// <summary>
        /// Shows the bubble notification form with eKontrol information.
        /// </summary>
        [Description("Shows the bubble notification form with eKontrol information.")]
        void ShowEKontrolBubbleXml(string xml, int autoHideDelay = 10, string messageId = null);

        /// <summary>
        /// Creates an empty object with parameters for ShowClickBoxBubble method.
        /// </summary>
        [Description("Creates an empty object with parameters for ShowClickBoxBubble method.")]
        IClickBoxBubbleParams CreateEmptyClickBoxBubbleParams();

        /// <summary>
        /// Shows the bubble notification form with ClickBox information.
        /// </summary>
        [Description("Shows the bubble notification form with ClickBox information.")]
        void ShowClickBoxBubble(IClickBoxBubbleParams bubbleParams, int autoHideDelay = 10, string messageId = null);

        /// <summary>
        /// Shows the bubble notification form with ClickBox information.
        /// </summary>
        [Description("Shows the bubble notification form with ClickBox information.")]
        void ShowClickBoxBubbleXml(string xml, int autoHideDelay = 10, string messageId = null);

        /// <summary>
        /// Shows the bubble notification form for VALVIVEX News message.
        /// </summary>
        [Description("Shows the bubble notification form for VALVIVEX News message.")]
        void ShowValvivexNewsMessageBubble(string description, string title = "", string headline = "", string link = "",
            ValvivexNewsColor color = ValvivexNewsColor.Blue, int autoHideDelay = 10, string messageId = "");
    }
}
