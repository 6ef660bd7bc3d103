using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;


namespace Dialog.Advert2
{
  /// <summary>Parametry banneru včetně cest k souborům</summary>
  internal class Params
  {
    #region Definice

    public List<BannerImage> BannerImageList = new List<BannerImage>(5);
    public List<Button> ButtonList = new List<Button>(5);

    private TextPar textParameters;

    /// <summary> BannerImage v jehož prostoru probíhá zobrazení banneru.</summary>
    private BannerImage bnImg;

    /// <summary> Barva okraje tlačítka bez focusu. </summary>
    private Color buttonFrameColor = Color.Lavender;

    /// <summary> Šířka okraje tlačítka bez focusu. </summary>
    private int buttonFrameWidth = 5;

    // Informace o firmě (doménové jméno), která banner dodala.
    private string company = "";

    /// <summary> Příznak plovoucího tlačítka </summary>
    private bool btFloat;

    /// <summary> Barva okraje tlačítka s focusem. </summary>
    private Color focusButtonFrameColor = Color.LightSteelBlue;

    /// <summary> Informace, o kolik násobně je třeba zvětšit bannerové součásti pro zobrazení v plné velikosti monitoru.
    /// Použité bannerové grafiky jsou vytvořeny pro výšku banneru 60 pixelů.
    /// V případě, že je banner vyšší, je nutné ze součástí důsledně vytvořit větší kopie. </summary>
    private float magnify = 1.0f;

    #endregion

    #region Konstruktor

    /// <summary> Konstruktor. Přečte parametry banneru z definičního XML dokumentu. </summary>
    /// <param name="defDok"> Definiční dokument banneru. </param>
    /// <param name="textPar"> Texty parametrů. </param>
    public Params(XmlDocument defDok, TextPar textPar)
    {
      textParameters = textPar;
      if (defDok == null) return;

      XmlElement el = (XmlElement)defDok.SelectSingleNode("banner");
      if (el == null) return;

      Company = el.GetAttribute("company");
      foreach (XmlElement bnEl in el.SelectNodes("bannerImage"))
      {
        BannerImage bn = new BannerImage(bnEl);
        BannerImageList.Add(bn);
      }

      el = (XmlElement)el.SelectSingleNode("buttons");
      if (el != null)
      {
        ButtonFrameWidth = GetIntFromXml(el, "frameWidth", 3);
        ButtonFrameColor = GetColorFromXml(el, "frameColor", Color.Lavender);
        FocusButtonFrameColor = GetColorFromXml(el, "focusFrameColor", Color.LightSteelBlue);
        foreach (XmlElement btEl in el.SelectNodes("button"))
        {
          Button bt = new Button(btEl);
          ButtonList.Add(bt);
        }
      }
    }

    #endregion

    #region Zpřístupnění vlastností

    /// <summary> BannerImage v jehož prostoru probíhá zobrazení banneru.</summary>
    public BannerImage BnImg
    {
      get { return bnImg; }
      set { bnImg = value; }
    }

    public bool BtFloat
    {
      get
      {
        return btFloat;
      }
    }

    /// <summary> Barva okraje tlačítka bez focusu. </summary> 
    public Color ButtonFrameColor
    {
      get { return buttonFrameColor; }
      set { buttonFrameColor = value; }
    }

    /// <summary> Šířka okraje tlačítka bez focusu. </summary> 
    public int ButtonFrameWidth
    {
      get { return buttonFrameWidth; }
      set { buttonFrameWidth = value; }
    }

    /// <summary> Informace o firmě (doménové jméno), která banner dodala. </summary>
    public string Company
    {
      get { return company; }
      set { company = value.ToUpper(); }
    }

    /// <summary> Barva okraje tlačítka s focusem. </summary> 
    public Color FocusButtonFrameColor
    {
      get { return focusButtonFrameColor; }
      set { focusButtonFrameColor = value; }
    }

    
    /// <summary> Informace, o kolik násobně je třeba zvětšit bannerové součásti pro zobrazení v plné velikosti monitoru.
    /// Použité bannerové grafiky jsou vytvořeny pro výšku banneru 60 pixelů.
    /// V případě, že je banner vyšší, je nutné ze součástí důsledně vytvořit větší kopie. </summary> 
    public float Magnify
    {
      get { return magnify; }
      set { magnify = value; }
    }

