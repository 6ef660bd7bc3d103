using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Chybové kódy modulu. Text chyby je v Display.Prompt; {0} nahradí CsszException.CodeToDescription tečkou nebo textem výjimky.
    /// 100xx aplikační chyby, 103xx komunikace a VALVIVEX Server, 110xx zpracování XML, 120xx soubory, 130xx síť, 14xxx HTTP.
    /// </summary>
    [ComVisible(false)]
    public enum CsszErrors
    {
        [Display(Prompt = "Chyba nebyla nastavena{0}")]
        NOTSET = 0,

        [Display(Prompt = "Uživatel zrušil operaci{0}")]
        AppCanceledUser = 10001,
        [Display(Prompt = "Operace byla zrušena{0}")]
        AppOperationCanceled = 10002,
        [Display(Prompt = "Odesílání bylo přerušeno{0}")]
        AppSrTerminated = 10003,
        [Display(Prompt = "Hodnota argumentu je mimo povolený rozsah{0}")]
        AppArgumentOutOfRange = 10004,
        [Display(Prompt = "Index je mimo rozsah{0}")]
        AppErrorIndexOfOut = 10005,
        [Display(Prompt = "SSL certifikát není v XML uživatele zadán{0}")]
        AppSSLCertificateNotDefined = 10009,
        [Display(Prompt = "SSL certifikát nebyl nalezen{0}")]
        AppSSLCertificateNotFound = 10010,
        [Display(Prompt = "Nebyl nalezen žádný záznam{0}")]
        AppErrorNenalezenZadnyZaznam = 10012,
        [Display(Prompt = "Chyba ověření certifikátu{0}")]
        AppErrorChybaOvereniCertifikatu = 10014,
        [Display(Prompt = "Povinný argument není zadán{0}")]
        AppErrorArgumentIsNull = 10015,
        [Display(Prompt = "Nepodařilo se přečíst JSON{0}")]
        AppErrorReadJson = 10017,
        [Display(Prompt = "Chyba při práci se souborem{0}")]
        AppErrorFile = 10018,
        [Display(Prompt = "Chybí IČPE{0}")]
        AppErrorMissingIcpe = 10019,
        [Display(Prompt = "Nesprávný formát XML uživatele{0}")]
        AppErrorBadFormatUserXml = 10020,
        [Display(Prompt = "Odpověď je prázdná{0}")]
        AppErrorResponseIsEmpty = 10021,
        [Display(Prompt = "Chyba při zápisu dat zprávy do proudu{0}")]
        AppErrorWhenSendingXmlDataToStream = 10022,
        [Display(Prompt = "Chyba spojení{0}")]
        AppConnectionCode = 10023,
        [Display(Prompt = "Specifikace chyby je v popisu{0}")]
        AppErrorSpecifikaceVPopisu = 10024,
        [Display(Prompt = "ČSSZ vrátila chybu{0}")]
        AppCsszError = 10025,
        [Display(Prompt = "Neplatné IČPE{0}")]
        CsszNeplatneIcpe = 10353,
        [Display(Prompt = "Chyba na serveru ČSSZ{0}")]
        CsszServerError = 10300,
        [Display(Prompt = "Komunikace s VALVIVEX Serverem se nezdařila{0}")]
        VALVIVEXCommunicationFailed = 10304,
        [Display(Prompt = "Verze VALVIVEX Serveru je příliš stará{0}")]
        VALVIVEXServerOldVersion = 10306,

        [Display(Prompt = "Chyba při sestavení XML{0}")]
        AppErrorXmlBuilder = 11001,
        [Display(Prompt = "Chyba při čtení XML{0}")]
        AppErrorXmlReader = 11004,
        [Display(Prompt = "Chyba při sestavení XML odpovědi{0}")]
        AppErrorBuildXmlResponse = 11005,
        [Display(Prompt = "Odpověď serveru není platné XML{0}")]
        AppErrorXmlParserError = 11008,

        [Display(Prompt = "Nebyl vybrán žádný soubor{0}")]
        AppInfoNoSelectFileRead = 12002,

        [Display(Prompt = "Nelze přeložit jméno serveru{0}")]
        NameResolutionFailure = 13001,
        [Display(Prompt = "Nelze se připojit k serveru{0}")]
        ConnectFailure = 13002,
        [Display(Prompt = "Chyba při příjmu odpovědi{0}")]
        ReceiveFailure = 13003,
        [Display(Prompt = "Chyba při odesílání požadavku{0}")]
        SendFailure = 13004,
        [Display(Prompt = "Chyba protokolu{0}")]
        ProtocolError = 13007,
        [Display(Prompt = "Vypršel časový limit komunikace{0}")]
        Timeout = 13010,
        [Display(Prompt = "Neznámá chyba{0}")]
        Unknown = 13012,
        [Display(Prompt = "Nelze vytvořit zabezpečený kanál{0}")]
        SecureChannelFailure = 13014,
        [Display(Prompt = "Chyba proxy serveru{0}")]
        ProxyFailure = 13015,
        [Display(Prompt = "Server vrátil chybnou odpověď{0}")]
        ServerBadResponse = 14500
    }
}
