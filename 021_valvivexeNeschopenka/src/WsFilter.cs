/*
 * Query filter serialized to JSON for report lookups. String criteria are sent only when they are
 * not null. Numeric ids and the date range go through read-only lower-case properties, which turn
 * unset values into null so that the serializer leaves them out. The properties marked JsonIgnore
 * hold the values that callers set.
 */
using Newtonsoft.Json;

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using valvivex.eNeschopenka.logger;

namespace valvivex.eNeschopenka {
  /// <summary>
  /// Třída pro filtrování
  /// </summary>
  [ComVisible(false)]
  [Serializable]
  public class WsFilter : IDisposable {

    [EditorBrowsable(EditorBrowsableState.Never), JsonProperty(PropertyName = "idaisuzivatel", NullValueHandling = NullValueHandling.Ignore)]
    public int? userId { get { return this.UserId > 0 ? this.UserId: null;} }
    [EditorBrowsable(EditorBrowsableState.Never), JsonProperty(PropertyName = "idprotokol", NullValueHandling = NullValueHandling.Ignore)]
    public int? idProtokol { get { return this.IdProtokol > 0 ? this.IdProtokol : null; } }

    [JsonProperty(PropertyName = "cislodpn", NullValueHandling = NullValueHandling.Ignore)]
    public string CisloDpn { get; set; }

    [JsonProperty(PropertyName = "typpodani", NullValueHandling =  NullValueHandling.Ignore)]
    public string TypPodani { get; set; }

    [JsonProperty(PropertyName = "ico", NullValueHandling =  NullValueHandling.Ignore)]
    public string Ico { get; set; }

    [JsonProperty(PropertyName = "icpe", NullValueHandling =  NullValueHandling.Ignore)]
    public string Icpe { get; set; }

    [JsonProperty(PropertyName = "stav", NullValueHandling =  NullValueHandling.Ignore)]
    public string Stav { get; set; }

    [JsonProperty(PropertyName = "csszevidcislo", NullValueHandling =  NullValueHandling.Ignore)]
    public string CsszEvidencniCislo { get; set; }

    [JsonProperty(PropertyName = "rc", NullValueHandling =  NullValueHandling.Ignore)]
    public string Rc { get; set; }


    [EditorBrowsable(EditorBrowsableState.Never), JsonProperty(PropertyName = "datumod", NullValueHandling =  NullValueHandling.Ignore)]
    public DateTime? datumod { get {
      DateTime d = DateTime.Parse("1.1.1900").Date;
      // The range is sent only when Datumod is later than the 1.1.1900 default and not later than
      // Datumdo. datumdo applies the same test, so both dates are sent or neither is. Example:
      // Datumod set to 5 March with Datumdo left at its default fails the test, and both are
      // omitted.
      if( this.Datumod.Date > d && this.Datumod.Date <= this.Datumdo.Date) {
        return this.Datumod;
      }
      return null;
    } }
    [EditorBrowsable(EditorBrowsableState.Never), JsonProperty(PropertyName = "datumdo", NullValueHandling =  NullValueHandling.Ignore)]
    public DateTime? datumdo { get {
      DateTime d = DateTime.Parse("1.1.1900").Date;
      if( this.Datumod.Date > d && this.Datumod.Date <= this.Datumdo.Date) {
        return this.Datumdo;
      }
      return null;
    } }

    [JsonProperty(PropertyName = "frontovat", NullValueHandling =  NullValueHandling.Ignore)]
    public string Frontovat { get; set; }

    [JsonIgnore]
    public string UriValvivexServer { get; set; } = ComStarter.Core.BaseUri;

    [JsonIgnore]
    public int? UserId { get; set; } = 0;
    [JsonIgnore]
    public int? IdProtokol { get; set; } = 0;
    [JsonIgnore]
    public DateTime Datumod { get; set; } = DateTime.Parse("1.1.1900");
    [JsonIgnore]
    public DateTime Datumdo { get; set; } = DateTime.Parse("1.1.1900");


    /// <summary>
    /// Konstruktor
    /// </summary>
    public WsFilter() {
      // Logger.Method here pairs with Logger.Result in Dispose, so creating the filter in a using
      // block keeps the log balanced.
      Logger.Method();
    }

    public void Dispose() {
      Logger.Result();
    }
  }

}
