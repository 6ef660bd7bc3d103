using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace Dialog.Advert2
{
  /// <summary> Server, který zajišťuje zpřístupnění prostředků banneru. </summary>
  public class ResourceServer
  {
    /// <summary> Adresář web stránky, která vysvětluje význam a obsah zobrazeného banneru.</summary>
    string webDir = string.Empty;

    private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ResourceServer).Name.ToLowerInvariant(), $"Protokoluje rozhraní {typeof(ResourceServer)}", "1");

    /// <summary> Konstruktor. </summary>
    public ResourceServer() { }

    /// <summary> Vrací otevřený obrazový zdroj určený k použití ve formě tlačítka banneru. </summary>
    /// <param name="name"> Jméno grafického souboru. </param>
    /// <returns> Otevřený obrazový zdroj typu Bitmap. </returns>
    public static Bitmap GetButtonBitmap(string name)
    {
      return GetResBitmap(name, "buttons");
    }

    /// <summary> Vrací otevřený obrazový zdroj. </summary>
    /// <param name="name"> Jméno grafického souboru. </param>
    /// <param name="type"> Skupina obrazových zdrojů. </param>
    /// <returns> Otevřený obrazový zdroj typu Bitmap. </returns>
    public static Bitmap GetResBitmap(string name, string type)
    {
      if (name == "") return null;
      if (type == "") type = "buttons";

      name = name.ToLower();     // cesty a názvy souborů jsou tu zásadně definovány malými znaky
      name = name.Split('.')[0] + ".png";// všechny resources jsou stejného typu png (nebere se ohled na uživatelem zadaný)

      Bitmap bmp = null;
      string fullName = "Dialog.Advert2.Images." + type + "." + name;
      using (Stream ms = Assembly.GetExecutingAssembly().GetManifestResourceStream(fullName))
      {
        if (ms != null)
        {
            using (Bitmap tmp = new Bitmap(ms)) bmp = new Bitmap(tmp);
        }
      }
      return bmp;
    }

    /// <summary> Vrací cestu k dočasnému adresáři a v případě, že je zadán argument file, připraví i dočasnou cestu včetně souboru file.</summary>
    /// <param name="file"> Název souboru (včetně cesty od aktuálního adresáře). </param>
    /// <returns> Dočasná cesta názvem souboru nebo bez něho podle parametru file. </returns>
    public static string GetTempPath(string file, string subdir = null)
    {
      string path = null;

      try
      {
        path = Path.GetTempPath();
      }
      catch (Exception ex)
      {
        BannerControl.WriteException("*ResourceServer.GetTempPath", ex);
      }
      if (string.IsNullOrEmpty(path))
        return "";

      // Pokud je nutno, vytvoř adresář ke zpracování // kvůli případnému zápisu

      path = string.IsNullOrEmpty(subdir) ? Path.Combine(path, "DialogAdvert2") : Path.Combine(path, "DialogAdvert2", subdir);
      if (!Directory.Exists(path))
      {
        try { Directory.CreateDirectory(path); }
        catch { return ""; }
      }

      // Pokud je zadáno jméno file
      if (!string.IsNullOrEmpty(file))
      {
        path = Path.Combine(path, file.TrimStart('\\', '/'));  // přidá jméno souboru

        // Vymaže případný starý dočasný soubor 
        if (File.Exists(path))
        {
          FileInfo fi = new FileInfo(path);
          try { fi.Delete(); }
          catch (Exception ex)
          {
            BannerControl.WriteException("*ResourceManager.GetTempPath.DeleteFile", ex);
          }
        }
      }
      return path;
    }

    /// <summary> Vrací cestu k souboru.</summary>
    /// <param name="file">Soubor.</param>
    public string GetWebPath(string file)
    {
      if (webDir == "")
      {
        if ((webDir == "") || (webDir == "."))
        {
          DirectoryInfo dir = new DirectoryInfo(".");
          webDir = dir.FullName;
          if (webDir.Contains(@"\Dialog.Advert2\BannerTestWindow\bin\"))
            webDir = @"C:\BANNER_2\";
        }

        if ((webDir != "") && (!webDir.EndsWith("\\")))
        {
          webDir += "\\";
        }
        if (webDir != "")
        {
          webDir += "webpages\\";
        }
      }
      return webDir + file.Substring(2).Replace("/", "\\");
    }

    /// <summary> Vymaže obsah dočasného adresáře.</summary>
    public static bool ClearTempPath(string path)
    {
      //---
      BannerControl.WriteLog("+ResourceServer.ClearTempPath", path);

      try
      {
        DirectoryInfo di = new DirectoryInfo(path);
        foreach (FileInfo fi in di.GetFiles()) fi.Delete();
        foreach (DirectoryInfo diu in di.GetDirectories()) diu.Delete(true);
        //---
        BannerControl.WriteLog("-ResourceServer.ClearTempPath", true);
        //---
        return true;
      }
      catch
      {
        //---
        BannerControl.WriteLog("-ResourceServer.ClearTempPath", false);
        //---
        return false;
      }
    }
  }
}
