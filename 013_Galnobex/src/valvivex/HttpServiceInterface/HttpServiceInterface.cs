using valvivex.HttpServiceEvents;
using valvivex.HttpServiceTools;

using Newtonsoft.Json.Linq;

using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Authentication;

namespace valvivex.HttpServiceInterface
{
	[ComVisible(false)]
	[Description("Nabídka dostupných typů Autorizace.")]
	public enum AuthorizationType
	{
		NONE,
		BASIC,
		TOKEN
	}

	/// <summary>
	/// list nejpouzivanejsich metod
	/// </summary>
	[ComVisible(false)]
	[Description("Nabídka dostupných typu Http komunikace.")]
	public enum HttpMethod
	{
		GET,
		POST,
		PUT,
		DELETE
	}

	public interface ICertificateInfo
	{
		string HashString { get; }
		string Issuer { get; }
		string SerialNumber { get; }
		string Pin { get; }

		string AboutCertificate();
	}

	[ComVisible(false)]
	public interface IExceptionWriter
	{
		int ErrorCode { get; }

		JObject ToJson();
	}

	/// <summary>
	/// Zakladni interface pro používání klienta - odesílatele webových požadavků.
	/// </summary>
	[ComVisible(false)]
	public interface IHttpNetClient : IDisposable
	{
		/// <summary>
		/// Událost je vyvolána, pokud byl požadavek přerušen Token.Cancel
		/// </summary>
		[Description("Událost je vyvolána, pokud byl požadavek přerušen Token.Cancel")]
		event EventHandler<HttpClientCancelEvent> OnCancel;

		/// <summary>
		/// Událost je vyvolána, pokud došlo k vyvolání výjimky, která je uložena v LastException.
		/// </summary>
		[Description("Událost je vyvolána, pokud došlo k vyvolání výjimky, která je uložena v LastException.")]
		event EventHandler<EventArgs> OnError;

		/// <summary>
		/// Událost je vyvolána po úspěšném dokončení komunikace.
		/// </summary>
		[Description("Událost je vyvolána po úspěšném dokončení komunikace.")]
		event EventHandler<EventArgs> OnSuccess;

		event EventHandler<EventArgs> OnFailed;

		/// <summary>
		/// Událost je vyvolána před vytvořením http/https spojeni.
		/// </summary>
		[Description("Událost je vyvolána před vytvořením http/https spojeni.")]
		event EventHandler<HttpClientRequestEvent> OnBeforeSend;

		/// <summary>
		/// Událost je vyvolána po ukončení http/https spojení.
		/// </summary>
		[Description("Událost je vyvolána po ukončení http/https spojení.")]
		event EventHandler<HttpClientResponseEvent> OnAfterSend;

		/// <summary>
		/// Událost je vyvolána, pokud přijde požadavek na ověření vzdáleného certifikátu.
		/// </summary>
		[Description("Událost je vyvolána, pokud přijde požadavek na ověření vzdáleného certifikátu.")]
		event EventHandler<ValidateRemoteCertificate> OnValidateRemoteCertificate;

		/// <summary>
		/// Příznak, jestli se má zobrazovat UI při výjímce.
		/// </summary>
		[Description("Příznak, jestli se má zobrazovat UI při výjímce.")]
		bool AutoShowExceptions { get; }

		/// <summary>
		/// Uchovává poslední výjimku.
		/// </summary>
		[Description("Uchovává poslední výjimku.")]
		Exception LastException { get; }

		/// <summary>
		/// Nastavení timeoutu komunikace v milisekundách
		/// </summary>
		[Description("Nastavení timeoutu komunikace v milisekundách")]
		int TimeoutInMiliseconds { get; }

		/// <summary>
		/// Nastavení požadovaného komunikačního protokolu Ssl.
		/// </summary>
		[Description("Nastavení požadovaného komunikačního protokolu Ssl.")]
		SslProtocols SslProtocols { get; }

		/// <summary>
		/// Klientský SSL certifikát pro vytvoření spojení.
		/// </summary>
		[Description("Klientský SSL certifikát pro vytvoření spojení.")]
		ICertificateInfo SslClientCertificate { get; }

		/// <summary>
		/// Nastavení jestli je použita přímá komunikace (false) nebo přes server (true).
		/// </summary>
		[Description("Nastavení jestli je použita přímá komunikace (false) nebo přes VALVIVEX Server (true).")]
		bool RemoteSslClientCertificate { get; }

