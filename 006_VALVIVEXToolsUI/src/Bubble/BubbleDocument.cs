/*
 * One message of the bubble window: its HTML, link, message id and skin.
 */
namespace VALVIVEX.Tools.UI.Bubble
{
    internal class BubbleDocument : IBubbleDocument
    {
        public string HtmlContent { get; set; }

        public string Hyperlink { get; set; }

        public string MessageId { get; set; }

        public BubbleSkin Skin { get; set; }
    }
}
