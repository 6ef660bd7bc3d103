// Stand-in for WIA.CommonDialog (Windows Image Acquisition): selecting the stand-in scanner, its item properties
// dialog (a plain form listing the numeric properties), and transferring an image. The acquire wizard is a plain
// stand-in too: it scans one page from the scanner without a wizard of its own.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WIA
{
    public class CommonDialog
    {
        public Device ShowSelectDevice(WiaDeviceType DeviceType = WiaDeviceType.UnspecifiedDeviceType, bool AlwaysSelectDevice = false, bool CancelError = false)
        {
            return Scanner.Open();
        }

        public ImageFile ShowAcquireImage(WiaDeviceType DeviceType = WiaDeviceType.UnspecifiedDeviceType, WiaImageIntent Intent = WiaImageIntent.UnspecifiedIntent,
            WiaImageBias Bias = WiaImageBias.MaximizeQuality, string FormatID = "{00000000-0000-0000-0000-000000000000}",
            bool AlwaysSelectDevice = false, bool UseCommonUI = true, bool CancelError = false)
        {
            Scanner.Open();
            return Transfer(FormatID);
        }

        public object ShowTransfer(Item Item, string FormatID = "{00000000-0000-0000-0000-000000000000}", bool CancelError = false)
        {
            if (Item == null) throw new ArgumentNullException(nameof(Item));
            return Transfer(FormatID);
        }

        public bool ShowItemProperties(Item Item, bool CancelError = false)
        {
            using (var form = new Form())
            {
                form.Text = "Vlastnosti skeneru";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = form.MaximizeBox = false;
                var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(8) };
                var fields = new List<KeyValuePair<Property, NumericUpDown>>();
                foreach (Property p in Item.Properties)
                {
                    var field = new NumericUpDown { Minimum = -100000, Maximum = 100000, Width = 90, Value = Convert.ToDecimal(p.Value) };
                    table.Controls.Add(new Label { Text = p.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                    table.Controls.Add(field);
                    fields.Add(new KeyValuePair<Property, NumericUpDown>(p, field));
                }
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Storno", DialogResult = DialogResult.Cancel };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                form.Controls.Add(table);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.ClientSize = new Size(300, table.PreferredSize.Height + buttons.Height);
                if (form.ShowDialog() != DialogResult.OK)
                {
                    if (CancelError) throw new System.Runtime.InteropServices.COMException("The user canceled.", unchecked((int)0x80210064));
                    return false;
                }
                foreach (var f in fields) f.Key.Value = (int)f.Value.Value;
                return true;
            }
        }

        private static ImageFile Transfer(string formatID)
        {
            ImageFile image = Scanner.Acquire();
            var process = new ImageProcess();
            process.Filters.Add(process.FilterInfos["Convert"].FilterID);
            process.Filters[1].Properties["FormatID"].Value = formatID;
            return new Guid(formatID) == Guid.Empty ? image : process.Apply(image);
        }
    }

    public enum WiaDeviceType
    {
        UnspecifiedDeviceType = 0,
        ScannerDeviceType = 1,
        CameraDeviceType = 2,
        VideoDeviceType = 3
    }

    public enum WiaImageIntent
    {
        UnspecifiedIntent = 0,
        ColorIntent = 1,
        GrayscaleIntent = 2,
        TextIntent = 4
    }

    public enum WiaImageBias
    {
        MinimizeSize = 65536,
        MaximizeQuality = 131072
    }
}