		/// <summary>
		/// Typ autorizace do služby. Výchozí autrizace je NONE.
		/// </summary>
		[Description("Typ autorizace do služby. Výchozí autrizace je NONE.")]
		AuthorizationType AuthorizationType { get; }

		/// <summary>
		/// Uživatelský přístup (do http hlavičky - Authorization).
		/// </summary>
		[Description("Uživatelský přístup (do http hlavičky - Authorization).")]
		string Authorization { get; }

		/// <summary>
		/// Obsah (body) http komunikace.
		/// </summary>
		[Description("Obsah (body) http komunikace.")]
		byte[] Content { get; }

		/// <summary>
		/// Obsah (body) http komunikace.
		/// </summary>
		[Description("Obsah (body) http komunikace.")]
		string Body { get; }

		/// <summary>
		/// Nastavení ContentType pro komunikaci.
		/// </summary>
		[Description("Nastavení ContentType pro komunikaci.")]
		string ContentType { get; }

		/// <summary>
		/// Nastavení Accept type pro komunikaci.
		/// </summary>
		[Description("Nastavení Accept type pro komunikaci.")]
		string Accept { get; }

		/// <summary>
		/// Typ Http požadavku (GET, POST, DELETE, PUT).
		/// </summary>
		[Description("Typ Http požadavku (GET, POST, DELETE, PUT).")]
		HttpMethod HttpMethod { get; }

		/// <summary>
		/// Požadavek na http byl zrušeno
		/// </summary>
		[Description("Požadavek na http byl zrušeno")]
		bool Canceled { get; }

		/// <summary>
		/// Http spojení bylo úspěšné.
		/// </summary>
		[Description("Http spojení bylo úspěšné.")]
		bool Success { get; }

		/// <summary>
		/// Návratový kód http komunikace.
		/// </summary>
		[Description("Návratový kód http komunikace.")]
		int StatusCode { get; }

		/// <summary>
		/// Obsah vrácené komunikace Response.Body.
		/// </summary>
		[Description("Obsah vrácené komunikace Response.Body.")]
		MemoryStream ResponseContent { get; }

		/// <summary>
		/// Uchovavá informaci o tom, jak dlouho trvala komunikace.
		/// </summary>
		[Description("Uchovavá informaci o tom, jak dlouho trvala komunikace.")]
		TimeSpan Duration { get; }

		/// <summary>
		/// Vraci priznak, jestli vyprsel Timeout pri spojeni.
		/// </summary>
		[Description("Vraci priznak, jestli vyprsel Timeout pri spojeni.")]
		bool IsTimeoutExpired { get; }

		/// <summary>
		/// Vymazání naposledy uložené chyby.
		/// </summary>
		[Description("Vymazání naposledy uložené chyby.")]
		void ClearException();

		/// <summary>
		/// Spuštění http komunikace.
		/// </summary>
		[Description("Spuštění http komunikace.")]
		void SendAsync();

		/// <summary>
		/// Přidá uživatelský záznam do hlavičky požadavku.
		/// </summary>
		[Description("Přidá uživatelský záznam do hlavičky požadavku.")]
		bool AddToHeader(string key, string value);

		/// <summary>
		/// Přidá požadovaný SslProtokol do nastavení komunikace.
		/// </summary>
		[Description("Přidá požadovaný SslProtokol do nastavení komunikace.")]
		void AddSslProtocol(SslProtocols sslProtocols);

		bool AddSslProtocol(string protocols);

		/// <summary>
		/// Odebere požadovaný SslProtokol z nastavení komunikace.
		/// </summary>
		[Description("Odebere požadovaný SslProtokol z nastavení komunikace.")]
		void RemoveSslProtocol(SslProtocols sslProtocols);

		/// <summary>
		/// Odebere všechny SslProtokoly z nastavení komunikace.
		/// </summary>
		[Description("Odebere všechny SslProtokoly z nastavení komunikace.")]
		void RemoveAllSslProtocol();

		/// <summary>
		/// Pokusí se převést text na HttpMethod.
		/// </summary>
		[Description("Pokusí se převést text na HttpMethod.")]
		bool TryGetHttpMethod(string method, out HttpMethod? httpMethod);
	}
}