    /// <summary> Texty parametrů. </summary>
    public TextPar TextParameters
    {
      get { return textParameters; }
      set { textParameters = value; }
    }

    #endregion

    #region Metody

    /// <summary> Pomocná metoda pro kontrolu argumentu barvy (drží v meze 0-255). </summary>
    /// <param name="arg"> Hodnota argumentu. </param>
    /// <returns> Upravená hodnota argumentu. </returns>
    public static int CheckColorArgument(int arg)
    {
      if (arg < 0)
        return 0;
      if (arg > 255)
        return 255;
      return arg;
    }

    /// <summary> Zkonstruuje parametry banneru vyčtené z XML definičních souborů. </summary>
    /// <param name="banner">Parent banneru.</param>
    /// <returns> Zkonstruovaný objekt; parOk udává, zda byla příprava parametrů úspěšná. </returns> 
    public static Params CreateParams(IBannerControl banner, string defFile, IResourceServer ResSrv, out bool parOk, TextPar textPar)
    {
      Params par = new Params(ResSrv.GetDefFile(defFile), textPar);
      if (banner.Height > 60) par.Magnify = banner.Height / 60F;
      parOk = par.PrepParams(ResSrv);
      return par;
    }

    /// <summary> Přečte z atributu atribName elementu e hodnotu true nebo false. </summary>
    /// <param name="e">Element.</param>
    /// <param name="atribName">Jméno atributu.</param>
    /// <param name="defVal">Implicitní hodnota.</param>
    /// <returns>Přečtená hodnota nebo implicitní hodnota, pokud čtení selže.</returns> 
    public static bool GetBoolFromXml(XmlElement e, string atribName, bool defVal)
    {
      string v = e.GetAttribute(atribName);
      if (v.Equals("1")) return true;
      if (v.Equals("0")) return false;
      return defVal;
    }

    /// <summary> Zkonstruuje barvu z řetězce val, buď ze složek RGB, nebo z názvu barvy.
    /// Nelze-li argument val vzít do úvahy, vrací hodnotu dodanou v argumentu def.</summary>
    /// <param name="val">Definiční řetězec ve tvaru "190,169,88" nebo název barvy "Red".</param>
    /// <param name="def">Implicitní barva.</param>
    /// <returns>Zkonstruovaná barva nebo implicitní barva, pokud přečtení selže.</returns>
    public static Color GetColor(string val, Color def)
    {
      Color c = def;
      if (val == "") return c;

      if (val.IndexOf(',') > -1) // RGB
        try { 
            char[] sep = {',', ';', ':'};
            string[] rgb = val.Split(sep, 3);
            int arg1 = CheckColorArgument(Convert.ToInt32(rgb[0]));
            int arg2 = CheckColorArgument(Convert.ToInt32(rgb[1]));
            int arg3 = CheckColorArgument(Convert.ToInt32(rgb[2]));
            c = Color.FromArgb(arg1, arg2, arg3);
        } catch { }
      else
        try
        {
          c = Color.FromName(val);
          if (c.R == 0 && c.G == 0 && c.B == 0 && val != "Black") c = def;
        }
        catch { c = def; }

      return c;
    }

    /// <summary> Přečte z atributu atribName elementu xml hodnotu v xml uloženou v podobně "190,169,88" nebo "Red".
    /// Pokud e neobsahuje požadovaný atribut, nebo nelze-li zkontrolovat, převezme a vrací jako barvu argument defVal.</summary>
    /// <param name="e">Element.</param>
    /// <param name="atribName">Jméno atributu.</param>
    /// <param name="defVal">Implicitní hodnota.</param>
    /// <returns>Přečtená hodnota nebo implicitní hodnota, pokud čtení selže.</returns>
    public static Color GetColorFromXml(XmlElement e, string atribName, Color defVal)
    {
      return GetColor(e.GetAttribute(atribName), defVal);
    }

    /// <summary> Vrací barvu o 50% světlejší. </summary>
    /// <param name="col"> Původní barva </param>
    /// <returns> Světlejší barva </returns>
    public static Color GetColorLihgter(Color col)
    {
      return GetColorLihgter(col, 50);
    }

