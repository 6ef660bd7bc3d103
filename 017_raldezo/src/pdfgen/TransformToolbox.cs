namespace raldezo.pdfgen {

    using System;
    using System.Text;
    using System.Xml;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Pomocný nástroj pro transformaci xml
    /// </summary>
    public class TransformToolbox {
        /// <summary>
        /// Nahradí cesty k obrázkům v elementech s atributem ImageType jejich data URL
        /// </summary>
        /// <param name="dataDoc">XML dokument s daty</param>
        public static void TransformImages(XmlDocument dataDoc) {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+raldezo.TransformToolbox.TransformImages|{DateTime.Now.ToString("o")}|{dataDoc.OuterXml}");
            XmlNodeList imageNodes = dataDoc.SelectNodes("//*[@ImageType]");

            foreach (XmlElement imageElement in imageNodes) {
                string imageType = imageElement.GetAttribute("ImageType").Trim(); // jpeg | bmp | png apod
                string imagePath = imageElement.InnerText?.Trim(); // celá cesta k existující obrázku na disku
                if (!string.IsNullOrWhiteSpace(imagePath)) {
                    string dataUrl = GenerateDataUrl(imagePath, imageType);
                    imageElement.InnerText = dataUrl;
                    imageElement.RemoveAttribute( "ImageType");
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-raldezo.TransformToolbox.TransformImages|{DateTime.Now.ToString("o")}|{dataDoc.OuterXml}");
        }

        /// <summary>
        /// Vytvoří data URL obrázku
        /// </summary>
        /// <param name="path">cesta k existující obrázku na disku</param>
        /// <param name="imageType">jpeg / bmp / png...</param>
        /// <returns>Data URL obrázku</returns>
        private static string GenerateDataUrl(string path, string imageType) {
            StringBuilder outBuilder = new StringBuilder();
            outBuilder.Append("data:image/");
            outBuilder.Append(imageType);
            outBuilder.Append(";base64,");
            string imageData = Convert.ToBase64String(File.ReadAllBytes(path));
            outBuilder.Append(imageData);
            return outBuilder.ToString();
        }

        /// <summary>
        /// Přepínač pro protokolování ad ncclogin
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(TransformToolbox).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(TransformToolbox)}", "1");

    }
}
