using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Dialog.Advert2;
using DORRILIN;
using BlobManipulator = Dialog.Advert2.BlobManipulator;
using Xunit;

// WinForms, the temp folder and the process's environment are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DialogAdvert2.Tests
{
    // An advert.db3 made through the part's own database chain (DbTools → msqlcnet → msqlclio → msqlsrvo):
    // table files(fileKey, data), a definition and an attachment BZip2-compressed, the banner image as PNG.
    public sealed class AdvertDb : IDisposable
    {
        // The banner 780x60 with three 42x42 buttons at its right edge (SPC rightmost, then PIL, WEB).
        public const string Definition = @"<banner company='acme'>
  <bannerImage imageName='acme_banner' logoDivision='120' logoStretchArea='20' minBannerWidth='780'>
    <text area='banner' name='headline' fontColor='Navy' fontEmSize='20' x='10' y='18'>Default headline</text>
  </bannerImage>
  <buttons frameWidth='3'>
    <button type='SPC' returnValue='leaflet.htm' />
    <button type='PIL' returnValue='https://www.example.org/pil' />
    <button type='WEB' returnValue='order' />
    <button type='DINFO' returnValue='./info/page.htm' />
  </buttons>
</banner>";

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "advert2-" + Guid.NewGuid().ToString("N"));

        public AdvertDb()
        {
            Directory.CreateDirectory(Folder);
            string url = "file://" + Folder + "/";
            using (ISqlClient sql = DbTools.CreateDb())
            {
                sql.CreateDatabase("advert.db3", url, "");
                sql.Attach("advert.db3", url);
                sql.CreateTable("advert.db3", "files", "fileKey TEXT PRIMARY KEY, data BLOB");
                Put(sql, "acme_banner.xml", BlobManipulator.Compress(Encoding.UTF8.GetBytes(Definition)));
                Put(sql, "other_promo.xml", BlobManipulator.Compress(Encoding.UTF8.GetBytes(Definition.Replace("acme", "other"))));
                Put(sql, "acme_acme_banner.png", Png());
                Put(sql, "acme_leaflet.htm", BlobManipulator.Compress(Encoding.UTF8.GetBytes("<html><body><h1 id='title'>Leaflet</h1></body></html>")));
            }
        }

        static void Put(ISqlClient sql, string key, byte[] data)
        {
            sql.Set("advert.db3", "files", new[] { "fileKey", "data" }, new object[] { key, data });
        }

        static byte[] Png()
        {
            using (var bmp = new Bitmap(780, 60))
            using (var g = Graphics.FromImage(bmp))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.LightBlue);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
