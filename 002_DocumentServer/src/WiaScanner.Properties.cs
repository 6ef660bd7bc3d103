using System;
using WIA;

namespace DocumentServer
{
    public partial class WiaScanner
    {
        /// <summary>
        /// Konstruktor pro COM hostitele (ProgId DocumentServer.WiaScanner), skener zatím nevybrán
        /// </summary>
        public WiaScanner() : this(null)
        {
        }
        /// <summary>
        /// Čte vlastnost položky skeneru dle PropertyID; nenajde-li ji, ponechá zadanou hodnotu (null nahradí 0)
        /// </summary>
        private bool _getprop(int id, ref object v)
        {
            try
            {
                foreach (Property prop in this.DeviceItem.Properties)
                {
                    if (prop.PropertyID == id)
                    {
                        v = Convert.ToInt32(prop.Value);
                        return true;
                    }
                }
            }
            catch { }
            if (v == null) v = 0;
            return false;
        }
        /// <summary>
        /// Nastaví vlastnost položky skeneru dle PropertyID
        /// </summary>
        private bool _setprop(int id, object v)
        {
            try
            {
                foreach (Property prop in this.DeviceItem.Properties)
                {
                    if (prop.PropertyID == id)
                    {
                        prop.Value = v;
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Převede obrázek do zadaného formátu (WIA ImageProcess, filtr Convert)
        /// </summary>
        private ImageFile _convert(ImageFile img, string frm)
        {
            if (img == null || img.FormatID == frm) return img;
            ImageProcess ip = new ImageProcess();
            ip.Filters.Add(ip.FilterInfos["Convert"].FilterID);
            ip.Filters[1].Properties["FormatID"].Value = frm;
            return ip.Apply(img);
        }
    }
}
