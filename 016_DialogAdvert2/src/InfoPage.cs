using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;


namespace Dialog.Advert2
{
  /// <summary>Zapouzdřuje práci s web stránkou.</summary>
  internal class InfoPage
  {
    #region Definice

    /// <summary> Výška okna, ve kterém se zobrazuje information page v pixelech. </summary> 
    private int docViewHeight = 550;

    /// <summary> Index vodorovné pozice levého horního rohu okna, ve kterém se zobrazuje information page v pixelech vztaženo k pracovní ploše monitoru.
    /// Levý roh má souřadnici 0. </summary> 
    private int docViewPosX = 20;

    /// <summary> Svislá pozice levého horního rohu okna, ve kterém se zobrazuje information page v pixelech vztaženo k pracovní ploše monitoru.
    /// Horní roh má souřadnici 0. </summary> 
    private int docViewPosY = 20;

    /// <summary> Šířka okna, ve kterém se zobrazuje information page v pixelech. </summary> 
    private int docViewWidth = 780;

    private bool externalBrowser;

    #endregion

    #region Zpřístupnění vlastností

    /// <summary> Výška okna, ve kterém se zobrazuje information page v pixelech (nejméně 100). </summary>
    public int DocViewHeight
    {
      get
      {
        return docViewHeight;
      }
      set
      {
        if (value < 100) value = 100;
        docViewHeight = value;
      }
    }

    /// <summary> Index vodorovné pozice levého horního rohu okna, ve kterém se zobrazuje information page v pixelech vztaženo k pracovní ploše monitoru.
    /// Levý roh má souřadnici 0. </summary>
    public int DocViewPosX
    {
      get
      {
        return docViewPosX;
      }
      set
      {
        if (value < 0) value = 0;
        docViewPosX = value;
      }
    }

    /// <summary> Svislá pozice levého horního rohu okna, ve kterém se zobrazuje information page v pixelech vztaženo k pracovní ploše monitoru.
    /// Horní roh má souřadnici 0. </summary>
    public int DocViewPosY
    {
      get
      {
        return docViewPosY;
      }
      set
      {
        if (value < 0) value = 0;
        docViewPosY = value;
      }
    }

    /// <summary> Šířka okna, ve kterém se zobrazuje information page v pixelech (nejméně 100). </summary>
    public int DocViewWidth
    {
      get
      {
        return docViewWidth;
      }
      set
      {
        if (value < 100) value = 100;
        docViewWidth = value;
      }
    }

    /// <summary> Příznak zobrazení v externím browseru. </summary>
    public bool ExternalBrowser
    {
      get
      {
        return externalBrowser;
      }
      set
      {
        externalBrowser = value;
      }
    }

    #endregion

    #region Metody

    /// <summary> Zobrazí stránku. </summary>
    /// <param name="file"> Bud URL nebo Jméno souboru. </param>
    public void Show(string file)
    {
      // Zda se má otevřít v externím browseru
      bool ext = externalBrowser;
      // pokud je tam "webpages", je to web
      if (!ext && file.Contains("webpages")) ext = true;

      // Otevřít v externím browseru (včetně web stránek z instalačního adresáře)
      if (ext)
      {
        Process p = new Process();
        p.StartInfo.FileName = file;
        p.StartInfo.UseShellExecute = true;
        try { p.Start(); }
        catch { }
      }

      else
      {
        using (DocumentViewer wv = new DocumentViewer(file))
        {
          wv.ShowDialog();
          new FileInfo(file).Delete();
        }
      }
    }
    #endregion
  }
}
