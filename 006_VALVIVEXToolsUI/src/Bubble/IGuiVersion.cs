namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Interface to the specific GUI version implementation.
    /// </summary>
    interface IGuiVersion
    {
        /// <summary>
        /// Creates a new form for the specific GUI.
        /// </summary>
        BubbleFormBase CreateForm();

        /// <summary>
        /// Creates a new message based on the HTML content, hypertext link and skin of the window.
        /// </summary>
        IBubbleDocument CreateMessage(string htmlContent, string hyperlink, string messageId, BubbleSkin skin);

        /// <summary>
        /// Creates a new RSS message (skin = BubbleSkin.RssMessage).
        /// </summary>
        IBubbleDocument CreateRssMessage(string title, string headline, string description, string link, string messageId);

        /// <summary>
        /// Creates a new InternalInfo message (skin = BubbleSkin.InternalInfo).
        /// </summary>
        IBubbleDocument CreateInternalInfo(string title, string description, string link, string messageId);

        /// <summary>
        /// Creates a new PartnerMessage (skin = BubbleSkin.PartnerMessage).
        /// </summary>
        IBubbleDocument CreatePartnerMessage(string title, string description, string link, string messageId);

        /// <summary>
        /// Creates a new eKontrol message (skin = BubbleSkin.eKontrol).
        /// </summary>
        IBubbleDocument CreateEKontrolMessage(IEKontrolBubbleParams bubbleParams, string messageId);

        /// <summary>
        /// Creates a new ClickBox message (skin = BubbleSkin.ClickBox).
        /// </summary>
        IBubbleDocument CreateClickBoxMessage(IClickBoxBubbleParams bubbleParams, string messageId);

        /// <summary>
        /// Creates a new VALVIVEX News messsage (with red/blue/green/yellow skin).
        /// </summary>
        IBubbleDocument CreateValvivexNewsMessage(string title, string headline, string description, string link,
            ValvivexNewsColor color, string messageId);
    }
}
