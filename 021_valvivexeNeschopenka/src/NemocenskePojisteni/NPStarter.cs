using valvivex.eNeschopenka.logger;

using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Reflection;

namespace valvivex.eNeschopenka.NemocenskePojisteni
{
  /// <summary>
  /// Služby nemocenského pojištění
  /// </summary>
  [Guid("00506139-BB32-4546-AFC0-767E3D37658B")]
  [ComVisible(true)]
  public class NPStarter : IDisposable
  {
    /// <summary>
    /// Minimální potřebná verze eNeschopenky v.5
    /// </summary>
    private const int c_minVersionForNP = 5;
    private const string c_ExceptionMessage = "Služby nemocenského pojištění ČSSZ nelze zavolat, protože modul eNeschopenek na VALVIVEX Serveru je příliš zastaralý.";
    private const string c_ExceptionInner = "Pro bezproblémový chod služeb nemocenského pojištění ČSSZ je požadována minimálně verze modulu v.{0}.0 eneschopenka na VALVIVEX Serveru. Aktuální verze modul eneschopenky je v.{1}.x \nPro možnost používat služby pro nemocenské pojištění ČSSZ proveďte aktualizaci VALVIVEX Serveru, která je nabízena v rámci pravidelných aktualizací Vašeho ambulantního programu.";

    /// <summary>
    /// Spuštěč modulů
    /// </summary>
    private ComStarter starter { get; set; }

    /// <summary>
    /// Vrací jestli probíhá ukončování komponenty
    /// </summary>
    public bool Disposing { get; private set; }

    /// <summary>
    /// Nový spouštěč modulů pro první použití v COM objektu
    /// </summary>
    /// <param name="comStarter">Spouštěč modulů přebíraný </param>
    public NPStarter(ComStarter comStarter)
    {
      Logger.Method();
      this.starter = comStarter;
    }

    /// <summary>
    /// Metoda pro uvolnění paměti instance COM komponenty
    /// </summary>
    public void Dispose()
    {
      // uvolnění paměti
      if (Disposing)
      {
        return;
      }
      Disposing = true;
      this.starter = null;
      Logger.Result();
    }

    private int CallFunction(CsszFunctionID functionId, string xmlTam, string xmlUser, out string xmlOutput, int dlgOwner = 0)
    {
      //kontrola jestli je verze modulu na VALVIVEX Serveru dostatečná pro volání služeb nemocenského pojištění
      using (UserXml userXml = new UserXml(xmlUser))
      {
        if (new int[] { -3, 3 }.Contains(userXml.ServerID) && ComStarter.Core.CurrentWarVersion < c_minVersionForNP)
        {
          CsszException exc = new CsszException(new Exception(c_ExceptionMessage, new Exception(string.Format(c_ExceptionInner, c_minVersionForNP, ComStarter.Core.CurrentWarVersion))), CsszErrors.VALVIVEXServerOldVersion);
          using (ExceptionWriter writer = new ExceptionWriter(exc))
          {
            xmlOutput = writer.ToXml().OuterXml;
            return exc.ErrorCode;
          }
        }
      }
      int result = -1;
      try
      {
        result = starter.CsszCaller.CallFunction(functionId, xmlTam, xmlUser, out xmlOutput, dlgOwner);
      }
      catch (Exception ex)
      {
        using (ExceptionWriter writer = new ExceptionWriter(ex))
        {
          xmlOutput = writer.ToXmlAsString();
          result = writer.ErrorCode;
        }
      }
      return result;
    }

