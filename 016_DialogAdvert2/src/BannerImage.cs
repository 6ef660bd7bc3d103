/*
 * Reads one bannerImage element of a banner definition into layout values and keeps its text
 * elements in document order. Each setter clamps its value to a lower bound. Integer attributes
 * are read through Params.GetIntFromXml with the defaults given in the constructor. BannerBmp is
 * not filled here.
 */
using VALVIVEX.Tools.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace Dialog.Advert2
{
    internal class BannerImage
    {
        public Bitmap BannerBmp;

        private int buttonDivision = -1;
        private int buttonStretchArea = 1;
        private string imageName = "";
        private int logoDivision = 1;
        private int logoStretchArea = 1;
        private int minBannerWidth = 790;
        /// <summary>
        /// A queue keeps the text elements in document order. Texts enumerates it without
        /// dequeuing, so the items remain.
        /// </summary>
        private Queue<BannerImageText> texts = new Queue<BannerImageText>();

        public BannerImage(XmlElement xe)
        {
            this.ImageName = xe.GetAttribute("imageName");
            this.LogoDivision = Params.GetIntFromXml(xe, "logoDivision", 1);
            this.LogoStretchArea = Params.GetIntFromXml(xe, "logoStretchArea", 1);
            this.ButtonDivision = Params.GetIntFromXml(xe, "buttonDivision", -1);
            this.ButtonStretchArea = Params.GetIntFromXml(xe, "buttonStretchArea", 1);
            this.MinBannerWidth = Params.GetIntFromXml(xe, "minBannerWidth", 790);
            // Only direct child elements named "text" are read; nested or differently named ones
            // are ignored.
            foreach (XmlElement xeTxt in xe.SelectNodes("text"))
            {
                texts.Enqueue(new BannerImageText(xeTxt));
            }
        }

        /// <summary>
        /// Number of buttons to divide space between logo (left from button) and minBannerWith.
        /// </summary>
        public int ButtonDivision
        {
            get
            {
                return this.buttonDivision;
            }
            set
            {
                // Every negative value collapses to -1, so -7 becomes -1, while 0 and above are
                // kept as given.
                if (value < 0)
                {
                    value = -1;
                }
                this.buttonDivision = value;
            }
        }

        /// <summary>
        /// Number of buttons where they can stretch.
        /// </summary>
        public int ButtonStretchArea
        {
            get
            {
                return this.buttonStretchArea;
            }
            set
            {
                // Values below 1 become 1, so 0 or -3 becomes 1.
                if (value < 1)
                {
                    value = 1;
                }
                this.buttonStretchArea = value;
            }
        }
        public string ImageName
        {
            get
            {
                return this.imageName;
            }
            set
            {
                // The name is lowercased and cut at the first dot, so "Logo.Main.PNG" becomes
                // "logo". A missing attribute gives "", which stays "".
                value = value.ToLower();
                value = value.Split('.')[0];
                this.imageName = value;
            }
        }

        /// <summary>
        /// Number of sections to divide logoWidth and diplay starting form last.
        /// </summary>
        public int LogoDivision
        {
            get
            {
                return this.logoDivision;
            }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                this.logoDivision = value;
            }
        }

        /// <summary>
        /// Number of logo sections where ComponentResource.Width can strech.
        /// </summary>
        public int LogoStretchArea
        {
            get
            {
                return this.logoStretchArea;
            }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                this.logoStretchArea = value;
            }
        }

        public int MinBannerWidth
        {
            get
            {
                return this.minBannerWidth;
            }
            set
            {
                // Negative widths become 0; without the attribute the width is 790.
                if (value < 0)
                {
                    value = 0;
                }
                this.minBannerWidth = value;
            }
        }
        /// <summary>
        /// Returns the queue itself, in the order the text elements appeared.
        /// </summary>
        public IEnumerable<BannerImageText> Texts { get { return texts; } }
    }
}
