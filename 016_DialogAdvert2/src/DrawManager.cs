/*
 * Draws a banner onto an IBannerControl from a Params object built by PrepParams, and handles
 * pressing and hovering over its buttons. PrepParams must run before Draw, SetTextXml, GetButton
 * or the mouse handlers, because they all read par. Draw picks a bitmap by the control's width
 * when several exist, then SetImage cuts it into horizontal strips, widens two of them, places
 * buttons from the right edge and writes zone texts. MouseDown, MouseOnButton and MouseUp share
 * pressedButton: it is set on press, limits hover updates to that button, and is cleared on
 * release.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

namespace Dialog.Advert2 {
	/// <summary>
	/// Slouží k manipulaci s bannerem.
	/// </summary>
	[ComVisible (false)]
	internal class DrawManager {
		/// <summary>
		/// Replaced as a whole on each PrepParams call; null until the first call.
		/// </summary>
		private Params par;
		/// <summary>
		/// Type of the button held down, empty when none; buttons are matched by Type, not by
		/// instance.
		/// </summary>
		private string pressedButton = "";

		#region -ctor-
		/// <summary>
		/// Konstruktor
		/// </summary>
		public DrawManager () {
		}
		#endregion

		#region Clear
		public void Clear (IBannerControl banner) {
			using (Graphics gr = banner.CreateGraphics ()) {
				gr.Clear (Color.Gainsboro);
			}
		}
		#endregion

		#region Draw
		public void Draw (IBannerControl banner) {
			if (TestParam (banner)) {
				if (par.BannerImageList.Count > 1) {
					par.BnImg = SelectBannerImage (banner);
				}
				// Painting errors are only logged, so a bad bitmap or layout does not stop the
				// caller.
				if (par.BnImg != null && par.BnImg.BannerBmp != null) {
					using (Graphics gr = banner.CreateGraphics ()) {
						try {
							SetImage (gr, banner.Size);
						} catch (Exception ex) {
							BannerControl.WriteException ("*DrawManager.Draw", ex);
						}
					}
				}
			}
		}
		#endregion

		#region GetButton
		public Button GetButton (string type) {
			foreach (Button bt in par.ButtonList) {
				if (bt.Type == type) return bt;
			}
			return null;
		}
		#endregion

		#region MouseDown
		public void MouseDown (IBannerControl banner, Point pos) {
			foreach (Button bt in par.ButtonList) {
				// If button areas overlap, every hit button is drawn pressed and the last one's
				// Type is kept.
				if (bt.Area.Contains (pos)) {
					pressedButton = bt.Type;
					using (Graphics gr = banner.CreateGraphics ()) {
						CreateButton (gr,bt,true);
					}
				}
			}
		}
		#endregion
		#region MouseOnButton
		public void MouseOnButton (IBannerControl banner, Point pos) {
			foreach (Button bt in par.ButtonList) {
				if (pressedButton != "") { // je stiknut ne nejakej button
					if (pressedButton != bt.Type) continue; // neni to ten co je stisknut
				}
				bool hasFocus=bt.Area.Contains (pos);
				// Redraws only when focus changes, not on every mouse move, and only when a frame
				// with a distinct focus colour would look different.
				if (bt.Focus != hasFocus) {
					bt.Focus = hasFocus;
					banner.Cursor = hasFocus ? Cursors.Hand : Cursors.Arrow;
					bool really=false;
					if ((pressedButton==bt.Type)&hasFocus) {
						really=true;
					} 
					if (bt.FrameWidth >= 1) {
						if (bt.FrameColor != bt.FocusFrameColor) {
							using (Graphics gr = banner.CreateGraphics ()) {
								CreateButton (gr, bt,really);
							}
						}
					}
				}
			}
		}
		#endregion
		#region Mouse Up

		public void MouseUp (IBannerControl banner, Point pos) {
			if (pressedButton == "") {
				return;
			}
			foreach (Button bt in par.ButtonList) {
				// Release outside the button cancels the action, but the pressed state is still
				// cleared and the button redrawn.
				if (pressedButton==bt.Type) {
					if (bt.Area.Contains (pos)) {
						banner.ButtonAction (bt);
					}
					pressedButton="";
					bt.Focus=false;
					using (Graphics gr = banner.CreateGraphics ()) {
						CreateButton (gr,bt,false);
					}
				}
			}
			banner.Cursor = Cursors.Arrow;
		}
		#endregion

		public bool PrepParams(IBannerControl banner, string defFile, IResourceServer ResSrv, TextPar textPar = null) {
			bool RegenImg;
			par = Params.CreateParams(banner, defFile, ResSrv, out RegenImg, textPar);
			return RegenImg;
		}
		public void SetTextXml(System.Xml.XmlElement xmlElement)
		{
			if (par == null)
			{
				throw new ArgumentNullException(nameof(par), "Není možné nastavit text před CreateBanner");
			}
			par.TextParameters = new TextPar(xmlElement);
		}
		public bool TestParam(IBannerControl banner) {
			return (banner.Height >= 1 && par!=null && par.BnImg!=null && par.BnImg.BannerBmp != null);
		}

		private void CreateButton (Graphics gr, Button bt) {
			CreateButton (gr,bt,false);
		}
		/// <summary>
		/// The frame is drawn by filling the whole area and then drawing the image inset by
		/// FrameWidth; pressed adds one more pixel inset. Example: area 100x30 at (0,0), frame 2
		/// gives 96x26 at (2,2); pressed gives 94x24 at (3,3).
		/// </summary>
		private void CreateButton (Graphics gr, Button bt, bool press) {
			Rectangle src=bt.Area;
			if (bt.FrameWidth > 0) {
				Color colorFrame = bt.FrameColor;
				if (bt.Focus || pressedButton!="")
					colorFrame = bt.FocusFrameColor;
				using (SolidBrush sb = new SolidBrush (colorFrame)) {
					gr.FillRectangle (sb, src);
				}
				src.X += bt.FrameWidth;
				src.Y += bt.FrameWidth;
				src.Width -= 2 * bt.FrameWidth;
				src.Height -= 2 * bt.FrameWidth;
				if (press) {
					src.X ++;
					src.Y ++;
					src.Width -= 2;
					src.Height -= 2;
				}
			}
			Rectangle dest=new Rectangle(0,0,bt.ButtonBmp.Width,bt.ButtonBmp.Height);
			gr.DrawImage(bt.ButtonBmp,src,dest,GraphicsUnit.Pixel);
		}
		/// <summary>
		/// Text coordinates are offsets inside the named zone; a value from TextParameters for the
		/// zone's Name replaces the text stored in the image.
		/// </summary>
		private void DrawZoneText (Graphics gr, Rectangle logoArea, Rectangle bannerArea, Rectangle buttoArea, BannerImageText text) {
			PointF textPos;
			switch (text.Area) {
			case "logo" :
				textPos=new PointF(logoArea.X + text.X, logoArea.Y + text.Y);
				break;
			case "banner" :
				textPos=new PointF(bannerArea.X + text.X, bannerArea.Y + text.Y);
				break;
			case "button" :
				textPos=new PointF(buttoArea.X + text.X, buttoArea.Y + text.Y);
				break;
			default:
				throw new ArgumentException(string.Format("default case for text.Area {0}", text.Area));
			}
			using (Font font = new Font (text.FontFamilyName, text.FontEmSize, text.FontStyle, GraphicsUnit.Pixel)) {
				using (SolidBrush sb = new SolidBrush (text.FontColor)) {
					var val = text.Text;
					if (par.TextParameters != null) {
						var parVal = par.TextParameters.GetTextValueForZone (text.Name);
						if (parVal != null) {
							val = parVal;
						}
					}
					gr.DrawString (val, font, sb, textPos);
				}
			}

		}
		/// <summary>
		/// vybírá nejvhodnější obrázek ve zdrojích
		/// </summary>
		/// <param name="banner">Banner control</param>
		/// <returns>vybranou zdrojovou třídu pro vykreslení banneru</returns>
		private BannerImage SelectBannerImage (IBannerControl banner) {
			// Images with MinBannerWidth below 1 get a default written back into them. Among
			// images whose minimum fits the control, the widest wins; if none fits, the narrowest
			// wins. Example: minimums 780, 1000 and 1200 with width 1100 give 1000; with width 700
			// they give 780.
			BannerImage prwBnImg=par.BnImg??par.BannerImageList[0];
			foreach (BannerImage bnImg in par.BannerImageList) {
				if (bnImg.MinBannerWidth < 1) { // default
					bnImg.MinBannerWidth = par.Magnif (780);
				}
				if (bnImg.MinBannerWidth == prwBnImg.MinBannerWidth) continue;
				if (bnImg.MinBannerWidth > banner.Width) {
					if (bnImg.MinBannerWidth < prwBnImg.MinBannerWidth) {
						prwBnImg = bnImg;
						continue;
					}
				} else {
					if (prwBnImg.MinBannerWidth > banner.Width) {
						if (bnImg.MinBannerWidth < prwBnImg.MinBannerWidth) {
							prwBnImg = bnImg;
						} else {
							continue;
						}
					}
					if (prwBnImg.MinBannerWidth <= banner.Width) {
						if (bnImg.MinBannerWidth > prwBnImg.MinBannerWidth) {
							prwBnImg = bnImg;
						} else {
							continue;
						}
					}
				}
			}
			return prwBnImg;
		}

		//vykreslení banneru
		private void SetImage (Graphics gr, Size bannerSize) {
			Rectangle src=new Rectangle(0,0,0,par.BnImg.BannerBmp.Height);
			Rectangle sdest=new Rectangle(0,0,0,bannerSize.Height);
			// Extra width beyond the minimum, split equally between the two stretch strips.
			// Example: width 1000, minimum 780 gives 110 for each.
			int stretch= bannerSize.Width-par.BnImg.MinBannerWidth;
			if (stretch < 0) stretch = 0;
			// rozdělí se mezi obě roztahovací oblasti
			stretch = stretch / 2;
			src.Width=par.BnImg.LogoDivision;
			sdest.Width=par.BnImg.LogoDivision;
			Rectangle logoArea=sdest; // oblast ve které je logo go dopsat je fialový text
			gr.DrawImage(par.BnImg.BannerBmp,sdest,src,GraphicsUnit.Pixel);
			src.X += src.Width;
			sdest.X += sdest.Width;
			src.Width = par.BnImg.LogoStretchArea;
			sdest.Width = src.Width + stretch;
			gr.DrawImage(par.BnImg.BannerBmp,sdest,src,GraphicsUnit.Pixel);
			src.X += src.Width;
			sdest.X += sdest.Width;
			// The middle strip runs from the end of the logo stretch strip up to ButtonDivision
			// and may be empty.
			src.Width=par.BnImg.ButtonDivision - src.X;
			sdest.Width=src.Width;
			Rectangle bannerArea=sdest;
			if (sdest.Width > 0) { gr.DrawImage(par.BnImg.BannerBmp,sdest,src,GraphicsUnit.Pixel);}
			src.X += src.Width;
			sdest.X += sdest.Width;
			src.Width=par.BnImg.ButtonStretchArea;
			// Also adds the gap between MinBannerWidth and the bitmap's own width, so the drawn
			// strips reach the required width. Example: bitmap 760, minimum 780 adds 20.
			sdest.Width=src.Width + stretch + (par.BnImg.MinBannerWidth - par.BnImg.BannerBmp.Width);
			gr.DrawImage(par.BnImg.BannerBmp,sdest,src,GraphicsUnit.Pixel);
			// Stays empty when the bitmap has no part right of the button stretch strip, so
			// "button" texts are then placed relative to (0,0).
			Rectangle buttonArea=new Rectangle(0,0,0,0);
			if ((par.BnImg.BannerBmp.Width - (src.X + src.Width)) > 0) {
				src.X += src.Width;
				sdest.X += sdest.Width;
				src.Width=par.BnImg.BannerBmp.Width - src.X;
				sdest.Width=src.Width;
				buttonArea=sdest;
				gr.DrawImage(par.BnImg.BannerBmp,sdest,src,GraphicsUnit.Pixel);
			}
			// přidání tlačítek - pozor vykresleni banneru muze zrusit jejich vycisteni
			if (par.ButtonList.Count > 0) {
				foreach (Button bt in par.ButtonList) {
					// XPos is measured from the right edge; with BtFloat the button moves left by
					// the stretch so it keeps its place relative to the right stretch strip.
					bt.Area.X = bannerSize.Width - bt.XPos;
					if (par.BtFloat) {
						bt.Area.X -= stretch;
					}
					CreateButton (gr, bt);
				}
			}
			foreach (BannerImageText text in par.BnImg.Texts) {
				DrawZoneText (gr,logoArea, bannerArea, buttonArea, text);
			}
		}


	}
}
