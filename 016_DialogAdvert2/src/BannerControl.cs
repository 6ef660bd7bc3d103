/*
 * A COM-hosted Windows Forms control that shows an advertising banner. The host calls
 * CreateBanner, which picks or creates the resource server, stores the definition name and extra
 * parameter, and hands them to DrawManager. Painting and mouse input are then delegated to that
 * drawer while TestParam reports a prepared banner. A pressed button ends in ButtonAction, which
 * tries to show the attachment through InfoPage and otherwise raises ButtonClick with a
 * pipe-separated string. defFile, otherPar and resSrv are shared by these paths, so CreateBanner
 * must run before any button is pressed.
 */
#define TRACE
using Dialog.Goblin;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Xml;

namespace Dialog.Advert2
{
    [ComVisible(true)]
    [Guid("F864024C-5511-4D46-B533-6E8A504F3E60")]
    [ComSourceInterfaces("Dialog.Advert2.IAdvert2ControlEvents")] // zdroj události
    [ClassInterface(ClassInterfaceType.None)]
    public class BannerControl : UserControl, IAdvert2Control, IBannerControl
    {
        /// <summary>
        /// Trace switch named after the lowercased type name and enabled by the default value "1"
        /// unless the application configuration overrides it. It gates WriteLog only.
        /// </summary>
        internal static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(BannerControl).Name.ToLowerInvariant(),
                                                                $"Protokoluje rozhraní {typeof(BannerControl)}", "1");

        private System.ComponentModel.IContainer components;

        public BannerControl()
        {
            WriteLog("+BannerControl()");
            InitializeComponent();
            // docViewer, drawer and resSrvUtil are created once per control and reused across
            // banners; resSrv stays null until CreateBanner runs.
            docViewer = new InfoPage();
            drawer = new DrawManager();
            resSrvUtil = new ResourceServer();
        }

        int IBannerControl.Height => Height;

        int IBannerControl.Width => Width;

        System.Drawing.Size IBannerControl.Size => Size;

        /// <summary>
        /// Raised with "type|defFile|returnValue|otherPar" when a button request is handed to the
        /// host.
        /// </summary>
        public event EventClickCallback ButtonClick;

        private string defFile { get; set; } = "";

        private InfoPage docViewer { get; set; }

        private DrawManager drawer { get; set; }

        private string otherPar { get; set; } = "";

        private ResourceServer resSrvUtil { get; set; }

        /// <summary>
        /// Button types, in upper case, for which an attachment may be shown inside the control;
        /// callers upper-case the incoming type before comparing.
        /// </summary>
        private string[] buttonsType = { "SPC", "PIL", "DINFO", "SPEC", "SPEC2" };

        /// <summary>
        /// Read only when CreateBanner creates a new DbResServer, so a change takes effect the next
        /// time one is created.
        /// </summary>
        public string AdvertDbFolder { get; set; } = string.Empty;

        private IResourceServer resSrv { get; set; }

        /// <summary>
        /// Static, so it governs every instance: when true, CreateBanner logs exceptions and
        /// swallows them instead of rethrowing.
        /// </summary>
        public static bool AutoShowException { get; set; } = true;

        /// <summary>
        /// In offline mode a shown attachment counts as handled, and PushButton never raises
        /// ButtonClick.
        /// </summary>
        public bool OfflineMode { get; set; } = true;

        public void ButtonAction(Button bt)
        {
            ButtonAction(bt, true);
        }

