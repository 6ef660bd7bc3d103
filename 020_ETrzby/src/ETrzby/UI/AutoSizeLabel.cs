/*
 * Label that keeps its own size fitted to its text. It grows in height for the current width, or
 * grows in width for a fixed height when docking or anchoring fixes the height. SetBoundsCore
 * decides which dimension may change and asks GetPreferredSize for the target. GetPreferredSize
 * searches for the width that gives a requested height. Text changes and AutoSizeMode changes both
 * trigger a resize through the Size setter, which passes through SetBoundsCore again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace ETrzby.UI
{
    internal class AutoSizeLabel : Label
    {
        #region Properties
        [Category("Layout")]
        [Localizable(true)]
        [Browsable(true)]
        [DefaultValue(AutoSizeMode.GrowOnly)]
        [Description("ControlAutoSizeModeDescr")]
        public AutoSizeMode AutoSizeMode
        {
            get { return GetAutoSizeMode(); }
            set
            {
                // Undefined enum values are rejected the same way the framework rejects them.
                if (!Enum.IsDefined(typeof(AutoSizeMode), value))
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(AutoSizeMode));

                if (AutoSizeMode != value)
                {
                    SetAutoSizeMode(value);
                    // In GrowAndShrink mode the label shrinks right away; with GrowOnly, a smaller
                    // preferred size leaves the current size as it is.
                    if (value == AutoSizeMode.GrowAndShrink)
                        Size = PreferredSize;
                    if (Parent != null)
                        Parent.PerformLayout(this, "AutoSize");
                }
            }
        }
        /// <summary>
        /// The setter discards every value, and the Obsolete error stops code from setting it.
        /// Sizing is governed only by AutoSizeMode and SetBoundsCore.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property is not relevant for this class", true)]
        public override Boolean AutoSize
        {
            get { return base.AutoSize; } 
            set { } 
        }
        #endregion

        #region Methods
        public override Size GetPreferredSize(Size proposedSize)
        {
            // An empty proposal, which is what PreferredSize passes, is measured at the current
            // width with height left at 0, so it skips the search below.
            if ((proposedSize != Size.Empty) ? false : true)
                proposedSize.Width = Width;
            // A width of 0 with a set height means "find a width that gives this height". It is a
            // binary search over widths from 65536, stepping by 32768, 16384, …, 1. Wrapped text
            // is too tall, so the width is widened; when too short, it is narrowed. For example, a
            // target of 40 that measures 20 at 65536 moves to 32768. An exact height match returns
            // at once. Otherwise, after 16 probes it returns the last probe's width paired with
            // the requested height.
            if ((proposedSize.Width == 0) && (proposedSize.Height > 0))
            {
                var preferredSize = Size.Empty;

                int xFactor = 65536;
                for (int bit = 15; bit >= 0; bit--)
                {
                    preferredSize = base.GetPreferredSize(new Size(xFactor, proposedSize.Height));
                    if (preferredSize.Height > proposedSize.Height)
                        xFactor += (int)Math.Pow(2, bit);
                    else if (preferredSize.Height < proposedSize.Height)
                        xFactor -= (int)Math.Pow(2, bit);
                    else
                        return preferredSize;
                }
                return new Size(preferredSize.Width, proposedSize.Height);
            }

            return base.GetPreferredSize(proposedSize);
        }
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Null means unconstrained. Only docking or both opposite anchors set a value, and
            // that value is false. The checks `!= false` below therefore treat null as allowed.
            Boolean? canIncreaseHeight = null;
            Boolean? canIncreaseWidth = null;

            if (Dock != DockStyle.None)
            {
                switch (Dock)
                {
                    case DockStyle.Top:
                    case DockStyle.Bottom:
                        canIncreaseWidth = false;
                        break;
                    case DockStyle.Left:
                    case DockStyle.Right:
                        canIncreaseHeight = false;
                        break;
                    case DockStyle.Fill:
                        canIncreaseHeight = false;
                        canIncreaseWidth = false;
                        break;
                }
            }
            else
            {
                if (((Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) == (AnchorStyles.Top | AnchorStyles.Bottom)))
                    canIncreaseHeight = false;
                if (((Anchor & (AnchorStyles.Left | AnchorStyles.Right)) == (AnchorStyles.Left | AnchorStyles.Right)))
                    canIncreaseWidth = false;
            }

            // Height adjustment takes priority. Width is adjusted only when height is fixed and
            // width is not, as with Dock Left or Right. Dock Fill, and anchoring on all four
            // sides, leave both dimensions as given.
            if ((canIncreaseHeight != false))
            {
                // When the caller is not changing the width, the current Width is used to measure
                // the wrapped height.
                if ((specified != BoundsSpecified.None) && ((specified & BoundsSpecified.Width) == 0))
                    width = Width;
                var preferredSize = GetPreferredSize(new Size(width, 0));
                // GrowAndShrink snaps to the preferred height in both directions. GrowOnly only
                // enlarges, for example a requested 20 becomes 35 if the text needs 35, while 50
                // stays 50. The Height flag is added so the base class applies the adjusted value.
                if (((AutoSizeMode == AutoSizeMode.GrowAndShrink) && (height != preferredSize.Height)) ||
                    ((AutoSizeMode == AutoSizeMode.GrowOnly) && (height < preferredSize.Height)))
                {
                    height = preferredSize.Height;
                    specified = specified | BoundsSpecified.Height;
                }
            }
            else if ((canIncreaseWidth != false))
            {
                if ((specified != BoundsSpecified.None) && ((specified & BoundsSpecified.Height) == 0))
                    height = Height;
                var preferredSize = GetPreferredSize(new Size(0, height));
                if (((AutoSizeMode == AutoSizeMode.GrowAndShrink) && (width != preferredSize.Width)) ||
                    ((AutoSizeMode == AutoSizeMode.GrowOnly) && (width < preferredSize.Width)))
                {
                    width = preferredSize.Width;
                    specified = specified | BoundsSpecified.Width;
                }
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // PreferredSize measures at the current width. Setting Size then goes through
            // SetBoundsCore, which applies the docking, anchoring and mode rules.
            Size = PreferredSize;
        }
        #endregion
    }
}
