/*
 * Holds certificate and certificate-rule rows, a configuration that groups rules, and a set of
 * optional trade filter criteria, all as XML-serializable classes. Each row class has a Fill
 * method that copies named columns from a data record through the DB helpers. The rule row reads
 * two of its values with helpers that are also given a second column name, so it can be filled
 * from either column set.
 */
using System;
using System.Data;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace ETrzbyServer.Persistence {
    [Serializable]
    [XmlRoot(ElementName = "DbCertificateRecord", Namespace = "", IsNullable = false)]
    public class DbCertificateRecord {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object before
        /// setting its properties.
        /// </summary>
        public DbCertificateRecord() { }

        public string Tag { get; set; }
        public string Thumbprint { get; set; }
        public string Issuer { get; set; }
        public string Serial { get; set; }
        public string Subject { get; set; }
        public DateTime NotAfter { get; set; }
        public string FriendlyName { get; set; }
        public DateTime Created { get; set; }
        public string AuthUser { get; set; }

        /// <summary>
        /// Fill sets every property except Tag, which keeps whatever the caller assigned. Each
        /// listed column must exist in the record, because looking up an unknown name through the
        /// indexer fails.
        /// </summary>
        public void Fill(IDataRecord dr) {
            Thumbprint = DB.Get<string>(dr["thumbprint"]);
            Issuer = DB.Get<string>(dr["issuer"]);
            Serial = DB.Get<string>(dr["serial"]);
            Subject = DB.Get<string>(dr["subject"]);
            NotAfter = DB.Get<DateTime>(dr["notafter"]);
            FriendlyName = DB.Get<string>(dr["friendlyname"]);
            Created = DB.Get<DateTime>(dr["created"]);
            AuthUser = DB.Get<string>(dr["authuser"]);
        }
    }

    [Serializable]
    [XmlRoot(ElementName = "DbCertificateRuleRecord", Namespace = "", IsNullable = false)]
    public class DbCertificateRuleRecord {
        public DbCertificateRuleRecord() { }

        public string Tag { get; set; }
        public string CertThumbprint { get; set; }
        public string CertIssuer { get; set; }
        public string CertSerial { get; set; }
        public string CertSubject { get; set; }
        public DateTime CertNotAfter { get; set; }
        public string CertFriendlyName { get; set; }
        public string eic_popl { get; set; }
        public int? id_jednotky { get; set; }
        public string id_pokl { get; set; }

        public void Fill(IDataRecord dr) {
            CertThumbprint = DB.Get<string>(dr["certthumbprint"]);
            CertIssuer = DB.Get<string>(dr["certissuer"]);
            CertSerial = DB.Get<string>(dr["certserial"]);
            CertSubject = DB.Get<string>(dr["certsubject"]);
            CertNotAfter = DB.Get<DateTime>(dr["certnotafter"]);
            CertFriendlyName = DB.Get<string>(dr["certfriendlyname"]);
            // dic_popl is passed as the second column name for eic_popl, and id_provoz for
            // id_jednotky.
            eic_popl = DB.GetWithFallback<string>(dr, "eic_popl", "dic_popl");
            // id_jednotky is int?, so the nullable helper can leave it null instead of forcing a
            // number.
            id_jednotky = DB.GetNullableWithFallback<int>(dr, "id_jednotky", "id_provoz");
            id_pokl = DB.Get<string>(dr["id_pokl"]);
        }
    }

    [Serializable]
    [XmlRoot(ElementName = "DbServerConfiguration", Namespace = "", IsNullable = false)]
    public class DbServerConfiguration {
        /// <summary>
        /// The list is created once and has no setter, so callers add to it rather than replace it.
        /// XmlSerializer also fills a get-only collection like this by adding items to it.
        /// </summary>
        private readonly System.Collections.Generic.List<DbCertificateRuleRecord> _certificateRules
            = new System.Collections.Generic.List<DbCertificateRuleRecord>();

        public DbServerConfiguration() { }

        public string Tag { get; set; }

        public System.Collections.Generic.List<DbCertificateRuleRecord> CertificateRules {
            get { return _certificateRules; }
        }
    }

    [Serializable]
    [XmlRoot(ElementName = "DbTrzbaFilter", Namespace = "", IsNullable = false)]
    public class DbTrzbaFilter {
        public DbTrzbaFilter() { }

        /// <summary>
        /// Every criterion is nullable or a reference, so each one can be left unset.
        /// </summary>
        public Guid? GUID { get; set; }
        public string eic_popl { get; set; }
        public int? id_jednotky { get; set; }
        public string id_pokl { get; set; }
        public string porad_cis { get; set; }
        public DateTime? dat_trzby_od { get; set; }
        public DateTime? dat_trzby_do { get; set; }
        public string pok { get; set; }
        public bool? Closed { get; set; }
        public bool? Suspended { get; set; }
        public string AuthUser { get; set; }
    }
}

#pragma warning restore 1591
