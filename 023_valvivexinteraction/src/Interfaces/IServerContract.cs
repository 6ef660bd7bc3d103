using System.Runtime.InteropServices;

namespace valvivex.interaction.Interfaces
{
	[ComVisible(false)]
	public interface IServerContract
	{
		int ID { get; }
		string AisType { get; }
		string AisUrl { get; }

		/// <summary> Nazev (IP) serveru ais </summary>
		string ServerUrl { get; }

		/// <summary> Cast url za aplikaci AIS </summary>
		string Invoke { get; }

		/// <summary> Uzivatelske jmeno zadane v administraci G3 </summary>
		string Uzivatel { get; }

		/// <summary> Heslo zadane v administraci G3 </summary>
		string Heslo { get; }

		/// <summary> Autorizace uzivatele v ramci prihlaseni k G3  </summary>
		string Autorizace { get; }

		/// <summary> Pouziti valvivex serveru </summary>
		bool UseValvivexServer { get; }

		/// <summary> Indikator testovaciho nebo produkcniho prostředí AIS </summary>
		bool IsArmy { get; }

		bool BypassCertificateValidation { get; }
	}
}