    /// <summary> Vrací barvu světlejší (tmavší) o zadané procento. </summary>
    /// <param name="col"> Původní barva. </param>
    /// <param name="perc"> O kolik procent se má barva změnit. Pro záporné hodnoty je barva tmavší. 
    /// Pro nuku je barva stejná. Pro kladné je světlejší. </param>
    /// <returns> Barva světlejší (tmavší). </returns>
    public static Color GetColorLihgter(Color col, int perc)
    {
      // Pro nulu vrací barvu beze změny
      if (perc == 0) return col;

      byte a = col.A;
      int r = col.R, g = col.G, b = col.B;

      if (perc > 0)
      { // světlejší
        r += (255 - r) * perc / 100;
        g += (255 - g) * perc / 100;
        b += (255 - b) * perc / 100;
      }
      else
      { // tmavší
        perc *= -1;
        r -= r * perc / 100;
        g -= g * perc / 100;
        b -= b * perc / 100;
      }

      r = CheckColorArgument(r);
      g = CheckColorArgument(g);
      b = CheckColorArgument(b);

      return Color.FromArgb(a, r, g, b);
    }

    /// <summary> Přečte z atributu atribName elementu e hodnotu double.</summary>
    /// <param name="e">Element.</param>
    /// <param name="atribName">Jméno atributu.</param>
    /// <param name="defVal">Implicitní hodnota.</param>
    /// <returns>Přečtená hodnota nebo implicitní hodnota, pokud čtení selže.</returns> 
    public static double GetDblFromXml(XmlElement e, string atribName, double defVal)
    {
      string atrib = e.GetAttribute(atribName);
      double v = defVal;
      if (atrib != "") try { v = XmlConvert.ToDouble(atrib); } catch { v = defVal; }
      return v;
    }

    /// <summary> Přečte z atributu atribName elementu e hodnotu int.</summary>
    /// <param name="e">Element.</param>
    /// <param name="atribName">Jméno atributu.</param>
    /// <param name="defVal">Implicitní hodnota.</param>
    /// <returns>Přečtená hodnota nebo implicitní hodnota, pokud čtení selže.</returns> 
    public static int GetIntFromXml(XmlElement e, string atribName, int defVal)
    {
      string atrib = e.GetAttribute(atribName);
      int v = defVal;
      if (atrib != "") try { v = XmlConvert.ToInt16(atrib); }
        catch { v = defVal; }
      return v;
    }

    /// <summary> Vrátí hodnotu val vynásobenou koeficientem Magnify.</summary>
    /// <param name="val">Hodnota.</param>
    /// <returns>Vynásobená hodnota.</returns> 
    public int Magnif(int val)
    {
      return (int)(val * Magnify);
    }