        /// <summary>
        /// The return value is shown internally only for a listed type with a non-empty value that
        /// is not an absolute URI, so web links are left to the host. resSrv must already be set by
        /// CreateBanner.
        /// </summary>
        public void ButtonAction(Button bt, bool message)
        {
            bool readed = false;
            string rval = bt.ReturnValue;
            string bttype = bt.Type.ToUpper();
            WriteLog("+ButtonAction", $"{bttype}|{message}");
            if ((bt != null)
                && ((bt.ReturnValue) != "")
                && buttonsType.Contains(bttype)
                && !Uri.TryCreate(bt.ReturnValue, UriKind.Absolute, out Uri test))
            {
                //toto je pokus o interni zobrazeni priloh

                string fileName = resSrv.PrepInfoFile(bt.ReturnValue, resSrvUtil);

                if (!string.IsNullOrEmpty(fileName))
                {
                    WriteLog("ButtonAction", "Show:" + fileName);

                    docViewer.Show(fileName);

                    // After a successful show the return value is blanked. If the host is still
                    // notified, it receives for example "PIL|banner.def||" instead of the
                    // attachment key.
                    rval = string.Empty;

                    // Only in offline mode is the request treated as handled; online, the host is
                    // told about the click as well.
                    readed = OfflineMode;
                }
            }

            // With message false the event is suppressed even when nothing was shown.
            if (!readed & message)
            {
                //pozadavek se nepodarilo zpracovat interne, takze dam vedet co kde. Nejspise se jedna
                //o spusteni globalniho programu nebo uzaveru pro ziskani informaci o firme

                string s = bt.Type + "|" + defFile + "|" + rval + "|" + otherPar;

                WriteLog("ButtonAction", "ButtonClick:" + s);
                if (ButtonClick != null)
                {
                    ButtonClick(s);
                }
            }
            WriteLog("-ButtonAction");
        }

        /// <summary>
        /// Přidaná metoda, která zobrazí banner inzerce podle DEF souboru
        /// </summary>
        [ComVisible(false)]
        public void CreateBanner(string defFile)
        {
            CreateBanner(defFile, "", null);
        }

        /// <summary>
        /// Metoda zajisťuje vykreslení banneru inzerce
        /// </summary>
        public void CreateBanner(string defFile, string otherPar = "", IStream textDefinition = null)
        {
            // A null otherPar from COM becomes an empty string before it is stored.
            if (otherPar == null)
            {
                otherPar = "";
            }
            XmlElement textDefinitionEl = null;
            if (textDefinition != null)
            {
                // The XML is parsed outside the try below, so a malformed text definition throws
                // to the caller whatever AutoShowException says.
                using (StreamAdaptor adaptor = new StreamAdaptor(textDefinition))
                {
                    // XmlResolver is null, so external entities and DTDs referenced by the
                    // document are not fetched.
                    XmlDocument textDefinitionDocument = new XmlDocument() { XmlResolver = null };
                    textDefinitionDocument.Load(adaptor);
                    textDefinitionEl = textDefinitionDocument.DocumentElement;
                }

            }
            try
            {
                // With AutoShowException true, errors are only logged; otherwise they are logged
                // and rethrown with the original stack.
                CreateBanner(defFile, null, otherPar, textDefinitionEl);
            }
            catch (Exception exc) when (AutoShowException)
            {
                WriteLog("*CreateBanner", exc);
            }
            catch (Exception exc)
            {
                WriteLog("*CreateBanner", exc);
                throw;
            }
        }

