using valvivex.eNeschopenka.Services.SoapServiceClients;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace valvivex.eNeschopenka
{
	#region Interference interfaces
	[ComVisible(true)]
	[Guid("C39AEEF9-063D-486A-A17B-70DEA56F228D")]
	[Description("Politika pre posudzovanie dôveryhodnosti certifikátov.")]
	public interface IServerCertificatePolicy
	{
		[Description("Ak sa nastaví na true, budú sa ignorovať všetky chyby certifikátov servera pre všetky spojenia, riadené touto politikou.")]
		bool BypassCertificateValidation { get; set; }

		[Description("Pridá odtlačok certifikátu medzi dôveryhodné certifikáty.")]
		void AddTrustedCertThumbprint(string thumbprint);

		[Description("Vráti posledný certifikát servera posudzovaný pomocou tejto politiky.")]
		System.Security.Cryptography.X509Certificates.X509Certificate LastServerCertificate { get; }
	}

#if false // the same interface is built once, in 023 (valvivex.interaction.IServerIDInitializeDoc), with InitializeDocW
	[ComVisible(false)]
	public interface IServerIDInitializeDoc
	{
		string ServerName { get; }
		string ServerPort { get; }
	}
#endif

	[ComVisible(false)]
	[Guid("52149AFC-764F-4E3F-AADE-7337484B4932")]
	public interface IValidationItem
	{
		void ToXml(string name, XmlWriter wOutput);
	}
	#endregion

	#region SendingData
	[ComVisible(false)]
	public enum State
	{
		Init,
		AllocationService,
		ResolvingHost,
		ParsingUserXml,
		CreatingCsszMessage,
		SendingData,
		WaitingResponse,
		ReceivingResponse,
		ReadResponse,
		ParsingXml,
		Done,
		SecureChannelFailure,
		WebException,
		ZalozeniProtokolu,
		AktualizaceProtokolu,
		AnalyzeFailer,
		AddExtendedMessage,
		Timeout,
		NameResolutionFailure,
		TrustFailure,
		ProxyNameResolutionFailure,
		ReceiveFailure,
		ConnectFailure,
		SendFailure,
		RequestCanceled,
		ProtokolError,
		ParseException,
	}

	[ComVisible(false)]
	public enum WsStatu
	{
		None,
		New,
		Sending,
		Send_OK,
		Send_Fail,
		Blocked = 9,
	}
	#endregion
}

namespace valvivex.eNeschopenka.DetailPripaduDto
{
	[ComVisible(false)]
	public enum TypDetailu
	{
		Pripad = 2,
		PripadPodani = 1,
		Podani = 0,
	}
}

namespace valvivex.eNeschopenka.UI.Forms
{
	#region UI GRID
	internal enum IkonyDoGridu
	{
		None,
	}
	#endregion

	#region HistorieFrom
	[ComVisible(false)]
	internal interface IHistorieGridRecord
	{
		string Datum { get; }
		string Stav { get; }
		string StavId { get; }
		string IdUzivatele { get; }
		string PozadavekId { get; }
		string OdpovedId { get; }
	}
	#endregion

	#region SeznamForm
	[ComVisible(false)]
	internal interface ISeznamGridRecord
	{
		int ProtokolID { get; }
		CsszTypPodani TypPodani { get; }
		string Stav { get; }
		string StavID { get; }
		string CisloDPN { get; }
		string CsszEvidCislo { get; }
		DateTime? DatumPodani { get; }
		string Ico { get; }
		string Icpe { get; }
		string RC { get; }
		string IDAisUser { get; }
		DateTime? DatumOdeslani { get; }
		string Uzivatel { get; }
		string Pacient { get; }
		string Cinnost { get; }
		JObject DetailJson { get; }
		string CsszXml { get; }
	}
	#endregion
}

namespace valvivex.eNeschopenka.UI
{
	internal enum RdbFilter
	{
		Pacient,
		Uzivatel,
		Icpe,
		Vse
	}
}

namespace valvivex.eNeschopenka.Senders.Servers
{
	[ComVisible(false)]
	internal interface ICsszServerClient
	{
		bool IsMine(int serverId);
		ICsszServer GetContract(string aisType, string aisUrl, string serverName, string serverPort);
	}

	[ComVisible(false)]
    internal interface ICsszServer : IDisposable
    {
		CsszServerType ID { get; }
		string AisType { get; }
		string AisUrl { get; }
		string ServerName { get; }
		string ServerPort { get; }
		string ServerPath { get; }
		string Url { get; }
		string X_VALVIVEX_INVOKE { get; }
	}
}

