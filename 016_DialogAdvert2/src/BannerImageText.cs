/*
 * Reads one text element into the string, font, colour and position of a caption on a banner
 * image. Every attribute is optional: missing or unparsable numbers leave 0, and missing style
 * flags leave false. The element's trimmed inner text becomes Text.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace Dialog.Advert2
{
    internal class BannerImageText
    {
        public BannerImageText(XmlElement xmlElement)
        {
            Area = xmlElement.GetAttribute("area");
            Name = xmlElement.GetAttribute("name");

            // XmlConvert.ToBoolean accepts "true", "false", "1" and "0". Any other value is logged
            // by WriteException and the flag stays false, so a bad flag never stops the text from
            // loading.
            bool fontUnderlineText = false, fontBold = false, fontItalic = false;

            string fontUnderline = xmlElement.GetAttribute("fontUnderline");
            if (!string.IsNullOrWhiteSpace(fontUnderline))
            {
                try
                {
                    fontUnderlineText = XmlConvert.ToBoolean(fontUnderline);
                }
                catch (Exception exc)
                {
                    BannerControl.WriteException("*BannerImageText.fontUnderlineText", exc);
                }
            }

            string fontItalicA = xmlElement.GetAttribute("fontItalic");
            if (!string.IsNullOrWhiteSpace(fontItalicA))
            {
                try
                {
                    fontItalic = XmlConvert.ToBoolean(fontItalicA);
                }
                catch (Exception exc)
                {
                    BannerControl.WriteException("*BannerImageText.fontItalic", exc);
                }
            }

            string fontBoldA = xmlElement.GetAttribute("fontBold");
            if (!string.IsNullOrWhiteSpace(fontBoldA))
            {
                try
                {
                    fontBold = XmlConvert.ToBoolean(fontBoldA);
                }
                catch (Exception exc)
                {
                    BannerControl.WriteException("*BannerImageText.fontBold", exc);
                }
            }

            // Regular is zero, so the flags are or-ed onto it. For example, fontBold="1" with
            // fontItalic="true" yields Bold | Italic.
            if (!fontUnderlineText && !fontBold && !fontItalic)
            {
                FontStyle = FontStyle.Regular;
            }
            else
            {
                if (fontUnderlineText) FontStyle |= FontStyle.Underline;
                if (fontBold) FontStyle |= FontStyle.Bold;
                if (fontItalic) FontStyle |= FontStyle.Italic;
            }

            // InnerText joins all nested text, and Trim drops the surrounding whitespace.
            Text = xmlElement.InnerText.Trim();

            string fontColorA = xmlElement.GetAttribute("fontColor");
            if (!string.IsNullOrWhiteSpace(fontColorA))
            {
                // Accepts "#RRGGBB" or a colour name. An invalid value is not caught and throws
                // out of the constructor. Without the attribute the colour stays Color.Empty.
                FontColor = ColorTranslator.FromHtml(fontColorA);
            }

            string fontEmSizeA = xmlElement.GetAttribute("fontEmSize");
            // Numbers use the invariant culture, so "12.5" parses while "12,5" fails and leaves
            // the value at 0.
            if (!string.IsNullOrWhiteSpace(fontEmSizeA) &&
                float.TryParse(fontEmSizeA, NumberStyles.Float, CultureInfo.InvariantCulture, out float emSize))
            {
                FontEmSize = emSize;
            }

            string xValue = xmlElement.GetAttribute("x");
            if (!string.IsNullOrWhiteSpace(xValue) &&
                            float.TryParse(xValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
            {
                X = x;
            }

            string yA = xmlElement.GetAttribute("y");
            if (!string.IsNullOrWhiteSpace(yA) &&
                            float.TryParse(yA, NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                Y = y;
            }

            string fontFamilyName = xmlElement.GetAttribute("fontFamilyName");
            // A missing attribute leaves the family name as "".
            FontFamilyName = fontFamilyName;
        }

        public readonly string Area;
        public readonly System.Drawing.Color FontColor;
        public readonly float FontEmSize;
        public readonly string FontFamilyName;
        public System.Drawing.FontStyle FontStyle;
        public readonly string Name;
        public readonly string Text;
        public readonly float X;
        public readonly float Y;
    }
}
