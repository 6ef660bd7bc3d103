/*
 * Holds one button of a banner definition: its type, return value, size, spacing and frame
 * colours, read from a button element. Area, XPos, Focus and ButtonBmp are left unset by the
 * constructor for layout and drawing code to fill. The properties store values as given, without
 * the range checks that BannerImage applies.
 */
using System.Drawing;
using System.Xml;

namespace Dialog.Advert2
{
    public class Button
    {
        /// <summary>
        /// Not set by the constructor; stays null until assigned.
        /// </summary>
        private Bitmap buttonBmp;
        /// <summary>
        /// A public field of struct type, so it can be changed in place, for example Area.X, unlike
        /// the properties.
        /// </summary>
        public Rectangle Area;
        private Color focusFrameColor = Color.Empty;
        private Color frameColor = Color.Empty;
        /// <summary>
        /// The constructor passes these same defaults to Params, so a missing attribute leaves
        /// frameWidth at -1, height at 42 and space at 5.
        /// </summary>
        private int frameWidth = -1;
        private int height = 42;
        private string returnValue;
        private int space = 5;

        private string type;

        private int width;

        private int xPos;

        /// <summary>
        /// Not set anywhere in this class.
        /// </summary>
        public bool Focus;

        public Button(XmlElement xe)
        {
            // Type keeps its original case; BannerControl upper-cases it when matching button
            // types.
            this.Type = xe.GetAttribute("type");
            // An empty return value makes BannerControl skip internal display of an attachment.
            this.ReturnValue = xe.GetAttribute("returnValue");
            // Width defaults to 0 when the attribute is missing.
            this.Width = Params.GetIntFromXml(xe, "width", 0);
            this.Height = Params.GetIntFromXml(xe, "height", 42);
            this.Space = Params.GetIntFromXml(xe, "space", 5);
            this.FrameWidth = Params.GetIntFromXml(xe, "frameWidth", -1);
            this.FrameColor = Params.GetColorFromXml(xe, "frameColor", Color.Empty);
            this.FocusFrameColor = Params.GetColorFromXml(xe, "focusFrameColor", Color.Empty);
        }


        public Bitmap ButtonBmp
        {
            get
            {
                return this.buttonBmp;
            }
            set
            {
                this.buttonBmp = value;
            }
        }

        public Color FocusFrameColor
        {
            get
            {
                return this.focusFrameColor;
            }
            set
            {
                this.focusFrameColor = value;
            }
        }

        public Color FrameColor
        {
            get
            {
                return this.frameColor;
            }
            set
            {
                this.frameColor = value;
            }
        }

        public int FrameWidth
        {
            get
            {
                return this.frameWidth;
            }
            set
            {
                this.frameWidth = value;
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }


        public string ReturnValue
        {
            get
            {
                return this.returnValue;
            }
            set
            {
                this.returnValue = value;
            }
        }


        public int Space
        {
            get
            {
                return this.space;
            }
            set
            {
                this.space = value;
            }
        }


        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        public int XPos
        {
            get
            {
                return this.xPos;
            }
            set
            {
                this.xPos = value;
            }
        }
    }
}
