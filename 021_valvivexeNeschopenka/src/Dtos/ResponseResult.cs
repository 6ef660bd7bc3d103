using System;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Dtos
{
  [ComVisible(false)]
  public class ResponseResult
  {
    /// <summary>
    /// Výsledek volání služby
    /// </summary>
    public CsszResponseStatus Status { get; private set; }

    protected string StatusAsString { get => this.Status.ToString(); set { try { this.Status = (CsszResponseStatus)System.Enum.Parse(typeof(CsszResponseStatus), value.ToUpper()); } catch { this.Status = CsszResponseStatus.NONE; } } }
    /// <summary>
    /// Výsledek vrácený z aplikační vrstvy
    /// </summary>
    public CsszResponseStatus AplikacniStatus { get; protected set; }
    protected string AplikacniStatusAsString { get => this.AplikacniStatus.ToString(); set { try { this.AplikacniStatus = (CsszResponseStatus)System.Enum.Parse(typeof(CsszResponseStatus), value.ToUpper()); } catch { this.AplikacniStatus = CsszResponseStatus.NONE; } } }
    /// <summary>
    /// ID podání v protokolové knize
    /// </summary>
    public int IdProtokolu { get; set; }
    /// <summary>
    /// Status služby
    /// </summary>
    public string HttpStatusCsszState { get; set; } = "";
    /// <summary>
    /// Status HTTP volání, pokud je hodnota Success potom je volání služby korektně provedeno, pokud je hodnota Error lze kontorlovat error zprávu pomocí HttpStatusCsszMessage a HttpStatusCsszCode
    /// </summary>
    public string HttpStatusCssz { get; set; } = "Success";
    /// <summary>
    /// Kód odpovědi HTTP
    /// </summary>
    public string HttpStatusCsszCode { get; set; } = "200";
    /// <summary>
    /// Zpráva o výsledku volání služby
    /// </summary>
    public string HttpStatusCsszMessage { get; set; } = "";
    /// <summary>
    /// Detailní zpráva o výsledku volání služby
    /// </summary>
    public string HttpStatusCsszMessageDetail { get; set; } = "";
    /// <summary>
    /// Původní zpráva o výsledku volání služby
    /// </summary>
    public string HttpStatusCsszOriginalMessage { get; set; } = "";
    /// <summary>
    /// Výjimka vzniklá při volání služby
    /// </summary>
    public Exception HttpStatusCsszException { get; set; }
    /// <summary>
    /// Výjimka
    /// </summary>
    public Exception Exception { get; set; }
    /// <summary>
    /// Vrací stav protokolu
    /// </summary>
    public string StavProtokolu { get; set; } = "";
    /// <summary>
    /// Vrací Kod, který identifikuje chybu ve službě
    /// </summary>
    public string VysledekKod { get; protected set; } = "";
    /// <summary>
    /// Vrací popis výsledku služby
    /// </summary>
    public string VysledekPopis { get; protected set; } = "";
    /// <summary>
    /// Vrací kód, který identifikuje chybu ve službě v Aplikační vrstvě
    /// </summary>
    public string AplikacniKod { get; protected set; } = "";

    /// <summary>
    /// Vrací popis výsledku v Aplikační vrstvě
    /// </summary>
    public string AplikacniPopis { get; protected set; } = "";
    /// <summary>
    /// Vrací jednotné evidenční číslo
    /// </summary>
    public string JednotneEvidencniCislo { get; protected set; } = "";

    /// <summary>
    /// Vrací ID požadavku
    /// </summary>
    public string PozadavekId { get; protected set; } = "";

    /// <summary>
    /// Vrací ID odpovědi
    /// </summary>
    public string OdpovedId { get; protected set; } = "";
    /// <summary>
    /// Příznak offline režimu
    /// </summary>
    public bool OfflineMode { get; set; }
  }
}