namespace valvivex.eNeschopenka.Services.CsszServiceClients
{
	[ComVisible(false)]
    public interface IConsumerClient : IDisposable
	{
		ISoapConsumerContract Contract { get; }
		string Urn { get; }
		string Urn1 { get; }
		string Urn2 { get; }
		string Urn3 { get; }
		bool IgnoreOffline { get; }
	}
}

namespace valvivex.eNeschopenka.Services.SoapServiceClients
{
	#region SoapConsumerClient
	[ComVisible(false)]
	public interface ISoapConsumerClient
	{
		bool IsMine(CsszFunctionID soapFunction);
		bool IsMine(CsszTypPodani typPodani);
		bool IsMine(string name);
		bool IsMineByShortName(string shortName);
		ISoapConsumerContract GetContract(bool signatureRequired);
	}
	#endregion

	#region ConsumerContract
	[ComVisible(false)]
	public interface ISoapConsumerContract : IDisposable
	{
		CsszFunctionID ID { get; }
		string ShortName { get; }
		string VerzeRozhrani { get; }
		string VerzeSoap { get; }
		string SoapActionName { get; }
		string SoapActionNameValvivexServer { get; }
		string NamespaceName { get; }
		string RootElementName { get; }
		bool PutSignature { get; }
		bool PutProtokol { get; } //Funkce jako aktualizace protokolu a založení protokolu do nemocnice, které nemůžou být zasílány do GŘ pouštěly se i tady.
		string ProtokolName { get; }
		bool PutZprava { get; } //Pro automatické funkce se uživatelská XML nevkládají
		bool ShowWaitForm { get; }
		CsszNamespaces DefaultServiceNamespace { get; }
		string[] Irregularities { get; }
		int DataLevels { get; }
		IContractPrinter PrinterDefault { get; }
		IConsumerContractPresentation PresentationControl { get; }
		string IcpeXPath { get; }

		int Send(ComStarter starter, string xmlTam, string xmlUser, out string zpet);
		int Send(ComStarter starter, System.Runtime.InteropServices.ComTypes.IStream xmlTam, System.Runtime.InteropServices.ComTypes.IStream xmlUser, System.Runtime.InteropServices.ComTypes.IStream zpet);
	}
	#endregion

	[ComVisible(false)]
	public enum ContractOrientationEnum
	{
		Landscape = 0x0,
		Portrait = 0x1
	}

	[ComVisible(false)]
	public interface IContractPrinter : IDisposable
	{
		string PrinterJobDescription { get; }
		System.Printing.PageOrientation ContractOrientation { get; set; }
		System.Printing.PageMediaSizeName PageMediaSizeName { get; set; }
		System.Windows.Size PageSize(double width, double height);
	}

	[ComVisible(false)]
	public interface IConsumerContractPresentation : IDisposable
	{
		System.Windows.Controls.UserControl PreviewControl { get; set; }
		System.Windows.Controls.UserControl PrintControl { get; set; }
		string DataXPath { get; set; }

		event EventHandler<ModifiedDataEvent> OnModifiedData;
		XmlDocument ModifiedData(XmlDocument xmlDoc, ref string dataXPath);
	}
}

namespace valvivex.eNeschopenka.Tools.ComTypes
{
	[ComVisible(false)]
	public struct FILETIME
	{
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}
}

namespace valvivex.eNeschopenka.Tools.UI.Common
{
	public interface IUserPreferencesPersistor
	{
		string this[string key, string name] { get; set; }
		void Save();
		void DeleteAll();
	}
}

namespace valvivex.eNeschopenka.Tools.Xml
{
	[ComVisible(false)]
	public interface IXmlPersist
	{
		[DispId(1)]
		bool OmitXmlDeclaration { get; set; }

		void SetDocType(string name, [Optional] string pubid, [Optional] string sysid, [Optional] string subset);
		void SaveToFile(string filePath, int codePage = 65001);
		void SaveToComStream(VALVIVEX.Tools.ComTypes.IStream stream, int codePage = 65001);
		void SaveToStream(Stream stream, [Optional] Encoding encoding);
		void SaveToTextWriter(TextWriter writer);
		[ComVisible(false)]
		void SaveToWriter(XmlWriter writer);
		string ToXml();
		void LoadFromFile(string filePath, int codePage = 65001);
		[ComVisible(false)]
		void LoadFromFile(string filePath, [Optional] Encoding encoding);
		void LoadFromComStream(VALVIVEX.Tools.ComTypes.IStream stream, int codePage = 65001);
		void LoadFromStream(Stream stream, [Optional] Encoding encoding);
		void LoadFromTextReader(TextReader reader);
		[ComVisible(false)]
		void LoadFromReader(XmlReader reader);
		void FromXml(string xml);
	}
}
