using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Dtos
{
  [ComVisible(false)]
  class ProtokolBookUpdate : IDisposable
  {
    /// <summary>
    /// ID protokolové knihy
    /// </summary>
    [JsonProperty(PropertyName = "idprotokol")]
    public int ProtokolID { get; set; }
    /// <summary>
    /// ID AIS uzivatele
    /// </summary>
    [JsonProperty(PropertyName = "idaisuzivatel")]
    public int UzivatelID { get; set; }
    /// <summary>
    /// Evidenční číslo poplatníka
    /// </summary>
    [JsonProperty(PropertyName = "csszevidcislo")]
    public string JednotneEvidencniCislo { get => this.jednotneEvidencniCislo != null ? this.jednotneEvidencniCislo : "00000000-0000-0000-0000-000000000000"; set => jednotneEvidencniCislo = value; }
    private string jednotneEvidencniCislo { get; set; }
    /// <summary>
    /// ID požadavku
    /// </summary>
    [JsonProperty(PropertyName = "csszpozadavekid")]
    public string PozadavekID { get; set; }
    /// <summary>
    /// ID odpovědi
    /// </summary>
    [JsonProperty(PropertyName = "csszodpovedid")]
    public string OdpovedID { get; set; }
    /// <summary>
    /// XML z ČSSZ
    /// </summary>
    [JsonProperty(PropertyName = "xmlcssz")]
    public string XmlCssz
    {
      get
      {
        try
        {
          return this.xmlCssz != null ? Base64.Encode(this.xmlCssz) : null;
        }
        catch
        {
          return null;
        }
      }
      set => this.xmlCssz = value;
    }
    private string xmlCssz { get; set; }
    /// <summary>
    /// Stav
    /// </summary>
    [JsonProperty(PropertyName = "status")]
    public string Status { get; set; }
    /// <summary>
    /// Vrací jestli bylo zavoláno dipose
    /// </summary>
    [JsonIgnore]
    public bool Disposing { get; private set; }

    /// <summary>
    /// Dispose metoda pro tvidnou komponentu do JSONu
    /// </summary>
    public void Dispose()
    {
      //uvolnění paměti
      if (Disposing)
      {
        return;
      }
      Disposing = true;
    }
    /// <summary>
    /// Metoda pro export aktuálního obsahu instance do JSON
    /// </summary>
    /// <returns></returns>
    public JObject ToJson()
    {
      try
      {
        return JToken.FromObject(this) as JObject;
      }
      catch
      {
        return new JObject();
      }
    }
  }
}
