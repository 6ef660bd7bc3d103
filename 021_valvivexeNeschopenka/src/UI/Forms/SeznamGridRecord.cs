/*
 * Holds one submission protocol as a row of the list grid. The constructor copies a Protokol's
 * fields, and the getters turn raw values into display values. State letters become Czech labels,
 * the type string becomes a CsszTypPodani, the 1.1.1900 sentinel becomes null, and a bare birth
 * number gets a slash. DetailJson starts null and is set from outside; DetailCtn reads it.
 */
using System;
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using Newtonsoft.Json.Linq;

namespace valvivex.eNeschopenka.UI.Forms
{
    [ComVisible(false)]
    public class SeznamGridRecord : ISeznamGridRecord, IDisposable
    {
        /// <summary>
        /// Allocates a consumer contract on every read. Throws ArgumentException naming the type
        /// when no contract exists.
        /// </summary>
        public CsszFunctionID CsszFunctionID
        {
            get
            {
                ISoapConsumerContract consumerContract = ConsumerManager.AllocationSoap(TypPodani, false);
                if (consumerContract == null)
                    throw new ArgumentException(TypPodani.ToString());
                return consumerContract.ID;
            }
        }

        public int ProtokolID { get; }

        public CsszTypPodani TypPodani
        {
            get
            {
                CsszTypPodani type;
                // A null or unparseable type string falls back to RDPN1.
                return Enum.TryParse(_typPodani, out type) ? type : CsszTypPodani.RDPN1;
            }
        }

        private string _typPodani { get; set; }

        public string Stav
        {
            get
            {
                switch (_stav)
                {
                    case "S": return "Odesíláno";
                    case "F": return "Chyba";
                    case "O": return "OK";
                    case "B": return "Blokováno";
                    case "X": return "Blokováno automatem";
                    case "E": return "Exportováno";
                    case "P": return "Vytištěno";
                    default: return "???";
                }
            }
            // The setter ignores the value; StavID is the writable form.
            set { }
        }

        public string StavID
        {
            get => _stav;
            set => _stav = value;
        }

        public string CisloDPN { get; private set; } = "";

        public string CsszEvidCislo { get; private set; } = "";

        /// <summary>
        /// The sentinel means "no date"; DatumPodani returns null while the field still holds it.
        /// </summary>
        private DateTime _datumPodani = DateTime.Parse("1.1.1900");

        public DateTime? DatumPodani
        {
            get
            {
                DateTime? v = null;
                if (_datumPodani != DateTime.Parse("1.1.1900"))
                {
                    v = _datumPodani;
                }
                return v;
            }
        }

        public string Ico { get; private set; } = "";

        public string Icpe { get; private set; } = "";

        private char[] chars = new char[] { '.', '-' };

        private string _rc { get; set; } = "";

        /// <summary>
        /// Values that already contain '.' or '-' are returned unchanged. Otherwise a slash goes
        /// after the sixth character, for example "1234567890" gives "123456/7890". A value shorter
        /// than six characters makes Substring throw, the exception is swallowed, and the result is
        /// "". Null or empty also gives "".
        /// </summary>
        public string RC
        {
            get
            {
                string rc = "";
                try
                {
                    if (_rc != null)
                    {
                        if (_rc.IndexOfAny(chars) > -1)
                            rc = _rc;
                        else if (_rc != "")
                            rc = _rc.Substring(0, 6) + "/" + _rc.Substring(6);
                    }
                }
                catch { }
                return rc;
            }
            private set { _rc = value; }
        }

        public string IDAisUser { get; private set; } = "";

        /// <summary>
        /// Same sentinel as _datumPodani; DatumOdeslani maps it to null.
        /// </summary>
        private DateTime _datumOdeslani = DateTime.Parse("1.1.1900");

        public DateTime? DatumOdeslani
        {
            get
            {
                DateTime? v = null;
                if (_datumOdeslani != DateTime.Parse("1.1.1900"))
                {
                    v = _datumOdeslani;
                }
                return v;
            }
        }

        public string Uzivatel { get; private set; } = "";

        public string Pacient { get; private set; } = "";

        public string Cinnost { get; private set; } = "";

        public JObject DetailJson { get; set; }

        public string CsszXml { get; private set; }

        private string _stav;

        internal SeznamGridRecord(Protokol values)
        {
            ProtokolID = values.IdProtokol;
            CisloDPN = values.CisloDpn;
            _stav = values.Stav;
            Ico = values.Ico;
            Icpe = values.Icpe;
            RC = values.Rc;
            IDAisUser = values.IdAisUzivatele;
            // The evidence number is stored upper-cased, and null becomes "".
            CsszEvidCislo = values.CsszEvidCislo != null ? values.CsszEvidCislo.ToUpper() : "";
            _typPodani = values.TypPodani;
            _datumOdeslani = values.CasovaZnacka;
            _datumPodani = values.DatumPodani;
            Uzivatel = values.Lekar;
            // Surname first, then first name, separated by one space.
            Pacient = values.Prijmeni + " " + values.Jmeno;
            // A null or empty activity is shown as "Podání".
            Cinnost = !string.IsNullOrEmpty(values.Cinnost) ? values.Cinnost : "Podání";
            DetailJson = null;
            CsszXml = values.CsszXml;
        }

        public void Dispose()
        {
            System.GC.SuppressFinalize(true);
        }
    }
}