    private int CallFunction(CsszFunctionID functionId, IStream xmlTam, IStream xmlUser, IStream xmlOutput, int dlgOwner = 0)
    {
      //kontrola jestli je verze modulu na VALVIVEX Serveru dostatečná pro volání služeb nemocenského pojištění
      UserXml userXml = new UserXml(new StreamAdaptor(xmlUser));
      if (new int[] { -3, 3 }.Contains(userXml.ServerID) && ComStarter.Core.CurrentWarVersion < c_minVersionForNP)
      {
        CsszException exc = new CsszException(new Exception(c_ExceptionMessage, new Exception(string.Format(c_ExceptionInner, c_minVersionForNP, ComStarter.Core.CurrentWarVersion))), CsszErrors.VALVIVEXServerOldVersion);
        using (ExceptionWriter writer = new ExceptionWriter(exc))
        {
          writer.ToIStream(xmlOutput);
          return exc.ErrorCode;
        }
      }
      return starter.CsszCaller.CallFunction(functionId, xmlTam, ToIStream(userXml.XmlUser.OuterXml), xmlOutput, dlgOwner);
    }

    #region Metody pro volání služeb nemocenského pojištění - XML

    /// <summary>
    /// Metoda pro příprava podání na hlášení o nemoci
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniHolXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniHolNp, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na prodloužení PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniPdpXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniPdp, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na posouzení trvání DClaim
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniPhdzdXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniPhdzd, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na předčasné ukončení PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniPtNpXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniPtNp, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na převzetí Rpdp1 z OSSZ
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniRpdp1Xml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniRpdp1, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na rozhodnutí – informace o nároku
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniRpdp2Xml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniRpdp2, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na vrácení vyúčtování PN z OSSZ
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniRpop1Xml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniRpop1, xmlTam, userXml, returnXml, 0);