    /// <summary> Připraví parametry banneru k použití. </summary>
    /// <param name="resSrv"> Server zdrojů. </param>
    /// <returns> True v případě úspěchu, jinak false. </returns>
    public bool PrepParams(IResourceServer resSrv)
    {

      // BANNERY
      if (BannerImageList.Count == 0) return false;

      // Načtení bitmap pro jednotlivé bannery a případné zvětšení
      foreach (BannerImage bn in BannerImageList)
      {
        if (bn.BannerBmp != null)
        {
          bn.BannerBmp.Dispose();
        }
        bn.BannerBmp = resSrv.GetBitmap(bn.ImageName);
        if (bn.BannerBmp == null) return false;
        // Šířka oblasti tlačítek je v banneru zatím nedefinována
        if (bn.ButtonDivision < 0)
        {
          bn.ButtonDivision = bn.BannerBmp.Width - 2;
          foreach (Button bt in ButtonList) bn.ButtonDivision -= bt.Space + bt.Width;
        }
        // Šířka tlačítek je definována vzhledem ke konci bannerové grafiky
        if (bn.ButtonDivision < 380) bn.ButtonDivision = bn.BannerBmp.Width - bn.ButtonDivision - 1;
        // Šířka tlačítek v banneru musí být vždy menší než šířka bannerové grafiky - přednastaveno je 2
        if ((bn.BannerBmp.Width - bn.ButtonDivision) < 2) bn.ButtonDivision = bn.BannerBmp.Width - 2;
        // Bitmapa je zvětšena ao Magnify koeficient je > 1
        if (Magnify > 1.0)
        {
          Size newSize = new Size(Magnif(bn.BannerBmp.Width), Magnif(bn.BannerBmp.Height));
          Bitmap origBmp = bn.BannerBmp;
          bn.BannerBmp = new Bitmap(origBmp, newSize);
          origBmp.Dispose();
          if (bn.ButtonDivision > 1) bn.ButtonDivision = Magnif(bn.ButtonDivision);
          if (bn.ButtonStretchArea > 1) bn.ButtonStretchArea = Magnif(bn.ButtonStretchArea);
          if (bn.LogoDivision > 1) bn.LogoDivision = Magnif(bn.LogoDivision);
          if (bn.LogoStretchArea > 1) bn.LogoStretchArea = Magnif(bn.LogoStretchArea);
          if (bn.MinBannerWidth > 1) bn.MinBannerWidth = Magnif(bn.MinBannerWidth);
        }
      }

      // Příprava bannerové oblasti pro zobrazení banneru 
      // aktuálně ve formuláři je připravena pouze první definovaná oblast banneru
      BnImg = BannerImageList[0];
      if (BnImg.ButtonDivision == 0) btFloat = true;

      // BUTTONY
      Rectangle ra = new Rectangle();
      int bWidth = 0;
      bool delRect = false;

      // Najde pro všechny tlačítka příslušné bitmapy resp. je vytvoří (podle požadavku)
      // a nastaví rozložení do oblasti tlačítek
      foreach (Button bt in ButtonList)
      {
        if (bt.ButtonBmp != null)
        {
          bt.ButtonBmp.Dispose();
          bt.ButtonBmp = null;
        }
        if (bt.Width == 0) bt.ButtonBmp = ResourceServer.GetButtonBitmap(bt.Type);
        // Převezme z defaultních hodnot nepřipravené parametry tlačítek
        if (bt.FrameWidth < 0) bt.FrameWidth = ButtonFrameWidth;
        if (bt.FrameColor == Color.Empty) bt.FrameColor = ButtonFrameColor;
        if (bt.FocusFrameColor == Color.Empty) bt.FocusFrameColor = FocusButtonFrameColor;
        if (bt.Width == 0) bt.Width = 36 + 2 * bt.FrameWidth;
        if (bt.Height == 0) bt.Height = 36 + 2 * bt.FrameWidth;
        // Vypočítá pozici od pravé strany banneru
        bWidth += bt.Space + bt.Width;
        bt.XPos = bWidth;
        // Zvětšení podle koeficientu Magnify
        if (magnify > 1.0)
        {
          bt.XPos = Magnif(bt.XPos);
          bt.Height = Magnif(bt.Height);
          bt.Width = Magnif(bt.Width);
        }
        // Nastaví oblast tlačítka do banneru
        bt.Area = new Rectangle(BnImg.BannerBmp.Width - bt.XPos, (BnImg.BannerBmp.Height - bt.Height) / 2, bt.Width, bt.Height);

        // Ořez bitmapy
        if (bt.ButtonBmp == null)
        {
          ra = bt.Area;
          ra.X += bt.FrameWidth;
          ra.Y += bt.FrameWidth;
          ra.Width -= 2 * bt.FrameWidth;
          ra.Height -= 2 * bt.FrameWidth;
          bt.ButtonBmp = BnImg.BannerBmp.Clone(ra, PixelFormat.Undefined);
          delRect = true;
        }
      }

      // Oořezání použitých tlačítek z banneru
      if (delRect)
      {
        ra = new Rectangle(0, 0, BnImg.BannerBmp.Width - Magnif(bWidth), BnImg.BannerBmp.Height);
        Bitmap fullBmp = BnImg.BannerBmp;
        BnImg.BannerBmp = fullBmp.Clone(ra, PixelFormat.Undefined);
        fullBmp.Dispose();
      }

      // Kontrola přípravy banneru a tlačítek
      // Šířka oblasti tlačítek nesmí být větší než šířka grafiky banneru - nastaví se šířka na 2
      if (BnImg.ButtonDivision > (BnImg.BannerBmp.Width - 2)) BnImg.ButtonDivision = BnImg.BannerBmp.Width - 2;

      return true;
    }
    #endregion
  }
}