        /// <summary>
        /// Metoda zajisťuje vykreslení banneru inzerce
        /// </summary>
        /// <param name="resSrvA">Externí zdroj dat; pokud je null, použije se DbResServer</param>
        [ComVisible(false)]
        public void CreateBanner(string defFile, IResourceServer resSrvA, string otherPar, XmlElement textDefinitionEl = null)
        {
            WriteLog("CreateBanner", $"defFile:{defFile}, bool extRes: {resSrvA}, string otherPar: {otherPar}, "
                +$"XmlElement textDefinitionEl: {(textDefinitionEl != null ? textDefinitionEl.OuterXml : null)}");

            // Without a text definition, tpar stays null and is passed to PrepParams as null.
            TextPar tpar = textDefinitionEl == null ? null : new TextPar(textDefinitionEl);
                        

            // The name is stored and passed on in lower case, so "Banner.DEF" and "banner.def"
            // become the same input.
            defFile = defFile.ToLower();

            // The previous name decides below whether the drawer must clear an earlier banner. It
            // starts as "", so the first call skips Clear.
            string olddef = this.defFile;
            this.defFile = defFile;
            this.otherPar = otherPar;

            // Server selection works as follows. A supplied server always replaces the current
            // one, which is disposed first. With none supplied, a current DbResServer is kept. Any
            // other kind is disposed and replaced by a new DbResServer built from AdvertDbFolder,
            // or from an empty folder when that is unset.
            if ((resSrv != null) && (resSrvA != null))
            {
                //znovu se musi zajistit napojeni na advert.db3, protoze se mohl zmenit
                //zakladni adresar, podle ktereho se drive advert.db3 napojil
                //same se o to postara OpenAdvert, pokud vrati null, znamena to, ze ma byt banner inzerce
                //zakryt
                resSrv.Dispose();
                resSrv = null;
            }
            else if ((resSrv != null) && !(resSrv is DbResServer) && (resSrvA == null))
            {
                //malo to vypadat na to, ze se bude zadavat DEF file
                resSrv.Dispose();
                resSrv = null;
            }
            if ((resSrvA == null) && (resSrv == null))
            {
                resSrvA = string.IsNullOrEmpty(AdvertDbFolder)
                    ? new DbResServer("", "")
                    : new DbResServer(AdvertDbFolder, "");
            }
            if (resSrvA != null)
            {
                resSrv = resSrvA;
            }


            if (olddef != "")
            {
                drawer.Clear(this);
            }

            // The control is invalidated only when PrepParams succeeds.
            if (drawer.PrepParams(this, defFile, resSrv, tpar))
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Passes a new text definition to the drawer without changing the definition name or the
        /// resource server. Parse errors reach the caller.
        /// </summary>
        public void DrawText(IStream textDefinition)
        {
            using (StreamAdaptor adaptor = new StreamAdaptor(textDefinition))
            {
                XmlDocument textDefinitionDocument = new XmlDocument() { XmlResolver = null };
                textDefinitionDocument.Load(adaptor);
                drawer.SetTextXml(textDefinitionDocument.DocumentElement);
                Invalidate();
            }

        }
        /// <summary>
        /// Returns "defFile|otherPar", for example "banner.def|abc", with the definition name
        /// already lowercased.
        /// </summary>
        public string GetParams()
        {
            return defFile + "|" + otherPar;
        }

        /// <summary>
        /// Lets the host trigger a button by its type. Unknown types and types the drawer has no
        /// button for are ignored, and the host is notified only when the control is not offline.
        /// </summary>
        public void PushButton(string buttonType)
        {
            if (buttonsType.Contains(buttonType.ToUpper()))
            {
                Button bt = drawer.GetButton(buttonType);
                if (bt != null)
                {
                    ButtonAction(bt, !OfflineMode);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Without a prepared banner, mouse events are dropped entirely, including the base
            // handler that raises the public MouseDown event.
            if (drawer.TestParam(this))
            {
                base.OnMouseDown(e);
                drawer.MouseDown(this, e.Location);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (drawer.TestParam(this))
            {
                base.OnMouseMove(e);
                drawer.MouseOnButton(this, e.Location);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (drawer.TestParam(this))
            {
                base.OnMouseUp(e);
                drawer.MouseUp(this, e.Location);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            drawer.Draw(this);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The standard background is painted only while no banner is prepared.
            if (!drawer.TestParam(this))
            {
                base.OnPaintBackground(e);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A resize repaints the whole control, so the banner is drawn again at the new size.
            Invalidate();
        }

        public static void WriteLog(string ident, object message = null)
        {
            // Writes only when the switch is enabled; the timestamp uses the round-trip "o"
            // format.
            Trace.WriteLineIf(ssIntf.Enabled, $"[Dialog.Advert2]|{DateTime.Now:o}|{ident.ToString()}|{message}");
        }

        public static void WriteException(string ident, Exception exc = null)
        {
            // Unlike WriteLog, this ignores the trace switch and records only the exception
            // message and the inner exception's message.
            Trace.WriteLine($"[Dialog.Advert2|{DateTime.Now:o}|{ident}|{exc?.Message}|{exc?.InnerException?.Message}");
        }

        /// <summary>
        /// A call is made to the base class in case
        /// any call overrides currently exist.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            // The resource server is disposed last, after the base control, whatever the disposing
            // flag.
            if (resSrv != null)
            {
                resSrv.Dispose();
            }
        }

        /// <summary>
        /// Sets a transparent background and a default size of 780 by 60 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BannerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "BannerControl";
            this.Size = new System.Drawing.Size(780, 60);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// These explicit interface members forward to the Control methods, so callers holding only
        /// the interface can reach them.
        /// </summary>
        void IAdvert2Control.Hide()
        {
            this.Hide();
        }

        void IAdvert2Control.Show()
        {
            this.Show();
        }

        Graphics IBannerControl.CreateGraphics()
        {
            return this.CreateGraphics();
        }
    }
}