    /// <summary>
    ///  Metoda pro příprava podání na rozhodnutí o vrácení/odmítnutí výplaty PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniRpop2Xml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniRpop2, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení detailu vybraného podání
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratDetailPodaniXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratDetailPodani, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení detailu pro situaci dle údajů v automatiz.evidenčním systému – plátce
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratDetailPripaduXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratDetailPripadu, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení zvolených podání (dpn) dle čísla rozhodnutí
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratPodaniDleCislaRozhodnutiXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratPodaniDleCislaRozhodnuti, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení zvolených podání (dpn) dle ICPE
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratPodaniDleIcpeXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratPodaniDleIcpe, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení zvolených podání (dpn) dle rodného čísla
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratPodaniDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratPodaniDleRc, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení neukončené nemocenské dle čísla rozhodnutí
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratNeukonceneNpDleCislaRozhodnutiXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratNeukonceneNpDleCislaRozhodnuti, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení neukončené nemocenské
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratNeukonceneNpDleRcXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratNeukonceneNpDleRc, xmlTam, userXml, returnXml, 0);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na hlášení o nemoci
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniHolXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniHolNp, xmlTam, userXml, returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na prodloužení PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniPdpXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniPdp, xmlTam, userXml, returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na posouzení trvání DClaim
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniPhdzdXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniPhdzd, xmlTam, userXml, returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na předčasné ukončení PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniPtNpXml(IStream xmlTam, IStream userXml, IStream returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniPtNp, xmlTam, userXml, returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na převzetí Rpdp1 z OSSZ
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniRpdp1Xml(IStream xmlTam, IStream userXml, IStream returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniRpdp1, xmlTam, userXml, returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na rozhodnutí – informace o nároku
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniRpdp2Xml(IStream xmlTam, IStream userXml, IStream returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniRpdp2, xmlTam, userXml, returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na vrácení vyúčtování PN z OSSZ
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniRpop1Xml(IStream xmlTam, IStream userXml, IStream returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniRpop1, xmlTam, userXml, returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na rozhodnutí o vrácení/odmítnutí výplaty PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniRpop2Xml(IStream xmlTam, IStream userXml, IStream returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniRpop2, xmlTam, userXml, returnXml);

    #endregion

    #region Metody pro volání služeb nemocenského pojištění - String

    /// <summary>
    /// Metoda pro příprava podání na hlášení o nemoci
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniHolStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniHolNp, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na prodloužení PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniPdpStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniPdp, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na posouzení trvání DClaim
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniPhdzdStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniPhdzd, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na předčasné ukončení PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniPtNpStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniPtNp, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na převzetí Rpdp1 z OSSZ
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniRpdp1Str(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniRpdp1, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na rozhodnutí – informace o nároku
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniRpdp2Str(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniRpdp2, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro příprava podání na vrácení vyúčtování PN z OSSZ
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniRpop1Str(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpPripravPodaniRpop1, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    ///  Metoda pro příprava podání na rozhodnutí o vrácení/odmítnutí výplaty PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int PripravPodaniRpop2Str(string xmlTam, string userXml, out string returnXml)
       => CallFunction(CsszFunctionID.IkreNpPripravPodaniRpop2, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení detailu vybraného podání
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratDetailPodaniStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratDetailPodani, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení detailu pro situaci dle údajů v automatiz.evidenčním systému – plátce
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratDetailPripaduStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratDetailPripadu, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení zvolených podání (dpn) dle čísla rozhodnutí
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratPodaniDleCislaRozhodnutiStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratPodaniDleCislaRozhodnuti, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení zvolených podání (dpn) dle ICPE
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratPodaniDleIcpeStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratPodaniDleIcpe, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení zvolených podání (dpn) dle rodného čísla
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratPodaniDleRcStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratPodaniDleRc, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení neukončené nemocenské dle čísla rozhodnutí
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratNeukonceneNpDleCislaRozhodnutiStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratNeukonceneNpDleCislaRozhodnuti, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro vrácení neukončené nemocenské
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    /// <returns></returns>
    [ComVisible(true)]
    public int VratNeukonceneNpDleRcStr(string xmlTam, string userXml, out string returnXml)
        => CallFunction(CsszFunctionID.IkreNpVratNeukonceneNpDleRc, xmlTam, userXml, out returnXml, 0);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na hlášení o nemoci
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniHolStr(string xmlTam, string userXml, out string returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniHolNp, xmlTam, userXml, out returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na prodloužení PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniPdpStr(string xmlTam, string userXml, out string returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniPdp, xmlTam, userXml, out returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na posouzení trvání DClaim
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniPhdzdStr(string xmlTam, string userXml, out string returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniPhdzd, xmlTam, userXml, out returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na předčasné ukončení PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniPtNpStr(string xmlTam, string userXml, out string returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniPtNp, xmlTam, userXml, out returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na převzetí Rpdp1 z OSSZ
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniRpdp1Str(string xmlTam, string userXml, out string returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniRpdp1, xmlTam, userXml, out returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na rozhodnutí – informace o nároku
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniRpdp2Str(string xmlTam, string userXml, out string returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniRpdp2, xmlTam, userXml, out returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na vrácení vyúčtování PN z OSSZ
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniRpop1Str(string xmlTam, string userXml, out string returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniRpop1, xmlTam, userXml, out returnXml);

    /// <summary>
    /// Metoda pro validaci vstupů na příprava podání na rozhodnutí o vrácení/odmítnutí výplaty PN
    /// </summary>
    /// <param name="xmlTam">Šablona pro přípravu podání</param>
    /// <param name="userXml">Instance pro volání služeb</param>
    /// <param name="returnXml">XML výstup s příslušnou informací</param>
    [ComVisible(true)]
    public void ValidatePodaniRpop2Str(string xmlTam, string userXml, out string returnXml)
        => starter.CsszCaller.ValidujDataProOdeslani(CsszFunctionID.IkreNpPripravPodaniRpop2, xmlTam, userXml, out returnXml);

    #endregion

    /// <summary>
    /// Převod XML řetězce na IStream pomocí MSXML dokumentu
    /// </summary>
    /// <param name="value">XML řetězec</param>
    /// <returns></returns>
    private IStream ToIStream(string value)
    {
      Type domType = Type.GetTypeFromProgID("Msxml2.DOMDocument.6.0");
      IStream stream = Activator.CreateInstance(domType) as IStream;
      domType.InvokeMember("loadXML", BindingFlags.InvokeMethod, null, stream, new object[] { value });
      return stream;
    }
  }
}
