using System;
using ETrzby.ETrzbyServerServiceReference;
using ETrzby.Properties;

namespace ETrzby.UI.Trzba
{
    /// <summary>
    /// Reprezentuje záznam odeslané zprávy v UI aplikace
    /// </summary>
  class ZpravaRecord
  {
    /// <summary>
    /// Vytvoří novou instanci <see cref="ZpravaRecord"/>, která je naplněna daty <paramref name="input"/>
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static ZpravaRecord Create( ZpravaRecordType input ) => new ZpravaRecord() {
      uuid_zpravy = input.uuid_zpravy,
      Tag = input.Tag,
      dat_odesl = input.dat_odesl,
      prvni_zaslani = input.prvni_zaslani,
      CertThumbprint = input.CertThumbprint,
      RESP_type = input.RESP_type,
      RESP_pok = input.RESP_pok,
      RESP_kod = input.RESP_kod,
      RESP_Chyba = input.RESP_Chyba,
      RESP_test = input.RESP_test,
      RESP_ExceptionMessage = input.RESP_ExceptionMessage
    };
    
    /// <summary>
    ///  Jedinečný identifikátor zprávy.
    /// </summary>
    public Guid uuid_zpravy { get; set; }

    /// <summary>
    /// Popisek požadavku.
    /// </summary>
    public string Tag { get; set; }
    
    /// <summary>
    /// Datum a čas odeslání požadavku
    /// </summary>
    public DateTime dat_odesl { get; set; }
    
    /// <summary>
    /// <code>true</code> - datum a čas <see cref="dat_odesl">odeslání požadavku</see> 
    /// je čas prvního pokusu o odeslání požadavku,<br/>
    /// <code>false</code> - bylo provedeno dodatečné zaslání požadavku, je uveden čas dodatečného zaslání
    /// </summary>
    public bool prvni_zaslani { get; set; }

    /// <summary>
    /// Thumbprint certifikátu.
    /// </summary>
    public string CertThumbprint { get; set; }

    /// <summary>
    /// Výsledek zpracování zprávy
    /// </summary>
    public ProcessingResultEnumType RESP_type { get; set; }

    /// <summary>
    /// Textové zpracování hodnoty <see cref="RESP_type"/> do tvaru podle jazykové
    /// lokalizace (na rozdíl od <see cref="ProcessingResultEnumType.ToString"/>,
    /// který není lokalizován).
    /// </summary>
    public string RESP_type_translated => FormatProcessingResultEnumType( RESP_type );

    /// <summary>
    /// Textové podání výsledku zpracování požadavku na odeslání údajů o tržbě
    /// </summary>
    public string RESP_pok { get; set; }
    
    public int? RESP_kod { get; set; }

    /// <summary>
    /// Opis chyby při zpracování doručené zprávy
    /// </summary>
    public string RESP_Chyba { get; set; }

    /// <summary>
    /// Hodnota, že se jedná o test komunikace s portálem finanční správy
    /// </summary>
    public bool? RESP_test { get; set; }

    /// <summary>
    /// Text zprávy výjimky
    /// </summary>
    public string RESP_ExceptionMessage { get; set; }

    /// <summary>
    /// Formátuje hodnotu <paramref name="type"/> (<see cref="ProcessingResultEnumType"/>) do 
    /// textového čitelného tvaru podle aktuální jazykové verze.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    internal static string FormatProcessingResultEnumType( ProcessingResultEnumType type ) {
      switch( type ) {
        case ProcessingResultEnumType.NoResponse:
          return Resources.ProcessingResultEnumType_NoResponse;
        case ProcessingResultEnumType.PokReceived:
          return Resources.ProcessingResultEnumType_PokReceived;
        case ProcessingResultEnumType.PortalSuccessReceived:
          return Resources.ProcessingResultEnumType_PortalSuccessReceived;
        case ProcessingResultEnumType.PortalErrorReceived:
          return Resources.ProcessingResultEnumType_PortalErrorReceived;
        case ProcessingResultEnumType.PortalSoapFaultReceived:
          return Resources.ProcessingResultEnumType_PortalSoapFaultReceived;
        case ProcessingResultEnumType.PortalCommunicationExceptionOccurred:
          return Resources.ProcessingResultEnumType_PortalCommunicationExceptionOccurred;
        case ProcessingResultEnumType.PortalTimeoutExpired:
          return Resources.ProcessingResultEnumType_PortalTimeoutExpired;
        case ProcessingResultEnumType.UnspecifiedErrorOccurred:
          return Resources.ProcessingResultEnumType_UnspecifiedErrorOccurred;
      }

      return type.ToString();
    }
  }
}
