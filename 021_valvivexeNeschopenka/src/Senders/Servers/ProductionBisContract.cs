using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Senders.Servers
{
  [ComVisible(false)]
  class ProductionBisContract : ICsszServer
  {
    /// <summary>
    /// Typ aplikace
    /// </summary>
    public string AisType { get; private set; }
    /// <summary>
    /// URL adresa který se bere z Aisu
    /// </summary>
    public string AisUrl { get; private set; }
    /// <summary>
    /// ID serveru
    /// </summary>
    public CsszServerType ID { get; } = CsszServerType.OSTRE_ULOZISTE_BIS;
    /// <summary>
    /// Jméno serveru
    /// </summary>
    public string ServerName { get; } = "ws.cssz.cz";
    /// <summary>
    /// Port
    /// </summary>
    public string ServerPort { get; } = "443";
    /// <summary>
    /// Cesta k serveru
    /// </summary>
    public string ServerPath { get; } = "B2B/";
    /// <summary>
    /// Metoda pro složení Adresy serveru
    /// </summary>
    public string Url { get => "https://" + ServerName + ":" + ServerPort + "/" + ServerPath; }
    /// <summary>
    /// Metoda pro uvolnění paměti tříd
    /// </summary>
    public void Dispose()
    {
    }
    /// <summary>
    /// Metoda pro zjištění jestli id serveru je aktuální
    /// </summary>
    /// <param name="serverId"></param>
    /// <returns></returns>
    public bool IsMine(int serverId)
    {
      return (int)this.ID == serverId;
    }
    /// <summary>
    /// Hlavička v protokolové webservisní komunikaci
    /// </summary>
    public string X_VALVIVEX_INVOKE  { get; } = "1";

    /// <summary>
    /// Metoda pro získání kontraktu
    /// </summary>
    /// <param name="aisType"></param>
    /// <param name="aisUrl"></param>
    /// <param name="serverName"></param>
    /// <param name="serverPort"></param>
    /// <returns></returns>
    public ICsszServer GetContract(string aisType, string aisUrl, string serverName, string serverPort)
    {
      this.AisType = aisType;
      this.AisUrl = aisUrl;
      return this;
    }
  }
}
