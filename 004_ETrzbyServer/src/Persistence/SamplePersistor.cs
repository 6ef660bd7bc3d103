/*
 * Keeps an in-memory store behind IPersistor, shared by the whole process: certificates,
 * certificate rules, sales (Trzba) rows, their messages (Zprava) and the warnings (Varovani)
 * attached to messages, all in static lists seeded with sample rows. Every read returns clones and
 * every save stores a clone, so callers never hold references into the store. Optimistic
 * concurrency rides on each record's Tag string of name=value pairs, whose TS entry comes from one
 * shared counter. Saves of existing Trzba, Zprava and Varovani rows must carry the TS they were
 * loaded with, and a configuration save must carry the row count and highest TS. Saves of messages
 * and warnings check that the parent row exists, and deletes cascade from Trzba to Zprava to
 * Varovani.
 */
using VALVIVEX.Tools.Helpers;
using ETrzbyServer.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace ETrzbyServer.Persistence
{
    /// <summary>
    /// Instances hold no state of their own because every field is static, so two instances share
    /// and can overwrite the same data. The tenant argument is only checked for null, so every
    /// tenant sees the same rows.
    /// </summary>
    internal class SamplePersistor : IPersistor
    {
        /// <summary>
        /// Guards the Trzba, Zprava, Varovani and certificate lists. Certificate rules are guarded
        /// by locking the rule list itself, so the two groups of methods don't block each other.
        /// </summary>
        private static readonly object _lockObj = new object();

        #region Sample data

        #region Certificates

        /// <summary>
        /// Sample certificates. SaveCertificate finds and replaces entries by thumbprint, ignoring
        /// case, and LoadCertificates returns clones in list order.
        /// </summary>
        private static readonly List<DbCertificateRecord> _certificates = new List<DbCertificateRecord>(3)
        {
            new DbCertificateRecord
            {
                Thumbprint = "AFBDC4301BECF7196F6109F163404F9921881556",
                Issuer = @"C=CZ, OID.2.5.4.97=NTRCZ-19122063, O=Správa státních služeb vytvářejících důvěru, CN=playground EETv2 NCA SubCA RSA 05/2026",
                Serial = @"15584C0A86BB6E65CC5C7097792CB26481A9A6AC",
                Subject = @"C=CZ, CN=CZ00000019, Description=pravnicka osoba",
                NotAfter = new DateTime(2027, 5, 14, 11, 40, 23, DateTimeKind.Local),
                Created = new DateTime(2026, 7, 10, 12, 4, 59, DateTimeKind.Local),
                AuthUser = @"EXAMPLE\jdoe"
            },

            new DbCertificateRecord
            {
                Thumbprint = "F63F8488127C9DB797730FD1BA685045FDA6D3AA",
                Issuer = @"C=CZ, OID.2.5.4.97=NTRCZ-19122063, O=Správa státních služeb vytvářejících důvěru, CN=playground EETv2 NCA SubCA RSA 05/2026",
                Serial = @"15584C0A86BB6E65CC5C7097792CB26481A9A6AD",
                Subject = @"C=CZ, CN=CZ683555118, Description=cislo platce",
                NotAfter = new DateTime(2027, 5, 14, 11, 43, 39, DateTimeKind.Local),
                Created = new DateTime(2026, 7, 10, 12, 10, 59, DateTimeKind.Local),
                AuthUser = @"EXAMPLE\jdoe"
            },

            new DbCertificateRecord
            {
                Thumbprint = "CA1B0057E0A0DBAAD63DCD60D2DCDC46F5AC6C7B",
                Issuer = @"C=CZ, OID.2.5.4.97=NTRCZ-19122063, O=Správa státních služeb vytvářejících důvěru, CN=playground EETv2 NCA SubCA RSA 05/2026",
                Serial = @"15584C0A86BB6E65CC5C7097792CB26481A9A6AE",
                Subject = @"C=CZ, CN=CZ8551015704, Description=fyzicka osoba",
                NotAfter = new DateTime(2027, 5, 14, 11, 45, 19, DateTimeKind.Local),
                Created = new DateTime(2026, 7, 10, 12, 12, 59, DateTimeKind.Local),
                AuthUser = @"EXAMPLE\jdoe"
            }
        };

        /// <summary>
        /// Each sample rule gets a Tag with a fresh GUID and a TS from GetNextTS. Static field
        /// initializers run in textual order, so these rules take TS 1, 2 and 3. The _lastTS
        /// declaration further down has no initializer, so its value is not reset after these
        /// calls.
        /// </summary>
        private static readonly List<DbCertificateRuleRecord> _certificateRules = new List<DbCertificateRuleRecord>(3)
        {
            new DbCertificateRuleRecord
            {
                CertThumbprint = "AFBDC4301BECF7196F6109F163404F9921881556",
                CertIssuer = @"C=CZ, OID.2.5.4.97=NTRCZ-19122063, O=Správa státních služeb vytvářejících důvěru, CN=playground EETv2 NCA SubCA RSA 05/2026",
                CertSerial = @"15584C0A86BB6E65CC5C7097792CB26481A9A6AC",
                CertSubject = @"C=CZ, CN=CZ00000019, Description=pravnicka osoba",
                CertNotAfter = new DateTime(2027, 5, 14, 11, 40, 23, DateTimeKind.Local),
                eic_popl = "CZ00000019",
                Tag = $"GUID={Guid.NewGuid():N};TS={GetNextTS()}"
            },

            new DbCertificateRuleRecord
            {
                CertThumbprint = "F63F8488127C9DB797730FD1BA685045FDA6D3AA",
                CertIssuer = @"C=CZ, OID.2.5.4.97=NTRCZ-19122063, O=Správa státních služeb vytvářejících důvěru, CN=playground EETv2 NCA SubCA RSA 05/2026",
                CertSerial = @"15584C0A86BB6E65CC5C7097792CB26481A9A6AD",
                CertSubject = @"C=CZ, CN=CZ683555118, Description=cislo platce",
                CertNotAfter = new DateTime(2027, 5, 14, 11, 43, 39, DateTimeKind.Local),
                eic_popl = "CZ683555118",
                Tag = $"GUID={Guid.NewGuid():N};TS={GetNextTS()}"
            },

            new DbCertificateRuleRecord
            {
                CertThumbprint = "CA1B0057E0A0DBAAD63DCD60D2DCDC46F5AC6C7B",
                CertIssuer = @"C=CZ, OID.2.5.4.97=NTRCZ-19122063, O=Správa státních služeb vytvářejících důvěru, CN=playground EETv2 NCA SubCA RSA 05/2026",
                CertSerial = @"15584C0A86BB6E65CC5C7097792CB26481A9A6AE",
                CertSubject = @"C=CZ, CN=CZ8551015704, Description=fyzicka osoba",
                CertNotAfter = new DateTime(2027, 5, 14, 11, 45, 19, DateTimeKind.Local),
                eic_popl = "CZ8551015704",
                Tag = $"GUID={Guid.NewGuid():N};TS={GetNextTS()}"
            },
        };

        #endregion //Certificates

        #region Trzby
        /// <summary>
        /// Sample sales rows, whose TS values continue the counter with 4 and 5. The first row is
        /// the parent of all three sample messages.
        /// </summary>
        private static readonly List<DbTrzbaRecord> _trzbaRecords = new List<DbTrzbaRecord>(2)
        {
            new DbTrzbaRecord
            {
                GUID = new Guid("87540D9F-5602-40AC-9112-E1EAF0B24766"),
                Tag = $"TS={GetNextTS()}",
                eic_popl = "CZ00000019",
                id_jednotky = 11111,
                id_pokl = "Recepce-1",
                porad_cis = "A001",
                dat_trzby = new DateTime(2016, 12, 27, 19, 24, 12, DateTimeKind.Local),
                celk_trzba = 15.00M,
                pok = @"c167af62-f7b3-4a8d-b911-7b5627683689-ff",
                dat_prij = new DateTime(2016, 12, 27, 19, 33, 15, DateTimeKind.Local),
                Created = new DateTime(2016, 12, 27, 19, 33, 11, DateTimeKind.Local),
                Closed = true,
                Suspended = true,
                AuthUser = @"EXAMPLE\jdoe",
                ClientMachineName = "pc01.example",
            },

            new DbTrzbaRecord
            {
                GUID = new Guid("D6754883-7A2A-4059-81D4-A44E01426589"),
                Tag = $"TS={GetNextTS()}",
                eic_popl = "CZ00000019",
                id_jednotky = 11,
                id_pokl = "Pokl_cis. 12",
                porad_cis = "A001-3",
                dat_trzby = new DateTime(2017, 1, 3, 18, 12, 24, DateTimeKind.Local),
                celk_trzba = 34113.00M,
                UseTestPortal = true,
                Created = new DateTime(2017, 1, 3, 18, 12, 25, DateTimeKind.Local),
                Closed = true,
                Suspended = true,
                AuthUser = @"EXAMPLE\jdoe",
                ClientMachineName = "pc01.example"
            }
        };
        #endregion

        #region Zpravy
        /// <summary>
        /// Sample messages for the first Trzba row. The initializer can read _trzbaRecords[0] only
        /// because that field is declared, and so initialized, above this one. Their uuid_zpravy
        /// values are random in each process.
        /// </summary>
        private static readonly List<DbZpravaRecord> _zpravaRecords = new List<DbZpravaRecord>(2)
        {
            new DbZpravaRecord
            {
                uuid_zpravy = Guid.NewGuid(),
                Tag = $"TS={GetNextTS()}",
                GUID_Trzba = _trzbaRecords[0].GUID,
                dat_odesl = new DateTime(2016, 12, 27, 19, 33, 47, DateTimeKind.Local),
                prvni_zaslani = true,
                CertThumbprint = "AFBDC4301BECF7196F6109F163404F9921881556",
                RESP_type = ProcessingResultEnumType.PortalTimeoutExpired,
                RESP_ExceptionMessage = "Platnost operace vypršela",
                RESP_test = true
            },

            new DbZpravaRecord
            {
                uuid_zpravy = Guid.NewGuid(),
                Tag = $"TS={GetNextTS()}",
                GUID_Trzba = _trzbaRecords[0].GUID,
                dat_odesl = new DateTime(2016, 12, 27, 20, 33, 47, DateTimeKind.Local),
                prvni_zaslani = true,
                CertThumbprint = "AFBDC4301BECF7196F6109F163404F9921881556",
                RESP_type = ProcessingResultEnumType.PortalErrorReceived,
                RESP_dat_odmit = new DateTime(2016, 12, 27, 20, 33, 49, DateTimeKind.Local),
                RESP_kod = -1,
                RESP_Chyba = "Docasna technicka chyba zpracovani – odeslete prosim datovou zpravu pozdeji"
            }, 
        };

        /// <summary>
        /// Finishes the seed data after all field initializers have run. It copies each answered
        /// message's own uuid into RESP_uuid_zpravy as a hyphenated string and adds a third
        /// message. It then builds the warnings, which point at that third message and so could not
        /// be written as an initializer above it.
        /// </summary>
        static SamplePersistor() {
            // Sets the second message's response uuid to its own id in "D" form: 32 hex digits
            // grouped 8-4-4-4-12 with hyphens.
            _zpravaRecords[_zpravaRecords.Count - 1].RESP_uuid_zpravy = _zpravaRecords[_zpravaRecords.Count - 1].uuid_zpravy.ToString("D");
            _zpravaRecords.Add(new DbZpravaRecord
            {
                uuid_zpravy = Guid.NewGuid(),
                Tag = $"TS={GetNextTS()}",
                GUID_Trzba = _trzbaRecords[0].GUID,
                dat_odesl = new DateTime(2016, 12, 27, 21, 33, 47, DateTimeKind.Local),
                prvni_zaslani = true,
                CertThumbprint = "AFBDC4301BECF7196F6109F163404F9921881556",
                RESP_type = ProcessingResultEnumType.PokReceived,
                RESP_dat_prij = new DateTime(2016, 12, 27, 21, 33, 49, DateTimeKind.Local),
                RESP_pok = "c167af62-f7b3-4a8d-b911-7b5627683689-ff"
            });
            // Does the same for the message just added, which is now the last one, at index 2.
            _zpravaRecords[_zpravaRecords.Count - 1].RESP_uuid_zpravy = _zpravaRecords[_zpravaRecords.Count - 1].uuid_zpravy.ToString("D");

            // Both warnings refer to _zpravaRecords[2], the message added above. Their TS values
            // are the last ones taken at start-up (the third message took 8, the warnings take 9
            // and 10), so the counter reads 10 once the type is initialized.
            _varovaniRecords = new List<DbVarovaniRecord>(2)
            {
                new DbVarovaniRecord
                {
                    Tag = $"GUID={Guid.NewGuid():N};TS={GetNextTS()}",
                    uuid_zpravy = _zpravaRecords[2].uuid_zpravy,
                    kod_varov = 1,
                    Varovani = "EIC poplatnika v datove zprave se neshoduje s EIC v certifikatu"
                },

                new DbVarovaniRecord
                {
                    Tag = $"GUID={Guid.NewGuid():N};TS={GetNextTS()}",
                    uuid_zpravy = _zpravaRecords[2].uuid_zpravy,
                    kod_varov = 2,
                    Varovani = "Chybny format EIC poverujiciho poplatnika"
                }
            };
        }

        #endregion
        #region Varovani
        /// <summary>
        /// Assigned only in the static constructor. DeleteTrzbaRecord and DeleteZpravaRecord remove
        /// entries from it when their parent message is deleted.
        /// </summary>
        private static readonly List<DbVarovaniRecord> _varovaniRecords;

        /// <summary>
        /// The last timestamp handed out. It is shared by all record kinds, so TS values are unique
        /// across the whole store, not per list.
        /// </summary>
        private static int _lastTS;
        /// <summary>
        /// Interlocked.Increment gives each call a distinct, increasing value even outside a lock,
        /// and the int result widens to long. The first call returns 1.
        /// </summary>
        private static long GetNextTS() { return Interlocked.Increment(ref _lastTS); }

        #endregion

        #endregion

        #region Common helper methods

        /// <summary>
        /// Reads one value from a Tag string of name=value pairs separated by ';'. A missing or
        /// blank tag, or a tag without the name, gives default(T): 0 for numbers and Guid.Empty for
        /// Guid, which callers treat as "no timestamp" or "no identity yet". The name is matched
        /// case-sensitively and whole, so looking up "TS" in "OrgCount=3;MaxTS=5" finds nothing,
        /// while in "GUID=ab12;TS=7" it yields 7. A value that can't be converted makes the parse
        /// throw.
        /// </summary>
        private static T Get<T>(string name,  string tag)
        {
            if (String.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException("name");

            if (!String.IsNullOrWhiteSpace(tag))
            {
                //Get value in tag like TagName=TagValue, ... 
                //(find whole word name and following '=')
                const string regexFormat = @"(;|^)\s*{0}\s*=\s*(?<val>[^;]*)";

                // Regex.Escape makes any special characters in the name literal. The value group
                // takes everything up to the next ';' or the end of the tag, and whitespace is
                // allowed around the name and before the value.
                var regex = regexFormat.Replace("{0}", Regex.Escape(name));
                var match = Regex.Match(tag, regex);
                if (match.Success)
                {
                    // Result expands the named group, which is the raw text after '='.
                    var strVal = match.Result("${val}");

                    object val;
                    // Convert.ChangeType can't turn a string into a Guid, so Guid is parsed by its
                    // constructor. The GUIDs written here use the 32-digit "N" format, which that
                    // constructor accepts.
                    if (typeof(T) == typeof(Guid))
                        val = new Guid(strVal);
                    else
                        val = Convert.ChangeType(strVal, typeof(T), CultureInfo.InvariantCulture);
                    return (T)val;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Returns true when a Trzba row meets every criterion set in the filter. Null nullable
        /// fields and null or empty strings mean "any". Strings compare by ordinal equality
        /// ignoring case, so a filter id_pokl of "recepce-1" matches "Recepce-1".
        /// </summary>
        private static bool ConformsFilter(DbTrzbaRecord rec, DbTrzbaFilter filter)
        {
            if (rec == null)
                throw new ArgumentNullException("rec");

            if (filter == null)
                throw new ArgumentNullException("filter");

            if (filter.GUID.HasValue)
                if (filter.GUID.Value != rec.GUID)
                    return false;

            if (!String.IsNullOrEmpty(filter.eic_popl))
                if (!String.Equals(filter.eic_popl, rec.eic_popl, StringComparison.OrdinalIgnoreCase))
                    return false;

            if (filter.id_jednotky.HasValue)
                if (filter.id_jednotky.Value != rec.id_jednotky)
                    return false;

            if (!String.IsNullOrEmpty(filter.id_pokl))
                if (!String.Equals(filter.id_pokl, rec.id_pokl, StringComparison.OrdinalIgnoreCase))
                    return false;

            if (!String.IsNullOrEmpty(filter.porad_cis))
                if (!String.Equals(filter.porad_cis, rec.porad_cis, StringComparison.OrdinalIgnoreCase))
                    return false;

            // dat_trzby_od is an inclusive lower bound.
            if (filter.dat_trzby_od.HasValue)
                if (filter.dat_trzby_od.Value > rec.dat_trzby)
                    return false;

            if (filter.dat_trzby_do.HasValue)
                if (filter.dat_trzby_do.Value < rec.dat_trzby)
                    return false;

            // The upper bound is exclusive unless it equals the lower bound. With od = do = 10:00,
            // a row at 10:00 passes. With od = 09:00 and do = 10:00, that row is rejected. With
            // only do = 10:00 set, it is also rejected, because the null od differs from do.
            if (filter.dat_trzby_do.HasValue)
                if (filter.dat_trzby_do.Value == rec.dat_trzby)
                    if (filter.dat_trzby_do != filter.dat_trzby_od)
                        return false;

            if (!String.IsNullOrEmpty(filter.pok))
                if (!String.Equals(filter.pok, rec.pok, StringComparison.OrdinalIgnoreCase))
                    return false;

            if (filter.Closed.HasValue)
                if (filter.Closed.Value != rec.Closed)
                    return false;

            if (filter.Suspended.HasValue)
                if (filter.Suspended.Value != rec.Suspended)
                    return false;

            if (!String.IsNullOrEmpty(filter.AuthUser))
                if (!String.Equals(filter.AuthUser, rec.AuthUser, StringComparison.OrdinalIgnoreCase))
                    return false;

            return true;
        }

        #endregion

        #region IPersistance members

        /// <summary>
        /// Always returns the same single tenant, so no lock is needed.
        /// </summary>
        public Tenant[] GetTenants(object state)
        {
            return new Tenant[]
            {
                new Tenant("SAMPLE", "sample://localhost/dentist32/dentist32_ostra")
            };
        }

        /// <summary>
        /// Returns cloned certificate rules plus a Tag "OrgCount=N;MaxTS=M" with the number of
        /// rules and the highest TS among them. SaveServerConfiguration compares both against the
        /// live list to detect a save made in between. With the seed data this gives
        /// OrgCount=3;MaxTS=3.
        /// </summary>
        public DbServerConfiguration LoadServerConfiguration(Tenant tenant, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            // Rules are guarded by locking the list itself rather than _lockObj, as
            // SaveServerConfiguration does.
            lock (_certificateRules)
            {
                DbServerConfiguration result = new DbServerConfiguration();

                long currentMaxTS = 0;
                int orgCount = _certificateRules.Count;
                // orgCount is taken before the loop and written to the Tag, so it equals the
                // number of rules cloned.
                for (int index = 0; index < orgCount; index++)
                {
                    DbCertificateRuleRecord record = _certificateRules[index].Clone<DbCertificateRuleRecord>();
                    result.CertificateRules.Add(record);
                    // A rule tag without a TS reads as 0, so it never raises the maximum.
                    currentMaxTS = Math.Max(Get<long>("TS", record.Tag), currentMaxTS);
                }

                result.Tag = $"OrgCount={orgCount};MaxTS={currentMaxTS}";
                return result;
            }
        }

        /// <summary>
        /// Replaces the whole rule list with clones of the given rules. It first checks that every
        /// rule has a thumbprint and that no two rules share the (eic_popl, id_jednotky, id_pokl)
        /// key. Under the lock, it then throws UserDbConcurrencyException unless the stored count
        /// and highest TS still equal those in configuration.Tag. On success the caller's rule Tags
        /// and configuration.Tag are rewritten, so the same object can be saved again without
        /// reloading.
        /// </summary>
        public void SaveServerConfiguration(Tenant tenant, DbServerConfiguration configuration, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (configuration == null)
                throw new ArgumentNullException("configuration");

            foreach (DbCertificateRuleRecord rec in configuration.CertificateRules)
            {
                if (String.IsNullOrWhiteSpace(rec.CertThumbprint))
                    throw new ArgumentException("CertThumbprint is required", "configuration");
            }

            // Key equality ignores case in both strings and treats null as empty, so ("cz1", 5,
            // null) and ("CZ1", 5, "") count as the same key. id_jednotky must be equal, and null
            // equals only null.
            var griCertTable = new Dictionary<Tuple<string, int?, string>, bool>(new ComparisonBasedEqualityComparer<Tuple<string, int?, string>>((x, y) =>
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(x.Item1 ?? string.Empty, y.Item1 ?? string.Empty))
                    if (x.Item2 == y.Item2)
                        return StringComparer.OrdinalIgnoreCase.Equals(x.Item3 ?? string.Empty, y.Item3 ?? string.Empty);
                return false;
            }, (obj) =>
            {
                var hash1 = StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item1 ?? string.Empty);
                var hash2 = obj.Item2;
                return (hash1 ^ hash2) ?? 0 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item3 ?? string.Empty);
            }));
            foreach (DbCertificateRuleRecord rec in configuration.CertificateRules)
            {
                var key = new Tuple<string, int?, string>(rec.eic_popl, rec.id_jednotky, rec.id_pokl);
                // The first duplicate key stops the save before anything is changed.
                if (griCertTable.ContainsKey(key))
                    throw new ArgumentException($"UNIQUE constraint violation: eic_popl='{rec.eic_popl}', id_jednotky='{rec.id_jednotky}', id_pokl='{rec.id_pokl}'");
                griCertTable.Add(key, true);
            }

            lock (_certificateRules)
            {
                // Missing tag entries read as 0. A configuration that was never loaded therefore
                // passes only while the store holds no rules, for example right after an empty
                // list was saved.
                int rowCount = Get<int>("OrgCount", configuration.Tag);
                long maxTS = Get<long>("MaxTS", configuration.Tag);
                long currentMaxTS = 0;
                _certificateRules.ForEach(R => currentMaxTS = Math.Max(Get<long>("TS", R.Tag), currentMaxTS));
                // Example: a client that loaded OrgCount=3;MaxTS=3 fails here once another save
                // has left three rules with TS 11, 12 and 13, because 13 differs from 3 even
                // though the count is unchanged.
                if (_certificateRules.Count != rowCount || currentMaxTS != maxTS)
                    throw new UserDbConcurrencyException();

                //save a clone in data base
                var data = new List<DbCertificateRuleRecord>(configuration.CertificateRules.Count);
                long TS = 0;
                for (int i = 0; i < configuration.CertificateRules.Count; i++)
                {
                    DbCertificateRuleRecord rec = configuration.CertificateRules[i];
                    // A rule keeps the GUID from its Tag if it has one, and a rule new to the list
                    // gets a fresh one.
                    Guid guid = Get<Guid>("GUID", rec.Tag);
                    if (guid == default(Guid))
                        guid = Guid.NewGuid();
                    // Each rule takes its own TS in list order, so the last TS assigned is the
                    // highest and becomes MaxTS. With no rules, TS stays 0, which matches what an
                    // empty store reports on the next load.
                    TS = GetNextTS();
                    // The caller's record is updated before cloning, so the stored clone and the
                    // caller's copy carry the same Tag.
                    rec.Tag = $"GUID={guid:N};TS={TS}";
                    DbCertificateRuleRecord clone = rec.Clone<DbCertificateRuleRecord>(); // Store a clone in dataBase
                    data.Add(clone);
                }

                configuration.Tag = $"OrgCount={configuration.CertificateRules.Count};MaxTS={TS}";
                // The list is cleared only after all clones are built, so an exception in the loop
                // above leaves the old rules in place.
                _certificateRules.Clear();
                _certificateRules.AddRange(data);
            }
        }

        /// <summary>
        /// Inserts a new Trzba row, or replaces the one with the same GUID. Required fields are
        /// checked first. Then, under the lock, it checks uniqueness against the other rows and
        /// runs the TS check for an existing row, and finally stores a clone under a new TS.
        /// </summary>
        public void SaveTrzbaRecord(Tenant tenant, DbTrzbaRecord record, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (record == null)
                throw new ArgumentNullException("record");

            // The GUID is the row's identity for updates, deletes and the messages that refer to
            // it, so Guid.Empty is refused.
            if (record.GUID == Guid.Empty)
                throw new ArgumentException("GUID must be valid, non-empty Guid", "record");

            if (String.IsNullOrWhiteSpace(record.eic_popl))
                throw new ArgumentException("eic_popl is required", "record");

            if (String.IsNullOrWhiteSpace(record.id_pokl))
                throw new ArgumentException("id_pokl is required", "record");

            if (String.IsNullOrWhiteSpace(record.porad_cis))
                throw new ArgumentException("porad_cis is required", "record");

            if (String.IsNullOrWhiteSpace(record.AuthUser))
                throw new ArgumentException("AuthUser is required", "record");

            if (String.IsNullOrWhiteSpace(record.ClientMachineName))
                throw new ArgumentException("ClientMachineName is required", "record");

            lock (_lockObj)
            {
                // No other row (one with a different GUID) may share eic_popl and id_pokl
                // (ignoring case), id_jednotky and dat_trzby. The row being updated is excluded,
                // so saving it unchanged doesn't clash with itself.
                if (_trzbaRecords.Exists(R => R.GUID != record.GUID && // Ignore UNIQUE if GUID is modified
                    String.Equals(R.eic_popl, record.eic_popl, StringComparison.OrdinalIgnoreCase) &&
                    R.id_jednotky == record.id_jednotky &&
                    String.Equals(R.id_pokl, record.id_pokl, StringComparison.OrdinalIgnoreCase) &&
                    R.dat_trzby == record.dat_trzby))
                {
                    throw new ArgumentException($"UNIQUE constraint violation: eic_popl='{record.eic_popl}', id_jednotky='{record.id_jednotky}', id_pokl='{record.id_pokl}', dat_trzby='{record.dat_trzby}'");
                }

                if (_trzbaRecords.Exists(R => R.GUID != record.GUID && // Ignore UNIQUE if GUID is modified
                    String.Equals(R.eic_popl, record.eic_popl, StringComparison.OrdinalIgnoreCase) &&
                    R.id_jednotky == record.id_jednotky &&
                    String.Equals(R.id_pokl, record.id_pokl, StringComparison.OrdinalIgnoreCase) &&
                    String.Equals(R.porad_cis, record.porad_cis, StringComparison.OrdinalIgnoreCase) &&
                    R.dat_trzby == record.dat_trzby))
                {
                    throw new ArgumentException($"UNIQUE constraint violation: eic_popl='{record.eic_popl}', id_jednotky='{record.id_jednotky}', id_pokl='{record.id_pokl}', porad_cis='{record.porad_cis}'");
                }


                // A GUID not yet stored means an insert, and no TS is compared.
                int pos = _trzbaRecords.FindIndex(R => R.GUID == record.GUID);
                if (pos >= 0)
                {
                    DbTrzbaRecord R = _trzbaRecords[pos];
                    // The caller must send back the TS it loaded, so a copy loaded before another
                    // save of this row holds an older TS and is refused. A record with no Tag
                    // reads TS 0, which never matches because stored TS values start at 1.
                    long clientTS = Get<long>("TS", record.Tag);
                    long originalTS = Get<long>("TS", R.Tag);
                    if (clientTS != originalTS)
                        throw new UserDbConcurrencyException();
                }

                // The caller's record gets the new TS too, so it can be saved again without
                // reloading.
                record.Tag = $"TS={GetNextTS()}";
                DbTrzbaRecord clone = record.Clone<DbTrzbaRecord>(); // Store a clone in dataBase
                // An updated row is removed and appended, so the list order, and the order of load
                // results, follows the time of each row's last save.
                if (pos >= 0)
                    _trzbaRecords.RemoveAt(pos);
                _trzbaRecords.Add(clone);
            }
        }

        /// <summary>
        /// Returns clones of the rows that pass ConformsFilter, in list order. An empty filter
        /// returns every row.
        /// </summary>
        public DbTrzbaRecord[] LoadTrzbaRecords(Tenant tenant, DbTrzbaFilter filter, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (filter == null)
                throw new ArgumentNullException("filter");

            lock (_lockObj)
            {
                var result = new List<DbTrzbaRecord>();
                foreach (DbTrzbaRecord rec in _trzbaRecords)
                {
                    if (!ConformsFilter(rec, filter))
                        continue;
                    result.Add(rec.Clone<DbTrzbaRecord>());
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Results follow the order of guids. Unknown GUIDs are skipped, a GUID listed twice yields
        /// two clones, and an empty array gives an empty result.
        /// </summary>
        public DbTrzbaRecord[] LoadTrzbaRecordsByGuids(Tenant tenant, Guid[] guids, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (guids == null)
                throw new ArgumentNullException("guids");

            lock (_lockObj)
            {
                var result = new List<DbTrzbaRecord>();
                foreach (Guid guid in guids)
                {
                    DbTrzbaRecord rec = _trzbaRecords.Find(T => T.GUID == guid);
                    if (rec != null)
                        result.Add(rec.Clone<DbTrzbaRecord>());
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Counts with the same ConformsFilter test as LoadTrzbaRecords, so on the same data it
        /// equals the length of that method's result.
        /// </summary>
        public int LoadTrzbaRecordsCount(Tenant tenant, DbTrzbaFilter filter, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (filter == null)
                throw new ArgumentNullException("filter");

            lock (_lockObj)
            {
                int result = 0;
                foreach (DbTrzbaRecord rec in _trzbaRecords)
                {
                    if (!ConformsFilter(rec, filter))
                        continue;

                    result++;
                }
                return result;
            }
        }

        /// <summary>
        /// Deletes a Trzba row together with its messages and their warnings. An unknown GUID
        /// changes nothing and does not throw.
        /// </summary>
        public void DeleteTrzbaRecord(Tenant tenant, Guid guidTrzba, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                // Walking backwards lets RemoveAt drop a message without shifting the indices
                // still to be visited.
                for (int i = _zpravaRecords.Count - 1; i >= 0; i--) // cascade delete Varovani
                {
                    var zprava = _zpravaRecords[i];
                    if (zprava.GUID_Trzba == guidTrzba)
                    {
                        // Warnings are removed before their message, so no warning is left
                        // pointing at a deleted uuid_zpravy.
                        _varovaniRecords.RemoveAll(V => V.uuid_zpravy == zprava.uuid_zpravy);
                        _zpravaRecords.RemoveAt(i);
                    }
                }
                _trzbaRecords.RemoveAll(T => T.GUID == guidTrzba);
            }
        }

        /// <summary>
        /// Inserts a message, or replaces the one with the same uuid_zpravy. Its parent Trzba row
        /// must exist, and an existing message is replaced only when the caller's TS matches the
        /// stored one, as in SaveTrzbaRecord.
        /// </summary>
        public void SaveZpravaRecord(Tenant tenant, DbZpravaRecord record, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (record == null)
                throw new ArgumentNullException("record");

            if (record.uuid_zpravy == Guid.Empty)
                throw new ArgumentException("uuid_zpravy must be valid, non-empty Guid", "record");

            if (record.GUID_Trzba == Guid.Empty)
                throw new ArgumentException("GUID_Trzba must be valid, non-empty Guid", "record");

            lock (_lockObj)
            {
                int pos = _trzbaRecords.FindIndex(T => T.GUID == record.GUID_Trzba); //check FK, required record must exists
                if (pos < 0)
                    throw new ArgumentException(String.Format("Foreign key constraint violation - couldn't find Trzba with GUID = {0:N}", record.GUID_Trzba));

                // pos is reused here for the message's own position, and -1 means insert.
                pos = _zpravaRecords.FindIndex(R => R.uuid_zpravy == record.uuid_zpravy);
                if (pos >= 0)
                {
                    DbZpravaRecord R = _zpravaRecords[pos];
                    long clientTS = Get<long>("TS", record.Tag);
                    long originalTS = Get<long>("TS", R.Tag);
                    if (clientTS != originalTS)
                        throw new UserDbConcurrencyException();
                }

                record.Tag = $"TS={GetNextTS()}";
                DbZpravaRecord clone = record.Clone<DbZpravaRecord>(); // Store a clone in dataBase
                // As with Trzba rows, a replaced message moves to the end of the list, which sets
                // the order LoadZpravaRecords returns.
                if (pos >= 0)
                    _zpravaRecords.RemoveAt(pos);
                _zpravaRecords.Add(clone);
            }
        }

        /// <summary>
        /// Returns clones of all messages of one Trzba row, in list order. Guid.Empty or an unknown
        /// GUID gives an empty array.
        /// </summary>
        public DbZpravaRecord[] LoadZpravaRecords(Tenant tenant, Guid guidTrzba, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                var result = new List<DbZpravaRecord>();
                foreach (DbZpravaRecord rec in _zpravaRecords)
                {
                    if (rec.GUID_Trzba != guidTrzba)
                        continue;
                    result.Add(rec.Clone<DbZpravaRecord>());
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Returns a clone of the first message with the given uuid, or null when there is none.
        /// Saves replace a message that has the same uuid, so there is at most one match.
        /// </summary>
        public DbZpravaRecord LoadZpravaRecord(Tenant tenant, Guid uuid_zpravy, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                DbZpravaRecord result = null;
                foreach (DbZpravaRecord rec in _zpravaRecords)
                {
                    if (rec.uuid_zpravy != uuid_zpravy)
                        continue;

                    result = rec.Clone<DbZpravaRecord>();
                    break;
                }
                return result;
            }
        }

        /// <summary>
        /// Counts the same messages that LoadZpravaRecords would return for guidTrzba.
        /// </summary>
        public int LoadZpravaRecordsCount(Tenant tenant, Guid guidTrzba, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                int result = 0;
                foreach (DbZpravaRecord rec in _zpravaRecords)
                {
                    if (rec.GUID_Trzba != guidTrzba)
                        continue;

                    result++;
                }

                return result;
            }
        }

        /// <summary>
        /// Removes the message and its warnings, but the parent Trzba row stays. An unknown uuid
        /// changes nothing.
        /// </summary>
        public void DeleteZpravaRecord(Tenant tenant, Guid uuid_zpravy, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                _varovaniRecords.RemoveAll(R => R.uuid_zpravy == uuid_zpravy);
                _zpravaRecords.RemoveAll(R => R.uuid_zpravy == uuid_zpravy);
            }
        }

        /// <summary>
        /// Warnings have no key field of their own, so their identity lives in the GUID entry of
        /// Tag. A record with no GUID is inserted under a new one. A record whose GUID is found
        /// replaces that warning after the same TS check as the other saves, and a GUID that isn't
        /// found is inserted under that GUID. The parent message must exist.
        /// </summary>
        public void SaveVarovaniRecord(Tenant tenant, DbVarovaniRecord record, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (record == null)
                throw new ArgumentNullException("record");

            lock (_lockObj)
            {
                int pos = _zpravaRecords.FindIndex(T => T.uuid_zpravy == record.uuid_zpravy); //check FK, required record must exists
                if (pos < 0)
                    throw new ArgumentException(String.Format("Foreign key constraint violation - couldn't find Zprava with GUID = {0:N}", record.uuid_zpravy));

                int originalPos = -1;
                Guid guid = Get<Guid>("GUID", record.Tag);
                if (guid == default(Guid))
                {
                    guid = Guid.NewGuid();
                }
                else
                {
                    // The lookup parses every stored warning's Tag, so it is a linear scan with
                    // one regex match per row.
                    originalPos = _varovaniRecords.FindIndex(R => Get<Guid>("GUID", R.Tag) == guid);
                    if (originalPos >= 0)
                    {
                        DbVarovaniRecord R = _varovaniRecords[originalPos];
                        long clientTS = Get<long>("TS", record.Tag);
                        long originalTS = Get<long>("TS", R.Tag);
                        if (clientTS != originalTS)
                            throw new UserDbConcurrencyException();
                    }
                }

                // The new Tag keeps the GUID in 32-digit "N" form, which Get<Guid> reads back on
                // the next save.
                record.Tag = $"GUID={guid:N};TS={GetNextTS()}";
                DbVarovaniRecord clone = record.Clone<DbVarovaniRecord>(); // Store a clone in dataBase
                if (originalPos >= 0)
                    _varovaniRecords.RemoveAt(originalPos);
                _varovaniRecords.Add(clone);
            }
        }

        /// <summary>
        /// Returns clones of the warnings for one message, in list order. A message with no
        /// warnings gives an empty array.
        /// </summary>
        public DbVarovaniRecord[] LoadVarovaniRecords(Tenant tenant, Guid uuid_zpravy, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                var result = new List<DbVarovaniRecord>();
                foreach (DbVarovaniRecord rec in _varovaniRecords)
                {
                    if (rec.uuid_zpravy != uuid_zpravy)
                        continue;
                    result.Add(rec.Clone<DbVarovaniRecord>());
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Returns the distinct non-empty AuthUser values of the Trzba rows, in first-seen order.
        /// List.Contains uses exact, case-sensitive string equality, so "A" and "a" are both
        /// listed.
        /// </summary>
        public string[] LoadAuthUser(Tenant tenant, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                var result = new List<string>();
                foreach (DbTrzbaRecord rec in _trzbaRecords)
                {
                    string value = rec.AuthUser;
                    if (!String.IsNullOrEmpty(value))
                        if (!result.Contains(value))
                            result.Add(value);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Same pattern for eic_popl: distinct, non-empty and case-sensitive, in the order the rows
        /// are stored.
        /// </summary>
        public string[] LoadEic(Tenant tenant, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                var result = new List<string>();
                foreach (DbTrzbaRecord rec in _trzbaRecords)
                {
                    if (!String.IsNullOrEmpty(rec.eic_popl))
                        if (!result.Contains(rec.eic_popl))
                            result.Add(rec.eic_popl);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Returns distinct id_jednotky values, optionally limited to one eic. Unlike
        /// ConformsFilter, the eic comparison here is case-sensitive, so "cz00000019" matches no
        /// sample row. A null or empty eic returns the units of every row.
        /// </summary>
        public int[] LoadIdJednotky(Tenant tenant, string eic, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                var result = new List<int>();
                foreach (DbTrzbaRecord rec in _trzbaRecords)
                {
                    if (!String.IsNullOrEmpty(eic))
                        if (!rec.eic_popl.Equals(eic))
                            continue;

                    if (!result.Contains(rec.id_jednotky))
                        result.Add(rec.id_jednotky);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Returns distinct id_pokl values for an optional eic and unit, both compared exactly.
        /// With the sample rows, eic "CZ00000019" and id_jednotky 11 give ["Pokl_cis. 12"].
        /// </summary>
        public string[] LoadIdPokladna(Tenant tenant, string eic, int? id_jednotky, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                var result = new List<string>();
                foreach (DbTrzbaRecord rec in _trzbaRecords)
                {
                    if (!String.IsNullOrEmpty(eic))
                        if (!eic.Equals(rec.eic_popl))
                            continue;

                    if (id_jednotky != null)
                        if (!id_jednotky.Value.Equals(rec.id_jednotky))
                            continue;

                    if (!result.Contains(rec.id_pokl))
                        result.Add(rec.id_pokl);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Clones every certificate under _lockObj, the same lock SaveCertificate takes.
        /// </summary>
        public DbCertificateRecord[] LoadCertificates(Tenant tenant, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            lock (_lockObj)
            {
                var result = new DbCertificateRecord[_certificates.Count];
                for (int index = 0; index < result.Length; index++)
                    result[index] = _certificates[index].Clone<DbCertificateRecord>();

                return result;
            }
        }

        /// <summary>
        /// Inserts a certificate or overwrites the one with the same thumbprint, ignoring case.
        /// There is no Tag or TS check, so the last save wins, and a replaced certificate keeps its
        /// position in the list.
        /// </summary>
        public void SaveCertificate(Tenant tenant, DbCertificateRecord record, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (record == null)
                throw new ArgumentNullException("record");

            if (String.IsNullOrWhiteSpace(record.Thumbprint))
                throw new ArgumentException("Thumbprint is required", "record");

            if (String.IsNullOrWhiteSpace(record.AuthUser))
                throw new ArgumentException("AuthUser is required", "record");

            lock (_lockObj)
            {
                // Storing a clone keeps later changes the caller makes to record out of the store.
                var clone = record.Clone<DbCertificateRecord>();

                int originalPos = _certificates.FindIndex(
                    R => String.Equals(R.Thumbprint, record.Thumbprint, StringComparison.OrdinalIgnoreCase));
                if (originalPos >= 0)
                    _certificates[originalPos] = clone;
                else
                    _certificates.Add(clone);
            }
        }

        #endregion
    }
}
