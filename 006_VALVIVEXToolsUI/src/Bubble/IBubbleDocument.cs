namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Interface of the bubble document
    /// </summary>
    interface IBubbleDocument
    {
        /// <summary>
        /// HTML formatted content of the document
        /// </summary>
        string HtmlContent { get; }

        /// <summary>
        /// Hyperlink of the document (URL, IMAP, etc.)
        /// </summary>
        string Hyperlink { get; }

        /// <summary>
        /// Identifier of document. Used to prevent duplicit documents in the bubble window.
        /// Usually it is an e-mail message ID.
        /// </summary>
        string MessageId { get; }

        /// <summary>
        /// Skin of the document window.
        /// Determines the style of the background.
        /// </summary>
        BubbleSkin Skin { get; }
    }
}
