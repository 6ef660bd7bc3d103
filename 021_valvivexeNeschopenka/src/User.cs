/*
 * Builds the identity and request header for one send from the user XML and a SOAP consumer. The
 * constructor first registers the instance as ComStarter.Core.User. It then reads SWNazev, the
 * ICPE at the consumer's own XPath and ServerID, and throws CsszException with
 * AppErrorBadFormatUserXml when any of them is missing. Finally it fills PozadavekHlavicka from
 * required and optional elements. The certificate properties read through to UserXml, whose
 * lifetime stays with the caller.
 */
namespace valvivex.eNeschopenka {
    using valvivex.eNeschopenka.dto;
    using valvivex.eNeschopenka.Helpers;
    using valvivex.eNeschopenka.logger;
    using valvivex.eNeschopenka.Services.SoapServiceClients;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Xml;

    [ComVisible(false)]
    [Guid("4BA1BEAC-08E9-4954-8ED8-CD009B4B88D5")]
    public class User : IDisposable {

        #region ATTRIBUTES

        /// <summary>
        /// cesta k XML souboru s parametry pro komunikaci
        /// </summary>
        private string icpe;

        #endregion

        #region PROPERTIES

        public Boolean Disposing { get; private set; } = false;

        public string SWNazev { get { return UserXml.SwNazev; } }

        /// <summary>
        /// Holds the value read at consumer.IcpeXPath, which also becomes KlientId in the header.
        /// </summary>
        public string Icpe {
            get {
                return icpe;
            }
            private set {
                icpe = value;
            }
        }

        /// <summary>
        /// True when the SignRequired text converts to true with ToBool.
        /// </summary>
        public bool SignXml {
            get;
            private set;
        }
        /// <summary>
        /// Built from the ServerID element, and the constructor throws when that element is
        /// missing.
        /// </summary>
        public ServerID ServerID {
            get;
            private set;
        }
        public UserXml UserXml {
            get;
            private set;
        }

        public PozadavekHlavicka PozadavekHlavicka { get; private set; }

        #endregion

        #region DECLARE

        /// <summary>
        /// Vytvoření objektu na základě struktury XML souboru
        /// </summary>
        /// <param name="xmlUser">XML dokument se strukturou <seealso cref="Uzivatel.xml"/></param>
        public User(UserXml xmlUser, ISoapConsumerContract consumer, IServerIDInitializeDoc initializeXml) {

            Logger.Method(ssIntf);

            UserXml = xmlUser;

            // Set before the checks below, so ComStarter.Core.User already points to this instance
            // even when the constructor throws.
            ComStarter.Core.User = this;

            XmlDocument systemObj = xmlUser.XmlUser;

            // SWNazev must be present, but the value read here is not stored. SWNazev later reads
            // it again from UserXml.
            if (!systemObj.ElementExists(@".//*/SWNazev", out string swnazev)) {
                throw new CsszException(CsszErrors.AppErrorBadFormatUserXml, @"Chybí nebo není naplněn element 'SWNazev'");
            }

            // The XPath comes from the consumer, so each consumer can keep its ICPE in a different
            // element.
            if (!systemObj.ElementExists(consumer.IcpeXPath, out string icpe2)) {
                throw new CsszException(CsszErrors.AppErrorBadFormatUserXml, @"Chybí nebo není naplněn element 'Icpe'.");
            }
            Icpe = icpe2;

            if (!systemObj.ElementExists(@".//*/ServerID", out int? serverID)) {
                throw new CsszException(CsszErrors.AppErrorBadFormatUserXml, @"Chybí nebo není naplněn element 'ServerID'.");
            }
            ServerID = new ServerID(serverID.Value);

            // SignRequired is optional, and the result of the lookup is not checked.
            systemObj.ElementExists(@".//*/SignRequired", out string signRequired);
            SignXml = signRequired.ToBool();

            // The consumer ID is the header's constructor argument. The certificate number is the
            // upper-cased hash from the SSLCertifikat section, taken from the cached
            // SslCertificateInfo.
            PozadavekHlavicka = new PozadavekHlavicka(consumer.ID.ToString()) {
                KlientInfoElem = {
                    KlientId = Icpe,
                    OrganizaceInfoElem={
                        CisloCertifikatu = xmlUser.SslCertificateInfo.HashString
                    }
                }
            };
            // Optional PZS values are assigned only when their element exists, and the header
            // defaults stay in place otherwise.
            systemObj.AssignIfExists(@".//*/PZS/DuvodUcel", (string v) => PozadavekHlavicka.PozadavekInfoElem.DuvodUcel = v);
            systemObj.AssignIfExists(@".//*/PZS/Popis", (string v) => PozadavekHlavicka.PozadavekInfoElem.Popis = v);
            // PodpisUzivatele is the fallback when PZS/JmenoUzivatele is absent. With neither
            // element present, the name is null.
            if (!systemObj.ElementExists(@".//*/PZS/JmenoUzivatele", out string jmenoUzivatele)) {
                systemObj.ElementExists(@".//*/PodpisUzivatele", out jmenoUzivatele);
            }
            PozadavekHlavicka.KlientInfoElem.JmenoUzivatele = jmenoUzivatele?.Trim();
            systemObj.AssignIfExists(@".//*/PZS/NazevOrganizace", (string v) => PozadavekHlavicka.KlientInfoElem.OrganizaceInfoElem.NazevOrganizace = v);
            systemObj.AssignIfExists(@".//*/PZS/Ico", (string v) => PozadavekHlavicka.KlientInfoElem.OrganizaceInfoElem.ICO = v);
            systemObj.AssignIfExists(@".//*/PZS/VS", (string v) => PozadavekHlavicka.KlientInfoElem.OrganizaceInfoElem.VariabilniSymbol = v);
            systemObj.AssignIfExists(@".//*/PZS/DatovaSchranka", (string v) => PozadavekHlavicka.KlientInfoElem.IdentifikatorDatoveSchranky = v);
        }

        #endregion

        /// <summary>
        /// Drops references only. UserXml is not disposed here, so the object passed in stays
        /// usable.
        /// </summary>
        public void Dispose() {
            if (Disposing) {
                return;
            }
            Disposing = true;
            PozadavekHlavicka = null;
            UserXml = null;
            Logger.Result(ssIntf);
        }

        /// <summary>
        /// A switch named after the type in lower case, user, with default value 0. It is passed to
        /// Logger.Method and Logger.Result.
        /// </summary>
        internal static BooleanSwitch ssIntf = new BooleanSwitch(typeof(User).Name.ToLowerInvariant(), $@"Protokoluje rozhraní {typeof(User)}", "0");

        /// <summary>
        /// Read from UserXml on each access, and UserXml is null after Dispose.
        /// </summary>
        public CertificateInfo UserCertificate {
            get {
                return UserXml.UserCertificate;
            }
        }

        public CertificateInfo SslClientCertificate {
            get {
                return UserXml.SslCertificateInfo;
            }
        }
    }
}
