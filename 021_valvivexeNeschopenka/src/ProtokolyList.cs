/*
 * Holds the list of submitted reports deserialized from JSON and builds the export document for
 * the BIS system. ReadFromJson replaces the whole list, and Count reports its size even when parts
 * are missing. ExportFromBIS turns the selected reports into a NovePodani XML tree, fetching each
 * report's data through WsServices, and then converts that tree back into JSON.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using valvivex.eNeschopenka.logger;
using System.Linq;
using System.Xml.Linq;

namespace valvivex.eNeschopenka {
  /// <summary>
  /// Interní vnitřní model COMu
  /// </summary>
  [ComVisible(false)]
  public class ProtokolyList {
    /// <summary>
    /// Maps the JSON array "protokol". A document without it leaves this list null, which Count
    /// reports as 0.
    /// </summary>
    [JsonProperty(PropertyName = "protokol")]
    public List<Protokol> Protokoly { get; set; }
  }

  /// <summary>
  /// Interní vnitřní model COMu
  /// </summary>
  [ComVisible(false)]
  public class SeznamProtokolu : IDisposable {

    public ProtokolyList Protokoly;

    public string LastErrorMessage = "";     // info o problému/chybě vzniklé po volání metody (např. při ReadFromJson)


    /// <summary>
    /// Interní vnitřní model COMu
    /// </summary>
    public SeznamProtokolu() {
      Protokoly = new ProtokolyList();
    }

    /// <summary>
    /// Interní vnitřní model COMu
    /// </summary>
    public void Dispose() {
      // After Dispose the list is null, so Count returns 0 and ExportFromBIS ends in its error
      // path.
      Protokoly = null;
    }

    /// <summary>
    /// Interní vnitřní model COMu
    /// </summary>
    public int Count() {
      int i = 0;
      try {
        if(Protokoly != null && Protokoly.Protokoly != null) {
          i = Protokoly.Protokoly.Count;
        }
      }
      catch { }
      return i;
    }

    /// <summary>
    /// Interní vnitřní model COMu
    /// </summary>
    public int Count(int N) {
      // Offsets the count by N and clamps negative results to 0. For example, 3 items with N = -5
      // gives -2, which is returned as 0.
      var i = this.Count() + N;
      if(i <= -1) {
        return 0;
      }
      return i;
    }

    /// <summary>
    /// Interní vnitřní model COMu
    /// </summary>
    public bool ReadFromJson(JObject json) {
      DateTime ds = Logger.Method(new LoggerParams("json", json.ToString()));
      bool r = false;

      LastErrorMessage = "";
      try {
        // Protokoly is replaced only after a successful parse, so on failure the previous list
        // stays and LastErrorMessage holds the reason.
        Protokoly = JsonConvert.DeserializeObject<ProtokolyList>(json.ToString());
        r = true;
      } catch (Exception e) {
        Logger.Exception(e, false);
        LastErrorMessage = e.Message;
      }

      Logger.Result(ds);
      return r;
    }

    /// <summary>
    /// Interní vnitřní model COMu
    /// </summary>
    public JObject ExportFromBIS(JObject json = null) {
      // Export je používán jen BIS systémem:
      if(!ComStarter.Core.BIS) {
        return null;
      }
      XDocument doc = null;
      try {
        // A supplied json must convert to a document whose root is NovePodani, because every
        // report is appended to that element.
        if(json == null) {
          // Pokud je Json = null, není nic uložené v AIS v paměti -> vyexportuj ze systému BIS (uživatel zatím nic neměnil):
          doc = new XDocument(
            new XElement("NovePodani",
              new XElement("Podani", new XElement("idPodani", "0"))
            )
          );
        } else {
          // Pokud není prázdný Json, pak konvertuj Json na XML:
          doc = XmlTool.ToXDocument(JsonTool.JsonToXml(json, ""));
        }
        // The second orderby becomes the primary key, so reports are sorted by DatumPodani, and
        // the stable sort keeps CisloDpn order among equal dates. Only states S, E and F are
        // exported. Example: 2nd/B, 1st/B, 1st/A come out as 1st/A, 1st/B, 2nd/B.
        var pl = (from i in this.Protokoly.Protokoly orderby i.CisloDpn orderby i.DatumPodani where (i.Stav == "S" || i.Stav == "E" || i.Stav == "F") select i);

        String xml = String.Empty;
        using(WsServices s = new WsServices()) {
          // Protože položka data nemusí být u konkrétního protokolu obsažena, v podání se tato položka nedoplní, musím ji vyextrahovat přes WS
          foreach(var p in pl) {
            JsonTool.SelectValue(s.DejPodani(p.IdProtokol, false, true), "xmlais", out xml);
            doc.Element("NovePodani").Add(new XElement("Podani",
                new XElement("idPodani", p.IdProtokol),
                new XElement("typPodani", p.TypPodani),
                new XElement("stavPodani", p.Stav),
                new XElement("icpe", p.Icpe),
                new XElement("data", xml)
            ));
          }
        }
        json = JsonTool.XmlToJson(XmlTool.ToXmlDocument(doc, true));
        // Drops the "?xml" declaration entry that the XML-to-JSON conversion leaves at the top
        // level.
        json.Remove("?xml");
      } catch(Exception e) {
        CsszException.FailException(
        e,
          10300 ,
          "Chyba při sestavování exportního souboru: " + e.Message ,
          new System.Diagnostics.StackTrace(true)
        );
      }
      // json is reassigned only on success, so if FailException returns instead of throwing, the
      // json parameter comes back unchanged.
      return json;
    }

  }

}
