using System.Drawing;

namespace DocumentServer
{
    /// <summary>
    /// COM rozhraní třídy WiaScanner
    /// </summary>
    public interface IWiaScanner
    {
        int Brightness { get; set; }
        int ColorDepth { get; set; }
        int Contrast { get; set; }
        string Description { get; }
        WIA.Device Device { get; set; }
        WIA.Item DeviceItem { get; }
        string DeviceName { get; }
        int Dpi { get; set; }
        int Intent { get; set; }
        bool IsFeederReady { get; }
        bool IsNotSelected { get; }
        int PageFormat { get; set; }
        RectangleF ViewRect { get; set; }
        WIA.ImageFile AcquireImageDialog(string frm = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}");
        Document ScannAsImg(string title = null, string path = null);
        Document ScannToPdf(string title = null, string path = null);
        bool SelectScanner();
        bool SetupDialog();
        string ToString();
    }
}
