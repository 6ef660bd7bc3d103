/*
 * Turns message data into BubbleDocument objects whose HtmlContent is either passed through as
 * given or filled in from HTML templates embedded in the assembly. Each Create method HTML-encodes
 * its text inputs first, then turns line breaks into markup, then substitutes placeholders with
 * plain string replacement, and finally picks a BubbleSkin. Templates and images are read through
 * the shared LoadTemplate and LoadImgageBase64 helpers, and localized labels come from ResString
 * using the culture given to the constructor. Apart from that culture the class keeps no state, so
 * the methods can be called in any order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace VALVIVEX.Tools.UI.Bubble.Version2
{
    internal class GuiVersion2 : IGuiVersion
    {
        /// <summary>
        /// Culture used only by ResString to pick the localized label text; the values from the
        /// params objects are formatted without it.
        /// </summary>
        private CultureInfo _uiCulture;

        public GuiVersion2(CultureInfo uiCulture)
        {
            _uiCulture = uiCulture;
        }

        /// <summary>
        /// Calls MyWebBrowser.EnableWebBrowserZoom before constructing each form, so the call is
        /// repeated every time a form is created.
        /// </summary>
        public BubbleFormBase CreateForm()
        {
            MyWebBrowser.EnableWebBrowserZoom();
            return new BubbleForm2();
        }

        /// <summary>
        /// The HTML content is taken as given and is not encoded. Only a non-empty hyperlink is
        /// HTML-encoded before it is stored on the document.
        /// </summary>
        public IBubbleDocument CreateMessage(string htmlContent, string hyperlink, string messageId, BubbleSkin skin)
        {
            if (!String.IsNullOrEmpty(hyperlink))
            {
                hyperlink = WebUtility.HtmlEncode(hyperlink);
            }

            return new BubbleDocument()
            {
                HtmlContent = htmlContent,
                Hyperlink = hyperlink,
                MessageId = messageId,
                Skin = skin,
            };
        }

        /// <summary>
        /// Fills the RSS template. The link goes into the HTML itself, so the document's Hyperlink
        /// stays null.
        /// </summary>
        public IBubbleDocument CreateRssMessage(string title, string headline, string description, string link, string messageId)
        {
            if (!String.IsNullOrEmpty(title))
            {
                title = WebUtility.HtmlEncode(title);
            }

            if (!String.IsNullOrEmpty(headline))
            {
                headline = WebUtility.HtmlEncode(headline);
            }

            if (!String.IsNullOrEmpty(description))
            {
                description = WebUtility.HtmlEncode(description);
            }

            if (!String.IsNullOrEmpty(link))
            {
                link = WebUtility.HtmlEncode(link);
            }

            // Encoding must come before this step; if the order were swapped, the inserted <br/>
            // would itself be encoded and show as text. For example, "a\r\nb" becomes "a<br/>b".
            if (!String.IsNullOrEmpty(description))
            {
                description = Regex.Replace(description, "\\r\\n|\\r|\\n", "<br/>");
            }

            string content = LoadTemplate("RssMessage.htm");
            // String.Replace with a null new value removes the placeholder, so a null title,
            // headline or description leaves that spot empty.
            content = content.Replace("{title}", title).Replace("{headline}", headline).Replace("{description}", description);
            // With a link, {hyperlink} is filled and {hyperlinkHidden} is cleared. Without one,
            // {hyperlinkHidden} gets the word hidden and {hyperlink} is left in the text as it is.
            if (!String.IsNullOrEmpty(link))
            {
                content = content.Replace("{hyperlink}", link).Replace("{hyperlinkHidden}", String.Empty);
            }
            else
            {
                content = content.Replace("{hyperlinkHidden}", "hidden");
            }

            return new BubbleDocument()
            {
                HtmlContent = content,
                Hyperlink = null,
                MessageId = messageId,
                Skin = BubbleSkin.RssMessage,
            };
        }

        /// <summary>
        /// Unlike the RSS message, the encoded link is not put into the template. It is returned as
        /// the document's Hyperlink.
        /// </summary>
        public IBubbleDocument CreateInternalInfo(string title, string description, string link, string messageId)
        {
            if (!String.IsNullOrEmpty(title))
            {
                title = WebUtility.HtmlEncode(title);
            }

            if (!String.IsNullOrEmpty(description))
            {
                description = WebUtility.HtmlEncode(description);
            }

            if (!String.IsNullOrEmpty(link))
            {
                link = WebUtility.HtmlEncode(link);
            }

            if (!String.IsNullOrEmpty(description))
            {
                // Each line break ends one paragraph and starts the next, so "a\nb" becomes
                // "a</p><p>b" inside the template's {description} spot.
                description = Regex.Replace(description, "\\r\\n|\\r|\\n", "</p><p>");
            }

            string content = LoadTemplate("InternalInfo.htm");
            content = content.Replace("{title}", title).Replace("{description}", description);

            return new BubbleDocument()
            {
                HtmlContent = content,
                Hyperlink = link,
                MessageId = messageId,
                Skin = BubbleSkin.InternalInfo,
            };
        }

        /// <summary>
        /// Follows the same steps as CreateInternalInfo but uses its own template and skin.
        /// </summary>
        public IBubbleDocument CreatePartnerMessage(string title, string description, string link, string messageId)
        {
            if (!String.IsNullOrEmpty(title))
            {
                title = WebUtility.HtmlEncode(title);
            }

            if (!String.IsNullOrEmpty(description))
            {
                description = WebUtility.HtmlEncode(description);
            }

            if (!String.IsNullOrEmpty(link))
            {
                link = WebUtility.HtmlEncode(link);
            }

            if (!String.IsNullOrEmpty(description))
            {
                description = Regex.Replace(description, "\\r\\n|\\r|\\n", "</p><p>");
            }

            string content = LoadTemplate("PartnerMessage.htm");
            content = content.Replace("{title}", title).Replace("{description}", description);

            return new BubbleDocument()
            {
                HtmlContent = content,
                Hyperlink = link,
                MessageId = messageId,
                Skin = BubbleSkin.PartnerMessage,
            };
        }

        /// <summary>
        /// Builds the eKontrol bubble from the params object. This includes one repeated HTML block
        /// per entry in bubbleParams.Registrace.
        /// </summary>
        public IBubbleDocument CreateEKontrolMessage(IEKontrolBubbleParams bubbleParams, string messageId)
        {
            if (bubbleParams == null)
            {
                throw new ArgumentNullException("bubbleParams");
            }

            // Every value is HTML-encoded before it goes into the template, and null stays null.
            string cl = HtmlEncode(bubbleParams.CeleJmenoPacienta);
            string rc = HtmlEncode(bubbleParams.CisloPojistence);
            string kp = HtmlEncode(bubbleParams.KodPojistovny);
            string dp = HtmlEncode(bubbleParams.DruhPojisteni);
            string errMsg = HtmlEncode(bubbleParams.ErrorMessage);
            string warnMsg = HtmlEncode(bubbleParams.WarningMessage);
            string successMsg = HtmlEncode(bubbleParams.SuccessMessage);

            if (!String.IsNullOrEmpty(errMsg))
            {
                errMsg = Regex.Replace(errMsg, "\\r\\n|\\r|\\n", "<br/>");
            }

            if (!String.IsNullOrEmpty(warnMsg))
            {
                warnMsg = Regex.Replace(warnMsg, "\\r\\n|\\r|\\n", "<br/>");
            }

            if (!String.IsNullOrEmpty(successMsg))
            {
                successMsg = Regex.Replace(successMsg, "\\r\\n|\\r|\\n", "<br/>");
            }

            // The image is chosen from the raw, unencoded messages. Error takes priority over
            // warning, and a message made only of whitespace counts as absent.
            string img;
            if (!String.IsNullOrWhiteSpace(bubbleParams.ErrorMessage))
            {
                img = LoadImgageBase64("Red.png");
            }
            else if (!String.IsNullOrWhiteSpace(bubbleParams.WarningMessage))
            {
                img = LoadImgageBase64("Orange.png");
            }
            else
            {
                img = LoadImgageBase64("Green.png");
            }

            string content = LoadTemplate("eKontrol.htm");
            // Labels are inserted by plain substring replacement of their uppercase keys, anywhere
            // they appear in the template. The localized text itself is inserted without HTML
            // encoding.
            content = content.Replace("NAME", this.ResString("NAME"));
            content = content.Replace("POLICY_HOLDER_NUM", this.ResString("POLICY_HOLDER_NUM"));
            content = content.Replace("PHNA", this.ResString("POLICY_HOLDER_NUM_ABBR"));
            content = content.Replace("{patientName}", cl);
            // The parentheses belong to the token, so they disappear together with a blank number.
            // For example, "123" gives "(123)" and a blank value gives "".
            content = content.Replace("({patientSSN})", String.IsNullOrWhiteSpace(rc) ? String.Empty : "(" + rc + ")");
            content = content.Replace("{imageBase64}", img);
            content = content.Replace("HIC", this.ResString("HIC"));
            content = content.Replace("U_INSURANCE_KIND", this.ResString("U_INSURANCE_KIND"));
            content = content.Replace("{kodZP}", kp);
            content = content.Replace("({druhP})", String.IsNullOrWhiteSpace(dp) ? String.Empty : "(" + dp + ")");
            content = content.Replace("U_EXPERTISE", this.ResString("U_EXPERTISE"));
            content = content.Replace("U_WORKPLACE", this.ResString("U_WORKPLACE"));
            content = content.Replace("U_REGISTERED_SINCE", this.ResString("U_REGISTERED_SINCE"));
            content = content.Replace("U_INFORMATION", this.ResString("U_INFORMATION"));
            content = content.Replace("{msgError}", errMsg);
            content = content.Replace("{msgWarning}", warnMsg);
            content = content.Replace("{msgSuccess}", successMsg);

            // The greedy [\s\S]* makes the rep group run from the first RepetitionStart comment to
            // the last RepetitionStop comment. Both marker comments stay outside the group.
            Match match = Regex.Match(content, @"\<\!\-\-\s*RepetitionStart\s*\-\-\>(?<rep>[\s\S]*)\<\!\-\-\s*RepetitionStop\s*\-\-\>");
            Group group = match.Groups["rep"];
            StringBuilder html = new StringBuilder();
            // The text before the group, including the start marker, is copied once. The group is
            // then appended once per registration, and finally everything after it is appended.
            html.Append(content.Substring(0, group.Index));
            string repetition = content.Substring(group.Index, group.Length);

            // With zero registrations the block is dropped entirely, and only the two marker
            // comments remain. With two registrations it appears twice, once for each one in list
            // order.
            for (int i = 0; i < bubbleParams.Registrace.Count; i++)
            {
                IPolozkaOdbornosti registrace = bubbleParams.Registrace[i];
                string ko = HtmlEncode(registrace.KodOdb);
                string ic = HtmlEncode(registrace.ICP);
                string ni = HtmlEncode(registrace.NazevICP);
                // ToShortDateString formats with the current thread culture, not with _uiCulture.
                string dr = HtmlEncode(registrace.DatumRegistrace.ToShortDateString());

                string repItem = repetition;
                repItem = repItem.Replace("{kodOdb}", ko);
                repItem = repItem.Replace("{icp}", ic);
                repItem = repItem.Replace("{nazevICP}", ni);
                repItem = repItem.Replace("({datReg})", String.IsNullOrWhiteSpace(dr) ? String.Empty : "(" + dr + ")");
                html.Append(repItem);
            }

            html.Append(content.Substring(group.Index + group.Length));
            return new BubbleDocument()
            {
                HtmlContent = html.ToString(),
                Hyperlink = null,
                MessageId = messageId,
                Skin = BubbleSkin.eKontrol,
            };
        }

        /// <summary>
        /// Builds the ClickBox bubble. One of three template sections is shown, depending on the
        /// error message and the patient data.
        /// </summary>
        public IBubbleDocument CreateClickBoxMessage(IClickBoxBubbleParams bubbleParams, string messageId)
        {
            if (bubbleParams == null)
            {
                throw new ArgumentNullException("bubbleParams");
            }

            string cl = HtmlEncode(bubbleParams.CeleJmenoPacienta);
            string rc = HtmlEncode(bubbleParams.CisloPojistence);
            string tz = HtmlEncode(bubbleParams.TypZpravy);
            // PocetZprav is converted with ToString, which uses the current thread culture, and
            // then encoded like the other values.
            string nz = HtmlEncode(bubbleParams.PocetZprav.ToString());
            string errMsg = HtmlEncode(bubbleParams.ErrorMessage);

            if (!String.IsNullOrEmpty(tz))
            {
                tz = Regex.Replace(tz, "\\r\\n|\\r|\\n", "<br/>");
            }

            if (!String.IsNullOrEmpty(errMsg))
            {
                errMsg = Regex.Replace(errMsg, "\\r\\n|\\r|\\n", "<br/>");
            }

            string img;
            if (!String.IsNullOrWhiteSpace(bubbleParams.ErrorMessage))
            {
                img = LoadImgageBase64("ClickBoxRed.png");
            }
            else
            {
                img = LoadImgageBase64("ClickBoxGreen.png");
            }

            // Replacement order matters here. MSGCOUNT_ must be replaced before MSGCOUNT,
            // otherwise "MSGCOUNT_" would turn into the MSGCOUNT text followed by "_". In the same
            // way, PHNA is replaced after POLICY_HOLDER_NUM.
            string content = LoadTemplate("ClickBox.htm");
            content = content.Replace("WE_APOLOGIZE_FOR_ANY_POSSIBLE_COMPLICATIONS", this.ResString("WE_APOLOGIZE_FOR_ANY_POSSIBLE_COMPLICATIONS"));
            content = content.Replace("TEAM_VALVIVEX", this.ResString("TEAM_VALVIVEX"));
            content = content.Replace("YOU_HAVE", this.ResString("YOU_HAVE"));
            content = content.Replace("NEW_UNPROCESSED_MESSAGES", this.ResString("NEW_UNPROCESSED_MESSAGES"));
            content = content.Replace("MSGCOUNT_", this.ResString("MSGCOUNT_"));
            content = content.Replace("NAME", this.ResString("NAME"));
            content = content.Replace("POLICY_HOLDER_NUM", this.ResString("POLICY_HOLDER_NUM"));
            content = content.Replace("PHNA", this.ResString("POLICY_HOLDER_NUM_ABBR"));
            content = content.Replace("MSGCOUNT", this.ResString("MSGCOUNT"));
            content = content.Replace("MSGTYPE", this.ResString("MSGTYPE"));
            content = content.Replace("{patientName}", cl);
            content = content.Replace("({patientSSN})", String.IsNullOrWhiteSpace(rc) ? String.Empty : "(" + rc + ")");
            content = content.Replace("{imageBase64}", img);
            content = content.Replace("{msgCount}", nz);
            content = content.Replace("{msgType}", tz);
            content = content.Replace("{msgError}", errMsg);

            // Exactly one of the three section markers is cleared and the other two get the word
            // hidden. An error picks the first section; a blank name together with a blank number
            // picks the second; anything else picks the third.
            if (!String.IsNullOrWhiteSpace(errMsg))
            {
                content = content.Replace("clickbox1", "").Replace("clickbox2", "hidden").Replace("clickbox3", "hidden");
            }
            else if (String.IsNullOrWhiteSpace(cl) && String.IsNullOrWhiteSpace(rc))
            {
                content = content.Replace("clickbox1", "hidden").Replace("clickbox2", "").Replace("clickbox3", "hidden");
            }
            else
            {
                content = content.Replace("clickbox1", "hidden").Replace("clickbox2", "hidden").Replace("clickbox3", "");
            }

            return new BubbleDocument()
            {
                HtmlContent = content,
                Hyperlink = null,
                MessageId = messageId,
                Skin = BubbleSkin.ClickBox,
            };
        }

        /// <summary>
        /// ResourceManager looks the key up for _uiCulture and falls back to the neutral resources.
        /// A missing key returns null, and Replace then simply removes the token.
        /// </summary>
        private string ResString(string resName)
        {
            return Properties.Resources.ResourceManager.GetString(resName, _uiCulture);
        }

        /// <summary>
        /// The (Type, string) overload prefixes the name with the namespace of GuiVersion2, so the
        /// template has to be embedded under that namespace. If the resource is not found the
        /// stream is null, and the StreamReader constructor throws.
        /// </summary>
        private static string LoadTemplate(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(GuiVersion2), name))
            using (TextReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Reads the whole embedded image, sized by the stream length, and returns it as Base64 on
        /// a single line without line breaks, ready to be put into the {imageBase64} placeholder.
        /// </summary>
        private static string LoadImgageBase64(string resName)
        {
            byte[] buffer;
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(GuiVersion2), resName))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                buffer = reader.ReadBytes((int)stream.Length);
            }

            return Convert.ToBase64String(buffer, Base64FormattingOptions.None);
        }

        /// <summary>
        /// Returns null or empty input unchanged, so callers can encode optional params fields
        /// without checking them first.
        /// </summary>
        private static string HtmlEncode(string s)
        {
            if (!String.IsNullOrEmpty(s))
            {
                return WebUtility.HtmlEncode(s);
            }
            else
            {
                return s;
            }
        }

        /// <summary>
        /// Fills the news template. The color sets both the link's class word and the skin.
        /// </summary>
        public IBubbleDocument CreateValvivexNewsMessage(string title, string headline, string description, string link, ValvivexNewsColor color, string messageId)
        {
            if (!String.IsNullOrEmpty(title))
            {
                title = WebUtility.HtmlEncode(title);
            }

            if (!String.IsNullOrEmpty(headline))
            {
                headline = WebUtility.HtmlEncode(headline);
            }

            if (!String.IsNullOrEmpty(description))
            {
                description = WebUtility.HtmlEncode(description);
            }

            if (!String.IsNullOrEmpty(link))
            {
                link = WebUtility.HtmlEncode(link);
            }

            if (!String.IsNullOrEmpty(description))
            {
                description = Regex.Replace(description, "\\r\\n|\\r|\\n", "<br/>");
            }

            string content = LoadTemplate("ValvivexNewsMessage.htm");
            content = content.
                Replace("{title}", title).
                Replace("{headline}", headline).
                Replace("{description}", description);

            // Without a link only {hyperlinkClass} is replaced, with hidden, and {hyperlink} is
            // left untouched. With a link, the class word follows the color, and any other color
            // gives an empty class.
            if (String.IsNullOrEmpty(link))
            {
                content = content.Replace("{hyperlinkClass}", "hidden");
            }
            else
            {
                content = content.Replace("{hyperlink}", link);
                if (color == ValvivexNewsColor.Red)
                {
                    content = content.Replace("{hyperlinkClass}", "red");
                }
                else if (color == ValvivexNewsColor.Green)
                {
                    content = content.Replace("{hyperlinkClass}", "green");
                }
                else if (color == ValvivexNewsColor.Blue)
                {
                    content = content.Replace("{hyperlinkClass}", "blue");
                }
                else if (color == ValvivexNewsColor.Yellow)
                {
                    content = content.Replace("{hyperlinkClass}", "yellow");
                }
                else
                {
                    content = content.Replace("{hyperlinkClass}", String.Empty);
                }
            }

            BubbleSkin skin;
            // Any color other than the four named ones falls back to the blue skin, even though
            // its link class was left empty above.
            switch (color)
            {
                case ValvivexNewsColor.Red:
                    skin = BubbleSkin.ValvivexNewsRed;
                    break;
                case ValvivexNewsColor.Green:
                    skin = BubbleSkin.ValvivexNewsGreen;
                    break;
                case ValvivexNewsColor.Blue:
                    skin = BubbleSkin.ValvivexNewsBlue;
                    break;
                case ValvivexNewsColor.Yellow:
                    skin = BubbleSkin.ValvivexNewsYellow;
                    break;
                default:
                    skin = BubbleSkin.ValvivexNewsBlue;
                    break;
            }

            // The link lives only inside the HTML, so Hyperlink stays null, just as in the RSS
            // message.
            return new BubbleDocument()
            {
                HtmlContent = content,
                Hyperlink = null,
                MessageId = messageId,
                Skin = skin,
            };
        }
    }
}
