using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Dtos
{
  [ComVisible(false)]
  internal class ProtokolBook : IDisposable
  {
    /// <summary>
    /// Typ podání
    /// </summary>
    [JsonProperty(PropertyName = "typpodani")]
    public string TypPodani { get => typPodani?.Replace("Podani", "").ToUpper(); set => typPodani = value; }
    /// <summary>
    /// Typ podání (private)
    /// </summary>
    private string typPodani { get; set; }

    /// <summary>
    /// Nemocenská dávky pro podání nebo číslo rozhodnutí
    /// </summary>
    [JsonProperty(PropertyName = "cislodpn", Required = Required.Always)]
    public string CisloPodani { get; set; }
    /// <summary>
    /// IČPE
    /// </summary>
    [JsonProperty(PropertyName = "icpe", Required = Required.Always)]
    public string Icpe { get; set; }
    /// <summary>
    /// IČO
    /// </summary>
    [JsonProperty(PropertyName = "ico")]
    public string Ico { get; set; }
    /// <summary>
    /// Rodné číslo
    /// </summary>
    [JsonProperty(PropertyName = "rc")]
    public string Rc { get; set; }
    /// <summary>
    /// Příjmení
    /// </summary>
    [JsonProperty(PropertyName = "prijmeni")]
    public string Prijmeni { get; set; }
    /// <summary>
    /// Jméno
    /// </summary>
    [JsonProperty(PropertyName = "jmeno")]
    public string Jmeno { get; set; }
    /// <summary>
    /// Titul
    /// </summary>
    [JsonProperty(PropertyName = "titul", NullValueHandling = NullValueHandling.Ignore)]
    public string Titul { get; set; }
    /// <summary>
    /// Lékař
    /// </summary>
    [JsonProperty(PropertyName = "lekar")]
    public string Lekar { get; set; }
    /// <summary>
    /// Činnost
    /// </summary>
    [JsonProperty(PropertyName = "cinnost", NullValueHandling = NullValueHandling.Ignore)]
    public string Cinnost { get; set; }
    /// <summary>
    /// Frontovat
    /// </summary>
    [JsonProperty(PropertyName = "frontovat")]
    public string Frontovat { get; set; }
    /// <summary>
    /// XML obsahující vstupní data z AISu
    /// </summary>
    [JsonProperty(PropertyName = "xmlais")]
    public string XmlAis
    {
      get
      {
        try
        {
          return this.xmlAis != null ? Base64.Encode(this.xmlAis) : null;
        }
        catch
        {
          return null;
        }
      }
      set => xmlAis = value;
    }
    /// <summary>
    /// XML AIS (privátní)
    /// </summary>
    private string xmlAis { get; set; }
    /// <summary>
    /// Příznak vyčištění paměti po komponentě
    /// </summary>
    [JsonIgnore]
    public bool Disposing { get; private set; }
    /// <summary>
    /// Metoda pro vyčištění paměti komponenty
    /// </summary>
    public void Dispose()
    {
      if (Disposing)
      {
        return;
      }
      Disposing = true;
    }

    /// <summary>
    /// Metoda pro export ProtokolBook do JSON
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
        throw;
      }
    }
  }
}
