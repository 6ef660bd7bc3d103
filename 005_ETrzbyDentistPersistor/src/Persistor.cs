using ETrzbyServer;
using ETrzbyServer.Persistence;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace ETrzbyDentistPersistor
{
    /// <summary>
    /// Keeps no instance state. Each public data method opens its own transaction through
    /// BeginTransaction and commits it as its last step inside the using block, so an exception
    /// thrown earlier skips Commit. Tags handed to callers are strings such as
    /// "ID=12;TS=40011;GUID_Company=…" and are parsed back by TryGetID_TS and TryGetGuidCompany.
    /// </summary>
    public class Persistor : IPersistor
    {
        public Persistor()
        {
        }

        /// <summary>
        /// Builds one tenant for each (instance, database) pair that passes IsDentistDatabase. No
        /// transaction is opened here. An instance that cannot be reached is only traced by
        /// GetDentistDatabaseNames and adds no tenants, so the result can be empty without any
        /// exception.
        /// </summary>
        public Tenant[] GetTenants(object state)
        {
            var tenants = new List<Tenant>();
            foreach (var sqlinst in GetLocalSqlServerInstances())
                foreach (var dbname in GetDentistDatabaseNames(sqlinst))
                {
                    var aisurl = ("mssql://localhost/" + sqlinst + "/" + dbname).ToLowerInvariant();
                    tenants.Add(new Tenant("DENTIST", aisurl));
                }
            return tenants.ToArray();
        }

        /// <summary>
        /// Replaces the entire EET_CertificateRule table with configuration.CertificateRules in one
        /// transaction. When the caller's Tag carries Count and MaxTS, the table is first checked
        /// against them. On success configuration.Tag is overwritten with the new count and max TS,
        /// so the same object can be saved again without a concurrency error.
        /// </summary>
        public void SaveServerConfiguration(Tenant tenant, DbServerConfiguration configuration, object state)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));
            // Runs before any transaction is opened, so a rule with a blank thumbprint causes no
            // change at all. Without this check the table could already be emptied by the DELETE
            // below before the failure.
            if (configuration.CertificateRules.Any(rule => string.IsNullOrWhiteSpace(rule.CertThumbprint)))
                throw new ArgumentException("Configuration contains rule with empty CertThumbprint", nameof(configuration));

            // A null or empty Tag leaves expected_maxts null, which turns the save into an
            // unconditional overwrite with no concurrency check.
            var expected_cnt = 0;
            long? expected_maxts = null;
            var tagstr = configuration.Tag;
            if (tagstr != null)
            {
                if (!string.IsNullOrEmpty(tagstr))
                { // composite tag, parse
                    var m = Regex.Match(tagstr, @"Count\s*=\s*(\d+)", RegexOptions.IgnoreCase);
                    // The Tag must hold both "Count=<digits>" and "MaxTS=<digits>". If either is
                    // missing, Groups[1].Value is empty and int.Parse or long.Parse throws
                    // FormatException before the transaction starts. For example,
                    // "Count=3;MaxTS=120045" gives expected_cnt 3 and expected_maxts 120045.
                    expected_cnt = int.Parse(m.Groups[1].Value);
                    m = Regex.Match(tagstr, @"MaxTS\s*=\s*(\d+)", RegexOptions.IgnoreCase);
                    expected_maxts = long.Parse(m.Groups[1].Value);
                }
            }

            using (var t = BeginTransaction(tenant, state))
            {
                // The count and max TS are read under TABLOCKX with HOLDLOCK, so the exclusive
                // table lock lasts until commit and no other writer can change the rules between
                // this check and the DELETE and INSERTs. For example, if the tag said Count=3 but
                // the table now has 4 rows, or the max TS moved from 120045 to 120050,
                // UserDbConcurrencyException is thrown.
                if (expected_maxts.HasValue)
                { // optimistic concurrency check
                    var (actual_cnt, actual_maxts) = LoadTableCountAndMaxTS(t, "EET_CertificateRule", true);
                    if (actual_cnt != expected_cnt || actual_maxts != expected_maxts.Value)
                        throw new UserDbConcurrencyException();
                }
                // Deletes every rule under an exclusive table lock. The rules are then inserted
                // again as new rows, so their TS values change even when the content is identical,
                // and any tag issued earlier stops matching.
                using (var cmd = t.CreateCommand("DELETE FROM EET_CertificateRule WITH (TABLOCKX, HOLDLOCK)"))
                {
                    cmd.ExecuteNonQuery();
                    var insert_command = "INSERT INTO EET_CertificateRule(CertThumbprint, CertIssuer, CertSerial, CertSubject, CertNotAfter, CertFriendlyName, eic_popl, id_jednotky, id_pokl)";
                    insert_command += "VALUES (@CertThumbprint, @CertIssuer, @CertSerial, @CertSubject, @CertNotAfter, @CertFriendlyName, @eic_popl, @id_jednotky, @id_pokl)";
                    foreach (var rule in configuration.CertificateRules)
                    {
                        // A fresh command is built for each rule with the same SQL text. String
                        // fields are trimmed first, and the "?." keeps a null field from throwing;
                        // the trimmed value then goes through Helper.DbNullIfNullOrEmpty.
                        using (var icmd = t.CreateCommand(insert_command))
                        {
                            icmd.Parameters.AddWithValue("@CertThumbprint", rule.CertThumbprint.Trim());
                            icmd.Parameters.Add("@CertIssuer", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(rule.CertIssuer?.Trim());
                            icmd.Parameters.Add("@CertSerial", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(rule.CertSerial?.Trim());
                            icmd.Parameters.Add("@CertSubject", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(rule.CertSubject?.Trim());
                            icmd.Parameters.Add("@CertNotAfter", SqlDbType.DateTime).Value = rule.CertNotAfter;
                            icmd.Parameters.Add("@CertFriendlyName", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(rule.CertFriendlyName?.Trim());
                            icmd.Parameters.Add("@eic_popl", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(rule.eic_popl?.Trim());
                            // A nullable int cannot be assigned directly when the value is
                            // missing, so the code sends DBNull.Value instead, which makes the
                            // column NULL.
                            icmd.Parameters.Add("@id_jednotky", SqlDbType.Int).Value = rule.id_jednotky.HasValue ? (object)rule.id_jednotky.Value : DBNull.Value;
                            icmd.Parameters.Add("@id_pokl", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(rule.id_pokl?.Trim());
                            icmd.ExecuteNonQuery();
                        }
                    }
                    // Runs without a lock hint because the exclusive lock taken above is still
                    // held in this transaction. The result uses the same "Count=…;MaxTS=…" format
                    // that LoadServerConfiguration produces, for example "Count=2;MaxTS=120061".
                    // That is why a later save passing this tag compares equal.
                    var (cnt, maxts) = LoadTableCountAndMaxTS(t, "EET_CertificateRule", false);
                    configuration.Tag = $"Count={cnt};MaxTS={maxts}";

                    // commit1
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Reads every certificate rule and builds a tag from the row count and the highest TS.
        /// SaveServerConfiguration checks that tag. The TABLOCK with HOLDLOCK shared lock keeps
        /// writers out until commit, so the rows read and the tag computed from them describe the
        /// same moment.
        /// </summary>
        public DbServerConfiguration LoadServerConfiguration(Tenant tenant, object state)
        {
            var result = new DbServerConfiguration();
            // Starts at 0, so an empty table gives "Count=0;MaxTS=0". This is the same pair
            // LoadTableCountAndMaxTS returns for an empty table, so saving over an empty
            // configuration passes the check.
            long maxts = 0;

            using (var t = BeginTransaction(tenant, state))
            {
                using (var cmd = t.CreateCommand("SELECT *, CAST(TS AS BIGINT) AS LongTS FROM EET_CertificateRule WITH (TABLOCK, HOLDLOCK)"))
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var rule = new DbCertificateRuleRecord();
                        rule.Fill(r);
                        result.CertificateRules.Add(rule);

                        // TS is cast to BIGINT in the SQL, so the column comes back as a boxed
                        // long and the (long) unboxing works.
                        maxts = Math.Max(maxts, (long)r["LongTS"]);
                    }
                    t.Commit(); // commit1
                }
            }

            // for optimistic concurrency
            result.Tag = $"Count={result.CertificateRules.Count};MaxTS={maxts}";

            return result;
        }

        /// <summary>
        /// Inserts or updates one EET_Trzba row keyed by record.GUID. On success record.Created and
        /// record.Tag are replaced in place with the values stored by the server, and the caller
        /// must use the new Tag for the next save of this record.
        /// </summary>
        public void SaveTrzbaRecord(Tenant tenant, DbTrzbaRecord record, object state)
        {
            // An empty string is rejected with ArgumentNullException just like null, and each
            // exception names the offending field.
            if (record == null)
                throw new ArgumentNullException(nameof(record));
            if (string.IsNullOrEmpty(record.eic_popl))
                throw new ArgumentNullException(nameof(record.eic_popl));
            if (string.IsNullOrEmpty(record.id_pokl))
                throw new ArgumentNullException(nameof(record.id_pokl));
            if (string.IsNullOrEmpty(record.porad_cis))
                throw new ArgumentNullException(nameof(record.porad_cis));
            if (string.IsNullOrEmpty(record.AuthUser))
                throw new ArgumentNullException(nameof(record.AuthUser));
            if (string.IsNullOrEmpty(record.ClientMachineName))
                throw new ArgumentNullException(nameof(record.ClientMachineName));

            // The company comes from the record's own Tag first, then from the tenant's Tag, and
            // if neither holds a parseable GUID_Company the save fails before any database work. A
            // record that was loaded earlier therefore keeps the company stored in its tag even if
            // the tenant's Tag changed since.
            var guidCompany = TryGetGuidCompany(record.Tag) ?? TryGetGuidCompany(tenant?.Tag?.ToString()) ?? throw new ArgumentException("Neither record nor tenant contains GUID_Company");
            // A non-empty record.Tag must contain both "ID=<digits>" and "TS=<digits>", otherwise
            // TryGetID_TS throws FormatException here. A null or empty Tag gives (null, null),
            // which marks a record that was never loaded.
            var ID_TS = TryGetID_TS(record.Tag);

            using (var t = BeginTransaction(tenant, state))
            {
                // make sure that the state on the server is the same as is the state of the merchant on its machine
                var existingRecord = LoadTrzbaRecordsCore(t, "GUID = @GUID", new SqlParameter[] { new SqlParameter("@GUID", record.GUID) }, true).FirstOrDefault();
                // The existing row was read with UPDLOCK and HOLDLOCK, so two saves of the same
                // GUID run one after the other: the second waits here until the first commits. Its
                // company comes from the tag that LoadTrzbaRecordsCore built from
                // GUID_TObchodnyPartner_Template. A mismatch throws, so a record cannot be moved
                // to another company by saving it again.
                var existingRecord_GUID = TryGetGuidCompany(existingRecord?.Tag);
                if (existingRecord_GUID.HasValue)
                {
                    var currentGuidCompany = existingRecord_GUID.Value;
                    if (currentGuidCompany != guidCompany)
                        throw new InvalidOperationException($"Invalid record GUID_Company '{guidCompany}' of the record with GUID '{record.GUID}', persistent GUID_Company of the existing record is '{currentGuidCompany}'");
                }

                // The check runs only when the caller's tag carries a TS. A record without one
                // skips it entirely, and if a row with that GUID already exists it goes to the
                // update branch and is overwritten. For example, tag TS 500 against stored TS 512
                // throws UserDbConcurrencyException, and tag TS 500 with no stored row throws the
                // deleted variant.
                if (ID_TS.TS != null)
                { // in case the App specifies ID and TS, check that it still matches ...request was prepared for current state
                    // toto nie je vlastne striktna optimisticka synchronizacia - nekontrolujeme verziu z tabulky, ale tag co sa vracia klientovi
                    // na druhu stranu, riadok v DB sa nemenil od svojho vlozenia, takze je nemenny a netreba byt prisne voci nemu
                    if (existingRecord == null)
                        throw new UserDbConcurrencyException(Properties.Resources.DB_CONCURRENCY_DELETED_EX);
                    var ID_TS0 = TryGetID_TS(existingRecord.Tag);
                    if (ID_TS0.TS != ID_TS.TS)
                        throw new UserDbConcurrencyException();
                }

                if (existingRecord == null)
                { // insert
                    // The resolved company GUID is written into GUID_TObchodnyPartner_Template.
                    // This is the only place that column is set, because the update below leaves
                    // it alone.
                    var insert_command = "INSERT INTO EET_Trzba (GUID, GUID_TObchodnyPartner_Template, overeni, eic_popl, eic_poverujiciho, povereni_vice_popl, id_jednotky, id_pokl, porad_cis, dat_trzby, celk_trzba, urceno_cerp_zuct, cerp_zuct, pok, UseTestPortal, Closed, AuthUser, ClientMachineName, dat_prij, suspended)";
                    insert_command += " VALUES (@GUID, @GUID_Company, @overeni, @eic_popl, @eic_poverujiciho, @povereni_vice_popl, @id_jednotky, @id_pokl, @porad_cis, @dat_trzby, @celk_trzba, @urceno_cerp_zuct, @cerp_zuct, @pok, @UseTestPortal, @Closed, @AuthUser, @ClientMachineName, @dat_prij, @suspended)";
                    var cmd = t.CreateCommand(insert_command);
                    cmd.Parameters.AddWithValue("@GUID", record.GUID);
                    cmd.Parameters.AddWithValue("@GUID_Company", guidCompany);
                    cmd.Parameters.AddWithValue("@overeni", record.overeni);
                    cmd.Parameters.AddWithValue("@eic_popl", record.eic_popl);
                    cmd.Parameters.Add("@eic_poverujiciho", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.eic_poverujiciho);
                    cmd.Parameters.AddWithValue("@povereni_vice_popl", record.povereni_vice_popl);
                    cmd.Parameters.AddWithValue("@id_jednotky", record.id_jednotky);
                    cmd.Parameters.AddWithValue("@id_pokl", record.id_pokl);
                    cmd.Parameters.AddWithValue("@porad_cis", record.porad_cis);
                    cmd.Parameters.AddWithValue("@dat_trzby", record.dat_trzby);
                    cmd.Parameters.AddWithValue("@celk_trzba", record.celk_trzba);
                    // The decimal fields are compared with null to decide between the value and
                    // DBNull.Value, so a missing amount becomes NULL rather than zero.
                    cmd.Parameters.Add("@urceno_cerp_zuct", SqlDbType.Decimal).Value = record.urceno_cerp_zuct != null ? (object)record.urceno_cerp_zuct : DBNull.Value;
                    cmd.Parameters.Add("@cerp_zuct", SqlDbType.Decimal).Value = record.cerp_zuct != null ? (object)record.cerp_zuct : DBNull.Value;
                    cmd.Parameters.Add("@pok", SqlDbType.VarChar).Value = Helper.DbNullIfNullOrEmpty(record.pok);
                    cmd.Parameters.AddWithValue("@UseTestPortal", record.UseTestPortal);
                    cmd.Parameters.AddWithValue("@Closed", record.Closed);
                    cmd.Parameters.AddWithValue("@AuthUser", record.AuthUser);
                    cmd.Parameters.AddWithValue("@ClientMachineName", record.ClientMachineName);
                    cmd.Parameters.Add("@dat_prij", SqlDbType.DateTime).Value = record.dat_prij != null ? (object)record.dat_prij : DBNull.Value;
                    cmd.Parameters.AddWithValue("@suspended", record.Suspended);
                    cmd.ExecuteNonQuery();
                }
                else
                { // update
                    // The SET list writes every field the insert writes except GUID and
                    // GUID_TObchodnyPartner_Template, so the key and the company stay as first
                    // inserted.
                    var update_command = "UPDATE EET_Trzba SET overeni=@overeni, eic_popl=@eic_popl, eic_poverujiciho=@eic_poverujiciho, povereni_vice_popl=@povereni_vice_popl, id_jednotky=@id_jednotky, id_pokl=@id_pokl, porad_cis=@porad_cis, dat_trzby=@dat_trzby, celk_trzba=@celk_trzba, urceno_cerp_zuct=@urceno_cerp_zuct, cerp_zuct=@cerp_zuct, pok=@pok, UseTestPortal=@UseTestPortal, Closed=@Closed, AuthUser=@AuthUser, ClientMachineName=@ClientMachineName, dat_prij=@dat_prij, suspended=@suspended";
                    update_command += " WHERE GUID = @GUID";
                    var cmd = t.CreateCommand(update_command);
                    cmd.Parameters.AddWithValue("@GUID", record.GUID);
                    cmd.Parameters.AddWithValue("@overeni", record.overeni);
                    cmd.Parameters.AddWithValue("@eic_popl", record.eic_popl);
                    cmd.Parameters.Add("@eic_poverujiciho", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.eic_poverujiciho);
                    cmd.Parameters.AddWithValue("@povereni_vice_popl", record.povereni_vice_popl);
                    cmd.Parameters.AddWithValue("@id_jednotky", record.id_jednotky);
                    cmd.Parameters.AddWithValue("@id_pokl", record.id_pokl);
                    cmd.Parameters.AddWithValue("@porad_cis", record.porad_cis);
                    cmd.Parameters.AddWithValue("@dat_trzby", record.dat_trzby);
                    cmd.Parameters.AddWithValue("@celk_trzba", record.celk_trzba);
                    cmd.Parameters.Add("@urceno_cerp_zuct", SqlDbType.Decimal).Value = record.urceno_cerp_zuct != null ? (object)record.urceno_cerp_zuct : DBNull.Value;
                    cmd.Parameters.Add("@cerp_zuct", SqlDbType.Decimal).Value = record.cerp_zuct != null ? (object)record.cerp_zuct : DBNull.Value;
                    cmd.Parameters.Add("@pok", SqlDbType.VarChar).Value = Helper.DbNullIfNullOrEmpty(record.pok);
                    cmd.Parameters.AddWithValue("@UseTestPortal", record.UseTestPortal);
                    cmd.Parameters.AddWithValue("@Closed", record.Closed);
                    cmd.Parameters.AddWithValue("@AuthUser", record.AuthUser);
                    cmd.Parameters.AddWithValue("@ClientMachineName", record.ClientMachineName);
                    cmd.Parameters.Add("@dat_prij", SqlDbType.DateTime).Value = record.dat_prij != null ? (object)record.dat_prij : DBNull.Value;
                    cmd.Parameters.AddWithValue("@suspended", record.Suspended);
                    cmd.ExecuteNonQuery();
                }

                // Reads the row again inside the same transaction, with no extra hints because the
                // update lock is still held. This picks up the server-set Created value and the
                // new TS. Copying the new Tag back is what lets the caller's next save pass the TS
                // comparison.
                existingRecord = LoadTrzbaRecordsCore(t, "GUID = @GUID", new SqlParameter[] { new SqlParameter("@GUID", record.GUID) }, false).FirstOrDefault();
                record.Created = existingRecord.Created;
                record.Tag = existingRecord.Tag;

                t.Commit(); // commit1
            }
        }

        /// <summary>
        /// Returns the rows matching the filter, limited to the tenant's company when its Tag holds
        /// GUID_Company. With a null filter and no company the WHERE clause is empty and every
        /// EET_Trzba row is returned.
        /// </summary>
        public DbTrzbaRecord[] LoadTrzbaRecords(Tenant tenant, DbTrzbaFilter filter, object state)
        {
            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            var pars = new List<SqlParameter>();
            var whereClause = CreateWhereClause(filter, guidCompany, pars);

            DbTrzbaRecord[] result;

            using (var t = BeginTransaction(tenant, state))
            {
                result = LoadTrzbaRecordsCore(t, whereClause, pars.ToArray(), false);
                t.Commit(); // commit1
            }

            return result;
        }

        /// <summary>
        /// Returns at once for a null or empty array, without opening a transaction. Otherwise the
        /// rows are limited to the given GUIDs and to the tenant's company, if any. GUIDs with no
        /// matching row are simply absent from the result.
        /// </summary>
        public DbTrzbaRecord[] LoadTrzbaRecordsByGuids(Tenant tenant, Guid[] guids, object state)
        {
            if (guids == null || guids.Length < 1)
                return Array.Empty<DbTrzbaRecord>();

            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            var pars = new List<SqlParameter>();
            // Only @GUID_Company goes into pars. The GUIDs themselves are written into the SQL
            // text by this overload of CreateWhereClause.
            var whereClause = CreateWhereClause(guids, guidCompany, pars);

            DbTrzbaRecord[] result;

            using (var t = BeginTransaction(tenant, state))
            {
                result = LoadTrzbaRecordsCore(t, whereClause, pars.ToArray(), false);
                t.Commit(); // commit1
            }

            return result;
        }

        /// <summary>
        /// Shared SELECT for EET_Trzba used by the load methods and by SaveTrzbaRecord. With
        /// updlock the rows read keep update locks until the transaction ends, which serialises
        /// concurrent saves that read the same row. Each record gets the composite Tag that the
        /// save methods later parse.
        /// </summary>
        private DbTrzbaRecord[] LoadTrzbaRecordsCore(
            ATransaction t,
            string whereClause,
            SqlParameter[] pars,
            bool updlock)
        {
            var result = new List<DbTrzbaRecord>();

            var cmdtext = "SELECT *, CAST(TS AS BIGINT) AS LongTS FROM EET_Trzba" + (updlock ? " WITH (UPDLOCK, HOLDLOCK)" : "");
            using (var cmd = t.CreateCommand(cmdtext))
            {
                // Parameters are attached only together with a WHERE clause. A caller passing
                // parameters with a blank clause has them ignored.
                if (!string.IsNullOrWhiteSpace(whereClause))
                {
                    cmd.CommandText += " WHERE " + whereClause;
                    cmd.Parameters.AddRange(pars);
                }
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        var record = new DbTrzbaRecord();
                        record.Fill(r);

                        // The casts require a non-null int ID and a non-null company column. A
                        // NULL in GUID_TObchodnyPartner_Template would come back as DBNull and the
                        // (Guid) cast would throw InvalidCastException. For example, ID 12 with TS
                        // 40011 gives "ID=12;TS=40011;GUID_Company=…".
                        var TS = (long)r["LongTS"];
                        var ID = (int)r["ID"];
                        var GUID_Company = (Guid)r["GUID_TObchodnyPartner_Template"];
                        record.Tag = $"ID={ID};TS={TS};GUID_Company={GUID_Company}";
                        result.Add(record);
                    }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Uses the same CreateWhereClause as LoadTrzbaRecords, so for the same tenant and filter
        /// the count equals the length of the array that method returns.
        /// </summary>
        public int LoadTrzbaRecordsCount(Tenant tenant, DbTrzbaFilter filter, object state)
        {
            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            var pars = new List<SqlParameter>();
            var whereClause = CreateWhereClause(filter, guidCompany, pars);

            int result;

            using (var t = BeginTransaction(tenant, state))
            using (var cmd = t.CreateCommand("SELECT COUNT(*) FROM EET_Trzba"))
            {
                if (!string.IsNullOrWhiteSpace(whereClause))
                {
                    cmd.CommandText += " WHERE " + whereClause;
                    cmd.Parameters.AddRange(pars.ToArray());
                }
                // COUNT(*) returns an int in SQL Server, so the unboxing cast matches.
                result = (int)cmd.ExecuteScalar();
                t.Commit(); // commit1
            }

            return result;
        }

        /// <summary>
        /// Deletes by GUID without any company or TS check. A GUID with no row raises no error.
        /// </summary>
        public void DeleteTrzbaRecord(Tenant tenant, Guid guidTrzba, object state)
        {
            using (var t = BeginTransaction(tenant, state))
            using (var cmd = t.CreateCommand("DELETE FROM EET_Trzba WHERE GUID = @GUID"))
            {
                cmd.Parameters.AddWithValue("@GUID", guidTrzba);
                cmd.ExecuteNonQuery();
                t.Commit(); // commit1
            }
        }

        /// <summary>
        /// Inserts or updates one EET_ZpravaRecord row keyed by uuid_zpravy, and writes the stored
        /// Tag back into record. It uses the same lock, compare and reload order as
        /// SaveTrzbaRecord.
        /// </summary>
        public void SaveZpravaRecord(Tenant tenant, DbZpravaRecord record, object state)
        {
            if (record == null)
                throw new ArgumentNullException(nameof(record));

            var ID_TS = TryGetID_TS(record.Tag);

            using (var t = BeginTransaction(tenant, state))
            {
                // The lookup passes a null company, so it finds the message whatever the tenant.
                // The UPDLOCK and HOLDLOCK hints apply to EET_ZpravaRecord inside the joined
                // query.
                var existingRecord = LoadZpravaRecordsCore(t, null, null, record.uuid_zpravy, true).FirstOrDefault();
                // A message stays attached to the sales record it was first saved under. Saving it
                // with a different GUID_Trzba throws instead of reassigning it.
                if (existingRecord != null && existingRecord.GUID_Trzba != record.GUID_Trzba)
                    throw new InvalidOperationException($"Invalid record GUID_Trzba '{record.GUID_Trzba}' of the record with uuid_zpravy '{record.uuid_zpravy}', persistent GUID_Trzba of the existing record is '{existingRecord.GUID_Trzba}'");

                // Follows the same rule as SaveTrzbaRecord. It applies only when the caller's tag
                // carries TS, and a missing row throws the deleted variant.
                if (ID_TS.TS != null)
                { // in case the App specifies ID and TS, check that it still matches ...request was prepared for current state
                    // toto nie je vlastne striktna optimisticka synchronizacia - nekontrolujeme verziu z tabulky, ale tag co sa vracia klientovi
                    // na druhu stranu, riadok v DB sa nemenil od svojho vlozenia, takze je nemenny a netreba byt prisne voci nemu
                    if (existingRecord == null)
                        throw new UserDbConcurrencyException(Properties.Resources.DB_CONCURRENCY_DELETED_EX);
                    var ID_TS0 = TryGetID_TS(existingRecord.Tag);
                    if (ID_TS0.TS != ID_TS.TS)
                        throw new UserDbConcurrencyException();
                }

                if (existingRecord == null)
                { // insert
                    var insert_command = "INSERT INTO EET_ZpravaRecord (uuid_zpravy, GUID_Trzba, dat_odesl, prvni_zaslani, CertThumbprint, Request, Response, Resp_type, Resp_uuid_zpravy, Resp_dat_prij, Resp_dat_odmit, Resp_pok, Resp_kod, Resp_chyba, Resp_test, Resp_ExceptionMessage)";
                    insert_command += " VALUES (@uuid_zpravy, @GUID_Trzba, @dat_odesl, @prvni_zaslani, @CertThumbprint, @Request, @Response, @Resp_type, @Resp_uuid_zpravy, @Resp_dat_prij, @Resp_dat_odmit, @Resp_pok, @Resp_kod, @Resp_chyba, @Resp_test, @Resp_ExceptionMessage)";
                    var cmd = t.CreateCommand(insert_command);
                    cmd.Parameters.AddWithValue("@uuid_zpravy", record.uuid_zpravy);
                    cmd.Parameters.AddWithValue("@GUID_Trzba", record.GUID_Trzba);
                    cmd.Parameters.AddWithValue("@dat_odesl", record.dat_odesl);
                    cmd.Parameters.AddWithValue("@prvni_zaslani", record.prvni_zaslani);
                    cmd.Parameters.Add("@CertThumbprint", SqlDbType.VarChar).Value = Helper.DbNullIfNullOrEmpty(record.CertThumbprint);
                    cmd.Parameters.Add("@Request", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Request);
                    cmd.Parameters.Add("@Response", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Response);
                    // RESP_type is stored as its underlying int value.
                    cmd.Parameters.Add("@Resp_type", SqlDbType.Int).Value = (int)record.RESP_type;
                    cmd.Parameters.Add("@Resp_uuid_zpravy", SqlDbType.VarChar).Value = Helper.DbNullIfNullOrEmpty(record.RESP_uuid_zpravy);
                    cmd.Parameters.Add("@Resp_dat_prij", SqlDbType.DateTime).Value = record.RESP_dat_prij.HasValue ? (object)record.RESP_dat_prij.Value : DBNull.Value;
                    cmd.Parameters.Add("@Resp_dat_odmit", SqlDbType.DateTime).Value = record.RESP_dat_odmit.HasValue ? (object)record.RESP_dat_odmit.Value : DBNull.Value;
                    cmd.Parameters.Add("@Resp_pok", SqlDbType.VarChar).Value = Helper.DbNullIfNullOrEmpty(record.RESP_pok);
                    cmd.Parameters.Add("@Resp_kod", SqlDbType.Int).Value = record.RESP_kod.HasValue ? (object)record.RESP_kod.Value : DBNull.Value;
                    cmd.Parameters.Add("@Resp_chyba", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.RESP_Chyba);
                    cmd.Parameters.Add("@Resp_test", SqlDbType.Bit).Value = record.RESP_test.HasValue ? (object)record.RESP_test.Value : DBNull.Value;
                    cmd.Parameters.Add("@Resp_ExceptionMessage", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.RESP_ExceptionMessage);
                    cmd.ExecuteNonQuery();
                }
                else
                { // update
                    // GUID_Trzba is not in the SET list. Setting uuid_zpravy to its own value
                    // leaves the key unchanged, so only the message and response fields are
                    // updated.
                    var update_command = "UPDATE EET_ZpravaRecord SET uuid_zpravy=@uuid_zpravy, dat_odesl=@dat_odesl, prvni_zaslani=@prvni_zaslani, CertThumbprint=@CertThumbprint, Request=@Request, Response=@Response, Resp_type=@Resp_type, Resp_uuid_zpravy=@Resp_uuid_zpravy, Resp_dat_prij=@Resp_dat_prij, Resp_dat_odmit=@Resp_dat_odmit, Resp_pok=@Resp_pok, Resp_kod=@Resp_kod, Resp_chyba=@Resp_chyba, Resp_test=@Resp_test, Resp_ExceptionMessage=@Resp_ExceptionMessage";
                    update_command += " WHERE uuid_zpravy = @uuid_zpravy";
                    var cmd = t.CreateCommand(update_command);
                    cmd.Parameters.AddWithValue("@uuid_zpravy", record.uuid_zpravy);
                    cmd.Parameters.AddWithValue("@dat_odesl", record.dat_odesl);
                    cmd.Parameters.AddWithValue("@prvni_zaslani", record.prvni_zaslani);
                    cmd.Parameters.Add("@CertThumbprint", SqlDbType.VarChar).Value = Helper.DbNullIfNullOrEmpty(record.CertThumbprint);
                    cmd.Parameters.Add("@Request", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Request);
                    cmd.Parameters.Add("@Response", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Response);
                    cmd.Parameters.Add("@Resp_type", SqlDbType.Int).Value = (int)record.RESP_type;
                    cmd.Parameters.Add("@Resp_uuid_zpravy", SqlDbType.VarChar).Value = Helper.DbNullIfNullOrEmpty(record.RESP_uuid_zpravy);
                    cmd.Parameters.Add("@Resp_dat_prij", SqlDbType.DateTime).Value = record.RESP_dat_prij.HasValue ? (object)record.RESP_dat_prij.Value : DBNull.Value;
                    cmd.Parameters.Add("@Resp_dat_odmit", SqlDbType.DateTime).Value = record.RESP_dat_odmit.HasValue ? (object)record.RESP_dat_odmit.Value : DBNull.Value;
                    cmd.Parameters.Add("@Resp_pok", SqlDbType.VarChar).Value = Helper.DbNullIfNullOrEmpty(record.RESP_pok);
                    cmd.Parameters.Add("@Resp_kod", SqlDbType.Int).Value = record.RESP_kod.HasValue ? (object)record.RESP_kod.Value : DBNull.Value;
                    cmd.Parameters.Add("@Resp_chyba", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.RESP_Chyba);
                    cmd.Parameters.Add("@Resp_test", SqlDbType.Bit).Value = record.RESP_test.HasValue ? (object)record.RESP_test.Value : DBNull.Value;
                    cmd.Parameters.Add("@Resp_ExceptionMessage", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.RESP_ExceptionMessage);
                    cmd.ExecuteNonQuery();
                }

                // The reload goes through the inner join with EET_Trzba, so the row is found only
                // when record.GUID_Trzba matches an existing EET_Trzba GUID. That is a
                // precondition for reading existingRecord.Tag here.
                existingRecord = LoadZpravaRecordsCore(t, null, null, record.uuid_zpravy, false).FirstOrDefault();
                record.Tag = existingRecord.Tag;

                t.Commit();
            }
        }

        /// <summary>
        /// Returns the messages of one sales record, limited to the tenant's company when its Tag
        /// has one.
        /// </summary>
        public DbZpravaRecord[] LoadZpravaRecords(Tenant tenant, Guid guidTrzba, object state)
        {
            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            DbZpravaRecord[] result;
            using (var t = BeginTransaction(tenant, state))
            {
                result = LoadZpravaRecordsCore(t, guidCompany, guidTrzba, null, false);
                t.Commit(); // commit1
            }
            return result;
        }

        /// <summary>
        /// Returns null when no message has this uuid_zpravy or when it belongs to a different
        /// company than the tenant's Tag names.
        /// </summary>
        public DbZpravaRecord LoadZpravaRecord(Tenant tenant, Guid uuid_zpravy, object state)
        {
            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            DbZpravaRecord[] result;
            using (var t = BeginTransaction(tenant, state))
            {
                result = LoadZpravaRecordsCore(t, guidCompany, null, uuid_zpravy, false);
                t.Commit(); // commit1
            }
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Shared query for message records. The join to EET_Trzba supplies the company column that
        /// tags and company filters need. Each non-null argument adds one equality condition, and
        /// with all three null every joined row is returned.
        /// </summary>
        private DbZpravaRecord[] LoadZpravaRecordsCore(
            ATransaction t,
            Guid? guidCompany,
            Guid? guid_trzba,
            Guid? uuid_zpravy,
            bool updlock)
        {
            var sql = new StringBuilder();
            using (var cmd = t.CreateCommand(""))
            {
                // Wrapping the join in a derived table named ZPRAVY lets the WHERE conditions
                // below use plain column names such as GUID_Trzba without a table prefix.
                sql.AppendLine(@"SELECT * FROM (");
                sql.AppendLine(@"  SELECT EET_ZpravaRecord.*, EET_ZpravaRecord.GUID_Trzba AS guid_trzba2, CAST(EET_ZpravaRecord.TS AS BIGINT) AS LongTS, EET_Trzba.GUID_TObchodnyPartner_Template");
                sql.AppendLine(@"  FROM EET_ZpravaRecord" + (updlock ? " WITH (UPDLOCK, HOLDLOCK)" : ""));
                sql.AppendLine(@"  INNER JOIN EET_Trzba ON EET_ZpravaRecord.GUID_Trzba = EET_Trzba.GUID");
                sql.AppendLine(@") AS ZPRAVY");

                // The separator becomes " AND " after the first condition. For example, a company
                // and a guid_trzba give " WHERE GUID_TObchodnyPartner_Template = @GUID_Company AND
                // GUID_Trzba = @GUID_Trzba".
                string sep = " WHERE ";
                if (guidCompany != null)
                {
                    sql.Append(sep).Append("GUID_TObchodnyPartner_Template = @GUID_Company");
                    cmd.Parameters.AddWithValue("@GUID_Company", guidCompany.Value);
                    sep = " AND ";
                }
                if (guid_trzba != null)
                {
                    sql.Append(sep).Append("GUID_Trzba = @GUID_Trzba");
                    cmd.Parameters.AddWithValue("@GUID_Trzba", guid_trzba.Value);
                    sep = " AND ";
                }
                if (uuid_zpravy != null)
                {
                    sql.Append(sep).Append("uuid_zpravy = @uuid_zpravy");
                    cmd.Parameters.AddWithValue("@uuid_zpravy", uuid_zpravy.Value);
                }
                cmd.CommandText = sql.ToString();

                var result = new List<DbZpravaRecord>();
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        var record = new DbZpravaRecord();
                        record.Fill(r);

                        // Builds the same tag format as the EET_Trzba loader, with the company
                        // taken from the joined sales row.
                        var TS = (long)r["LongTS"];
                        var ID = (int)r["ID"];
                        var GUID_Company = (Guid)r["GUID_TObchodnyPartner_Template"];
                        record.Tag = $"ID={ID};TS={TS};GUID_Company={GUID_Company}";
                        result.Add(record);
                    }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Counts by loading the full matching rows and returning the array length, so the result
        /// always agrees with LoadZpravaRecords for the same arguments.
        /// </summary>
        public int LoadZpravaRecordsCount(Tenant tenant, Guid guidTrzba, object state)
        {
            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            DbZpravaRecord[] result;
            using (var t = BeginTransaction(tenant, state))
            {
                result = LoadZpravaRecordsCore(t, guidCompany, guidTrzba, null, false);
                t.Commit(); // commit1
            }

            return result.Length;
        }

        /// <summary>
        /// Deletes by uuid_zpravy without any company or TS check. A missing message raises no
        /// error.
        /// </summary>
        public void DeleteZpravaRecord(Tenant tenant, Guid uuid_zpravy, object state)
        {
            using (var t = BeginTransaction(tenant, state))
            using (var cmd = t.CreateCommand("DELETE FROM EET_ZpravaRecord WHERE uuid_zpravy = @uuid_zpravy"))
            {
                cmd.Parameters.AddWithValue("@uuid_zpravy", uuid_zpravy);
                cmd.ExecuteNonQuery();
                t.Commit(); // commit1
            }
        }

        /// <summary>
        /// Warnings are keyed by their ID within a uuid_zpravy, and one message can have several. A
        /// record whose tag carries an ID updates that warning; one without an ID is inserted as a
        /// new warning. The stored Tag is then written back into record.
        /// </summary>
        public void SaveVarovaniRecord(Tenant tenant, DbVarovaniRecord record, object state)
        {
            if (record == null)
                throw new ArgumentNullException(nameof(record));

            var ID_TS = TryGetID_TS(record.Tag);

            using (var t = BeginTransaction(tenant, state))
            {
                // Reads every warning of this message with UPDLOCK and HOLDLOCK. The ID list taken
                // here is later used to tell which row the insert added.
                var existingRecords = LoadVarovaniRecordsCore(t, null, record.uuid_zpravy, true);
                var existingIds = existingRecords.Select(v => TryGetID_TS(v.Tag).ID).ToList();
                // A match requires the caller's tag to carry an ID equal to a stored one. A null
                // or empty tag leaves existingRecord null, so the record is inserted.
                var existingRecord = existingRecords.FirstOrDefault(v => ID_TS.ID != null && TryGetID_TS(v.Tag).ID == ID_TS.ID);

                if (ID_TS.TS != null)
                { // in case the App specifies ID and TS, check that it still matches ...request was prepared for current state
                    // toto nie je vlastne striktna optimisticka synchronizacia - nekontrolujeme verziu z tabulky, ale tag co sa vracia klientovi
                    // na druhu stranu, riadok v DB sa nemenil od svojho vlozenia, takze je nemenny a netreba byt prisne voci nemu
                    if (existingRecord == null)
                        throw new UserDbConcurrencyException(Properties.Resources.DB_CONCURRENCY_DELETED_EX);
                    var ID_TS0 = TryGetID_TS(existingRecord.Tag);
                    if (ID_TS0.TS != ID_TS.TS)
                        throw new UserDbConcurrencyException();
                }

                if (existingRecord == null)
                { // insert
                    var insert_command = "INSERT INTO EET_VarovaniRecord (uuid_zpravy, kod_varov, varovani)";
                    insert_command += " VALUES (@uuid_zpravy, @kod_varov, @varovani)";
                    var cmd = t.CreateCommand(insert_command);
                    cmd.Parameters.AddWithValue("@uuid_zpravy", record.uuid_zpravy);
                    cmd.Parameters.AddWithValue("@kod_varov", record.kod_varov);
                    cmd.Parameters.Add("@varovani", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Varovani);
                    cmd.ExecuteNonQuery();
                }
                else
                { // update
                    // Matches both ID and uuid_zpravy, so an ID belonging to another message
                    // updates nothing.
                    var update_command = "UPDATE EET_VarovaniRecord SET kod_varov=@kod_varov, varovani=@varovani";
                    update_command += " WHERE ID = @ID AND uuid_zpravy = @uuid_zpravy";
                    var cmd = t.CreateCommand(update_command);
                    cmd.Parameters.AddWithValue("@uuid_zpravy", record.uuid_zpravy);
                    cmd.Parameters.AddWithValue("@ID", ID_TS.ID.Value);
                    cmd.Parameters.AddWithValue("@kod_varov", record.kod_varov);
                    cmd.Parameters.Add("@varovani", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Varovani);
                    cmd.ExecuteNonQuery();
                }

                var updated = existingRecord != null;
                // After an update the row is found again by its ID. After an insert it is the
                // first row whose ID was not in existingIds. For example, IDs {3, 7} before the
                // insert and {3, 7, 9} after select warning 9.
                existingRecord = LoadVarovaniRecordsCore(t, null, record.uuid_zpravy, false).FirstOrDefault(v => updated ? TryGetID_TS(v.Tag).ID == ID_TS.ID : !existingIds.Contains(TryGetID_TS(v.Tag).ID));
                record.Tag = existingRecord.Tag;

                t.Commit();
            }
        }

        /// <summary>
        /// Returns the warnings of one message, limited to the tenant's company when its Tag has
        /// one.
        /// </summary>
        public DbVarovaniRecord[] LoadVarovaniRecords(Tenant tenant, Guid uuid_zpravy, object state)
        {
            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            DbVarovaniRecord[] result;
            using (var t = BeginTransaction(tenant, state))
            {
                result = LoadVarovaniRecordsCore(t, guidCompany, uuid_zpravy, false);
                t.Commit(); // commit1
            }
            return result;
        }

        /// <summary>
        /// Reaches the company column through two inner joins, warning to message to sales record.
        /// A warning therefore appears only when both its message and that message's sales row
        /// exist.
        /// </summary>
        private DbVarovaniRecord[] LoadVarovaniRecordsCore(
            ATransaction t,
            Guid? guidCompany,
            Guid? uuid_zpravy,
            bool updlock)
        {
            var sql = new StringBuilder();
            using (var cmd = t.CreateCommand(""))
            {
                sql.AppendLine(@"SELECT * FROM (");
                sql.AppendLine(@"  SELECT EET_VarovaniRecord.*, CAST(EET_VarovaniRecord.TS AS BIGINT) AS LongTS, EET_Trzba.GUID_TObchodnyPartner_Template");
                sql.AppendLine(@"  FROM EET_VarovaniRecord" + (updlock ? " WITH (UPDLOCK, HOLDLOCK)" : ""));
                sql.AppendLine(@"  INNER JOIN EET_ZpravaRecord ON EET_VarovaniRecord.uuid_zpravy = EET_ZpravaRecord.uuid_zpravy");
                sql.AppendLine(@"  INNER JOIN EET_Trzba ON EET_ZpravaRecord.GUID_Trzba = EET_Trzba.GUID");
                sql.AppendLine(@") AS ZPRAVY");

                string sep = " WHERE ";
                if (guidCompany != null)
                {
                    sql.Append(sep).Append("GUID_TObchodnyPartner_Template = @GUID_Company");
                    cmd.Parameters.AddWithValue("@GUID_Company", guidCompany.Value);
                    sep = " AND ";
                }
                if (uuid_zpravy != null)
                {
                    sql.Append(sep).Append("uuid_zpravy = @uuid_zpravy");
                    cmd.Parameters.AddWithValue("@uuid_zpravy", uuid_zpravy.Value);
                }
                cmd.CommandText = sql.ToString();

                var result = new List<DbVarovaniRecord>();
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        var record = new DbVarovaniRecord();
                        record.Fill(r);

                        var TS = (long)r["LongTS"];
                        var ID = (int)r["ID"];
                        var GUID_Company = (Guid)r["GUID_TObchodnyPartner_Template"];
                        record.Tag = $"ID={ID};TS={TS};GUID_Company={GUID_Company}";
                        result.Add(record);
                    }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Lists the distinct AuthUser values of the tenant's sales rows, sorted.
        /// </summary>
        public string[] LoadAuthUser(Tenant tenant, object state)
        {
            return LoadDistinctTrzbaFieldList<string>(tenant, "AuthUser", state);
        }

        public string[] LoadEic(Tenant tenant, object state)
        {
            return LoadDistinctTrzbaFieldList<string>(tenant, "eic_popl", state);
        }

        /// <summary>
        /// Lists the distinct id_jednotky values, narrowed to one eic_popl unless eic is null or
        /// empty. The column must be int, because the values are cast straight to int.
        /// </summary>
        public int[] LoadIdJednotky(Tenant tenant, string eic, object state)
        {
            return LoadDistinctTrzbaFieldList<int>(tenant, "id_jednotky", state, eic);
        }

        /// <summary>
        /// Lists the distinct id_pokl values. Each filter applies only when given: a null or empty
        /// eic and a null id_jednotky are simply left out of the query.
        /// </summary>
        public string[] LoadIdPokladna(Tenant tenant, string eic, int? id_jednotky, object state)
        {
            return LoadDistinctTrzbaFieldList<string>(tenant, "id_pokl", state, eic, id_jednotky);
        }

        /// <summary>
        /// Passes no WHERE clause, so every EET_Certificate row is returned whatever company the
        /// tenant's Tag names.
        /// </summary>
        public DbCertificateRecord[] LoadCertificates(Tenant tenant, object state)
        {
            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            DbCertificateRecord[] result;
            using (var t = BeginTransaction(tenant, state))
            {
                result = LoadCertificatesCore(t, null, null, false);
                t.Commit(); // commit1
            }
            return result;
        }

        /// <summary>
        /// Same structure as LoadTrzbaRecordsCore. The tags carry only ID and TS, because
        /// EET_Certificate is read without a company column.
        /// </summary>
        private DbCertificateRecord[] LoadCertificatesCore(
            ATransaction t,
            string whereClause,
            SqlParameter[] pars,
            bool updlock)
        {
            var result = new List<DbCertificateRecord>();

            var cmdtext = "SELECT *, CAST(TS AS BIGINT) AS LongTS FROM EET_Certificate" + (updlock ? " WITH (UPDLOCK, HOLDLOCK)" : "");
            using (var cmd = t.CreateCommand(cmdtext))
            {
                if (!string.IsNullOrWhiteSpace(whereClause))
                {
                    cmd.CommandText += " WHERE " + whereClause;
                    cmd.Parameters.AddRange(pars);
                }
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        var record = new DbCertificateRecord();
                        record.Fill(r);

                        var TS = (long)r["LongTS"];
                        var ID = (int)r["ID"];
                        record.Tag = $"ID={ID};TS={TS}";
                        result.Add(record);
                    }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Inserts or updates one EET_Certificate row keyed by Thumbprint, using the lock, TS
        /// comparison and reload order shared with the other save methods. Created and Tag are
        /// written back into record.
        /// </summary>
        public void SaveCertificate(Tenant tenant, DbCertificateRecord record, object state)
        {
            if (record == null)
                throw new ArgumentNullException(nameof(record));
            if (string.IsNullOrWhiteSpace(record.Thumbprint))
                throw new ArgumentException("'record.Thumbprint' cannot be null or whitespace.", nameof(record));
            if (string.IsNullOrWhiteSpace(record.AuthUser))
                throw new ArgumentException("'record.AuthUser' cannot be null or whitespace.", nameof(record));

            var ID_TS = TryGetID_TS(record.Tag);

            using (var t = BeginTransaction(tenant, state))
            {
                // The thumbprint is compared as given, without trimming. This differs from
                // SaveServerConfiguration, which trims the thumbprint of each rule before storing
                // it.
                var existingRecord = LoadCertificatesCore(t, "Thumbprint = @Thumbprint", new SqlParameter[] { new SqlParameter("@Thumbprint", record.Thumbprint) }, true).FirstOrDefault();

                if (ID_TS.TS != null)
                { // in case the App specifies ID and TS, check that it still matches ...request was prepared for current state
                    // toto nie je vlastne striktna optimisticka synchronizacia - nekontrolujeme verziu z tabulky, ale tag co sa vracia klientovi
                    // na druhu stranu, riadok v DB sa nemenil od svojho vlozenia, takze je nemenny a netreba byt prisne voci nemu
                    if (existingRecord == null)
                        throw new UserDbConcurrencyException(Properties.Resources.DB_CONCURRENCY_DELETED_EX);
                    var ID_TS0 = TryGetID_TS(existingRecord.Tag);
                    if (ID_TS0.TS != ID_TS.TS)
                        throw new UserDbConcurrencyException();
                }

                if (existingRecord == null)
                { // insert
                    var insert_command = "INSERT INTO EET_Certificate (Thumbprint, Issuer, Serial, Subject, NotAfter, FriendlyName, AuthUser)";
                    insert_command += " VALUES (@Thumbprint, @Issuer, @Serial, @Subject, @NotAfter, @FriendlyName, @AuthUser)";
                    var cmd = t.CreateCommand(insert_command);
                    cmd.Parameters.AddWithValue("@Thumbprint", record.Thumbprint);
                    cmd.Parameters.Add("@Issuer", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Issuer);
                    cmd.Parameters.Add("@Serial", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Serial);
                    cmd.Parameters.Add("@Subject", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Subject);
                    cmd.Parameters.Add("@NotAfter", SqlDbType.DateTime).Value = record.NotAfter;
                    cmd.Parameters.Add("@FriendlyName", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.FriendlyName);
                    cmd.Parameters.Add("@AuthUser", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.AuthUser);
                    cmd.ExecuteNonQuery();
                }
                else
                { // update
                    // Keyed by Thumbprint, which is not in the SET list, so a certificate's
                    // thumbprint never changes through an update.
                    var update_command = "UPDATE EET_Certificate SET Issuer=@Issuer, Serial=@Serial, Subject=@Subject, NotAfter=@NotAfter, FriendlyName=@FriendlyName, AuthUser=@AuthUser";
                    update_command += " WHERE Thumbprint = @Thumbprint";
                    var cmd = t.CreateCommand(update_command);
                    cmd.Parameters.AddWithValue("@Thumbprint", record.Thumbprint);
                    cmd.Parameters.Add("@Issuer", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Issuer);
                    cmd.Parameters.Add("@Serial", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Serial);
                    cmd.Parameters.Add("@Subject", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.Subject);
                    cmd.Parameters.Add("@NotAfter", SqlDbType.DateTime).Value = record.NotAfter;
                    cmd.Parameters.Add("@FriendlyName", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.FriendlyName);
                    cmd.Parameters.Add("@AuthUser", SqlDbType.NVarChar).Value = Helper.DbNullIfNullOrEmpty(record.AuthUser);
                    cmd.ExecuteNonQuery();
                }

                // Reloads to pick up the server-set Created and the new TS. The caller needs the
                // returned Tag for the next save of this certificate.
                existingRecord = LoadCertificatesCore(t, "Thumbprint = @Thumbprint", new SqlParameter[] { new SqlParameter("@Thumbprint", record.Thumbprint) }, false).FirstOrDefault();
                record.Created = existingRecord.Created;
                record.Tag = existingRecord.Tag;

                t.Commit();
            }
        }

        /// <summary>
        /// Reads instance names from both the 64-bit and the 32-bit registry views, because an
        /// instance may be registered in only one of them. Names seen in both views are kept once,
        /// compared without regard to case.
        /// </summary>
        private static IEnumerable<string> GetLocalSqlServerInstances()
        {
            var names64reg32 = ReadInstancesFromRegistry(RegistryView.Registry64);
            var names32reg32 = ReadInstancesFromRegistry(RegistryView.Registry32);
            return names64reg32.Concat(names32reg32).Distinct(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns an empty array when the key is missing or when reading is refused. Access errors
        /// are only traced, so tenant discovery continues with the other view.
        /// </summary>
        private static string[] ReadInstancesFromRegistry(RegistryView view)
        {
            string[] instance_names = null;
            try
            {
                using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    // Under this key each value name is an instance name, with "MSSQLSERVER" for
                    // the default instance. OpenSubKey returns null when the key does not exist,
                    // and the "?." then leaves instance_names null.
                    using (var sqlregkey = localMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                        instance_names = sqlregkey?.GetValueNames();
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Trace.TraceError(ex.ToString());
            }
            catch (SecurityException ex)
            {
                Trace.TraceError(ex.ToString());
            }
            return instance_names ?? Array.Empty<string>();
        }

        /// <summary>
        /// Lists the online user databases on one local instance that the current Windows identity
        /// can access and that pass IsDentistDatabase. Any SqlException, such as an instance that
        /// is stopped or unreachable within the timeout, is traced and gives an empty list.
        /// </summary>
        private static IEnumerable<string> GetDentistDatabaseNames(string instanceName)
        {
            // The same number of seconds is used as the connect timeout and as the command
            // timeout, so one slow instance delays GetTenants only briefly. Pooling is off, so a
            // connection opened only for discovery is not kept in a pool.
            const int connectTimeout = 5;
            // The default instance is addressed as "(local)" and a named one as "(local)\name", so
            // "MSSQLSERVER" becomes "(local)" and "SQLEXPRESS" becomes "(local)\SQLEXPRESS".
            var csb = new SqlConnectionStringBuilder
            {
                DataSource = string.Equals(instanceName, "MSSQLSERVER", StringComparison.OrdinalIgnoreCase) ? @"(local)" : @"(local)\" + instanceName,
                InitialCatalog = "master",
                IntegratedSecurity = true,
                ConnectTimeout = connectTimeout,
                ApplicationName = Assembly.GetExecutingAssembly().GetName().Name,
                Pooling = false,
            };
            List<string> result = null;
            try
            {
                using (var connection = new SqlConnection(csb.ConnectionString))
                {
                    connection.Open();
                    using (var cmd = connection.CreateCommand())
                    {
                        // state 0 means ONLINE, HAS_DBACCESS skips databases the login cannot
                        // open, and database_id above 4 excludes the master, tempdb, model and
                        // msdb system databases.
                        cmd.CommandText =
@"
SELECT [name]
FROM sys.databases
WHERE [state] = 0
  AND HAS_DBACCESS([name]) = 1
  AND [database_id] > 4
ORDER BY [name];";
                        cmd.CommandTimeout = connectTimeout;
                        var dbs = new List<string>();
                        using (var reader = cmd.ExecuteReader())
                            while (reader.Read())
                                dbs.Add(reader.GetString(0));

                        // ToList makes the lazy Where run now, while the connection is still open,
                        // and every probe reuses that one connection. The database names were read
                        // into a list first so the reader is closed before these further commands
                        // run.
                        result = dbs
                            .Where(dbName => IsDentistDatabase(connection, dbName))
                            .ToList();
                    }
                }
            }
            catch (SqlException ex)
            {
                Trace.TraceError(ex.ToString());
                // intentionally signaling only the problem
            }
            return result ?? new List<string>();
        }

        /// <summary>
        /// Returns true only when the database has a dbo.AppConfig row named ProductCode whose
        /// value equals a fixed GUID. Errors such as a missing AppConfig table or denied access are
        /// traced and give false, so one bad database does not stop the others from being checked.
        /// </summary>
        private static bool IsDentistDatabase(SqlConnection connection, string databaseName)
        {
            var result = false;
            try
            {
                // Doubles "]" so the name stays valid inside brackets. For example, a database
                // named "a]b" is written as "[a]]b]".
                var safeDbName = databaseName.Replace("]", "]]");
                using (var cmd = connection.CreateCommand())
                {
                    // In this interpolated string the doubled braces produce single literal
                    // braces, so the stored value matches whether it was saved with or without
                    // surrounding braces.
                    cmd.CommandText = $@"
SELECT CAST(
	CASE WHEN EXISTS
	(
		SELECT 1
		FROM [{safeDbName}].dbo.AppConfig
		WHERE [Name] = 'ProductCode' AND
			CONVERT(varchar(max), [Value]) IN ('{{0A981058-751E-42EB-AE12-A01A5A45077A}}', '0A981058-751E-42EB-AE12-A01A5A45077A')
	)
	THEN 1 ELSE 0 END
AS bit)";
                    // The CAST to bit comes back as a boxed bool, which is why the direct cast
                    // works.
                    result = (bool)cmd.ExecuteScalar();
                }
            }
            catch (SqlException ex)
            {
                Trace.TraceError($"Failed checking database '{databaseName}': {ex}");
            }
            return result;
        }

        /// <summary>
        /// A non-null state takes precedence: it is passed to ATransaction and the tenant is not
        /// checked at all. Otherwise the tenant must be non-null with AisType "DENTIST" (any
        /// casing), and a connection string is built from its AisUrl.
        /// </summary>
        private static ATransaction BeginTransaction(Tenant tenant, object state)
        {
            if (state != null)
                return ATransaction.BeginTransaction(null, state);
            if (tenant == null)
                throw new ArgumentNullException(nameof(tenant));
            if (!string.Equals(tenant.AisType, "DENTIST", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Improper tenant AisType '" + tenant.AisType + "' for Dentist+ persistor", nameof(tenant));
            return ATransaction.BeginTransaction(GetConnectionString(tenant), null);
        }

        /// <summary>
        /// Turns an AisUrl from GetTenants back into a local connection string. A blank or
        /// malformed URL throws ArgumentException naming the tenant.
        /// </summary>
        private static string GetConnectionString(Tenant tenant)
        {
            if (tenant == null)
                throw new ArgumentNullException(nameof(tenant));
            if (string.IsNullOrWhiteSpace(tenant.AisUrl))
                throw new ArgumentException("'AisUrl' cannot be null or whitespace.", nameof(tenant));

            // AisUrl: mssql://localhost/instname/dbname
            var m = Regex.Match(tenant.AisUrl, @"^mssql://(?<srv>[^/]+)/(?<inst>[^/]+)/(?<db>[^/?]+)", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ArgumentException("Invalid AisUrl '" + tenant.AisUrl + "'", nameof(tenant));
            // Each part is URL-decoded before use, so an escape such as "%20" in the URL becomes a
            // space in the name.
            var aisurl_server = HttpUtility.UrlDecode(m.Result("${srv}"));
            var aisurl_instance = HttpUtility.UrlDecode(m.Result("${inst}"));
            var aisurl_database = HttpUtility.UrlDecode(m.Result("${db}"));
            return GetConnectionString(aisurl_instance, aisurl_database);
        }

        /// <summary>
        /// Always targets the local machine, using the same default-instance mapping as discovery.
        /// "dbmslpcn" selects the shared-memory network library, which reaches only instances on
        /// this computer. Unlike the discovery connection, pooling is left at its default.
        /// </summary>
        private static string GetConnectionString(string instanceName, string dbName)
        {
            if (string.IsNullOrWhiteSpace(dbName))
                throw new ArgumentException("'dbName' cannot be null or whitespace.", nameof(dbName));
            return new SqlConnectionStringBuilder
            {
                DataSource = string.Equals(instanceName, "MSSQLSERVER", StringComparison.OrdinalIgnoreCase) ? @"(local)" : @"(local)\" + instanceName,
                InitialCatalog = dbName,
                IntegratedSecurity = true,
                ConnectTimeout = 10,
                NetworkLibrary = "dbmslpcn",
                ApplicationName = Assembly.GetExecutingAssembly().GetName().Name,
            }.ToString();
        }

        /// <summary>
        /// Returns the row count and the highest TS as a long, used for the certificate-rule tag.
        /// With holdExclusiveLock the TABLOCKX and HOLDLOCK hints keep an exclusive table lock
        /// until the transaction ends, which protects the check-then-replace order in
        /// SaveServerConfiguration.
        /// </summary>
        private static (int Count, long MaxTS) LoadTableCountAndMaxTS(
            ATransaction t,
            string tableName,
            bool holdExclusiveLock)
        {
            var cnt = 0;
            long maxts = 0;
            // The table name is bracket-quoted with "]" doubled, the same escaping
            // IsDentistDatabase applies to database names.
            var sql = "SELECT COUNT(*), CAST(MAX(TS) AS BIGINT) FROM [" + tableName.Replace("]", "]]") + "]" + (holdExclusiveLock ? " WITH (TABLOCKX, HOLDLOCK)" : "");
            using (var cmd = t.CreateCommand(sql))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    cnt = (int)r[0];
                    // On an empty table MAX(TS) is NULL, so the value is read only when the count
                    // is positive. Otherwise unboxing DBNull to long would throw, and the pair (0,
                    // 0) is returned instead.
                    maxts = cnt > 0 ? (long)r[1] : 0;
                }
            return (cnt, maxts);
        }

        /// <summary>
        /// Returns the GUID after "GUID_Company=" in a composite tag, or null when the tag is null
        /// or empty, has no such entry, or holds text that is not a GUID. The value ends at the
        /// next ";" or "," and is trimmed, so "ID=3;TS=99;GUID_Company= &lt;guid&gt; " still
        /// parses.
        /// </summary>
        internal static Guid? TryGetGuidCompany(string tag)
        {
            Guid? result = null;
            if (!string.IsNullOrEmpty(tag))
            { // composite tag, parse
                var m = Regex.Match(tag, @"GUID_Company\s*=\s*([^;,]+)", RegexOptions.IgnoreCase);
                if (m.Success && Guid.TryParse(m.Groups[1].Value.Trim(), out Guid guidCompany))
                    result = guidCompany;
            }
            return result;
        }

        /// <summary>
        /// Builds the SQL conditions for EET_Trzba and adds each value to pars under the parameter
        /// name used in the clause. Conditions are joined with AND, and null or empty filter fields
        /// add nothing. An empty return value tells the callers to omit WHERE.
        /// </summary>
        private static string CreateWhereClause(DbTrzbaFilter filter, Guid? guidCompany, List<SqlParameter> pars)
        {
            var result = new StringBuilder();

            if (guidCompany != null)
            {
                result.Append("GUID_TObchodnyPartner_Template = @GUID_Company");
                Helper.AddWithValue(pars, "@GUID_Company", guidCompany.Value);
            }

            if (filter != null)
            {
                if (filter.GUID != null)
                {
                    var GUID = filter.GUID.Value;
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("GUID = @GUID");
                    Helper.AddWithValue(pars, "@GUID", GUID);
                }
                if (!string.IsNullOrEmpty(filter.eic_popl))
                {
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("eic_popl = @eic_popl");
                    Helper.AddWithValue(pars, "@eic_popl", filter.eic_popl);
                }
                if (filter.id_jednotky.HasValue)
                {
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("id_jednotky = @id_jednotky");
                    Helper.AddWithValue(pars, "@id_jednotky", filter.id_jednotky.Value);
                }
                if (!string.IsNullOrEmpty(filter.id_pokl))
                {
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("id_pokl = @id_pokl");
                    Helper.AddWithValue(pars, "@id_pokl", filter.id_pokl);
                }
                if (!string.IsNullOrEmpty(filter.porad_cis))
                {
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("porad_cis = @porad_cis");
                    Helper.AddWithValue(pars, "@porad_cis", filter.porad_cis);
                }
                // When both dates are set and equal, the rows must match that exact value.
                // Otherwise the dates form a half-open range: od is inclusive and do is exclusive,
                // so od = D1 and do = D2 match D1 <= dat_trzby < D2, and either end may be left
                // open.
                if (filter.dat_trzby_od.HasValue && filter.dat_trzby_do.HasValue && filter.dat_trzby_od == filter.dat_trzby_do)
                { // same date
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("dat_trzby = @dat_trzby");
                    Helper.AddWithValue(pars, "@dat_trzby", filter.dat_trzby_od.Value);
                }
                else
                {
                    if (filter.dat_trzby_od.HasValue)
                    {
                        if (result.Length > 0) result.Append(" AND ");
                        result.Append("dat_trzby >= @dat_trzby_od");
                        Helper.AddWithValue(pars, "@dat_trzby_od", filter.dat_trzby_od.Value);
                    }
                    if (filter.dat_trzby_do.HasValue)
                    {
                        if (result.Length > 0) result.Append(" AND ");
                        result.Append("dat_trzby < @dat_trzby_do");
                        Helper.AddWithValue(pars, "@dat_trzby_do", filter.dat_trzby_do.Value);
                    }
                }
                if (!string.IsNullOrEmpty(filter.pok))
                {
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("pok = @pok");
                    Helper.AddWithValue(pars, "@pok", filter.pok);
                }
                // Closed and Suspended are added whenever they are non-null, so a false value
                // filters too and does not mean "any".
                if (filter.Closed != null)
                {
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("Closed = @Closed");
                    Helper.AddWithValue(pars, "@Closed", filter.Closed);
                }
                if (filter.Suspended != null)
                {
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("Suspended = @Suspended");
                    Helper.AddWithValue(pars, "@Suspended", filter.Suspended);
                }
                if (!string.IsNullOrEmpty(filter.AuthUser))
                {
                    if (result.Length > 0) result.Append(" AND ");
                    result.Append("AuthUser = @AuthUser");
                    Helper.AddWithValue(pars, "@AuthUser", filter.AuthUser);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Used only by LoadTrzbaRecordsByGuids, which rejects a null or empty array first. The
        /// company condition goes into pars, while the GUIDs are written into the clause as quoted
        /// literals. For example, two GUIDs give "GUID IN ('…', '…')", preceded by the company
        /// condition and " AND " when a company is set.
        /// </summary>
        private static string CreateWhereClause(Guid[] guids, Guid? guidCompany, List<SqlParameter> pars)
        {
            var result = new StringBuilder();

            if (guidCompany != null)
            {
                result.Append("GUID_TObchodnyPartner_Template = @GUID_Company");
                Helper.AddWithValue(pars, "@GUID_Company", guidCompany.Value);
            }

            if (result.Length > 0)
                result.Append(" AND ");

            result.Append("GUID IN (");
            for (int igu = 0; igu < guids.Length; igu++)
            {
                if (igu > 0)
                    result.Append(", ");
                // Appending a Guid uses its default format, which contains only hex digits and
                // hyphens.
                result.Append("'").Append(guids[igu]).Append("'");
            }
            result.Append(")");

            return result.ToString();
        }

        /// <summary>
        /// Parses the ID and TS numbers from a composite tag. For a tag built by the loaders, such
        /// as "ID=12;TS=40011;GUID_Company=…", it returns (12, 40011), and a null or empty tag
        /// returns (null, null). A non-empty tag must contain both entries, otherwise the empty
        /// capture makes int.Parse or long.Parse throw FormatException.
        /// </summary>
        private static (int? ID, long? TS) TryGetID_TS(string tag)
        {
            int? ID = null;
            long? TS = null;
            if (!string.IsNullOrEmpty(tag))
            { // composite tag, parse
                var m = Regex.Match(tag, @"ID\s*=\s*(\d+)", RegexOptions.IgnoreCase);
                ID = int.Parse(m.Groups[1].Value);
                m = Regex.Match(tag, @"TS\s*=\s*(\d+)", RegexOptions.IgnoreCase);
                TS = long.Parse(m.Groups[1].Value);
            }
            return (ID, TS);
        }

        /// <summary>
        /// Opens and commits a transaction around the core query, limiting the values to the
        /// tenant's company when its Tag has one. The result array is built before Commit runs and
        /// returned after it.
        /// </summary>
        private static T[] LoadDistinctTrzbaFieldList<T>(Tenant tenant, string columnName, object state, string eic = null, int? id_jednotky = null)
        {
            var guidCompany = TryGetGuidCompany(tenant?.Tag?.ToString());

            using (var t = BeginTransaction(tenant, state))
            {
                var result = LoadDistinctTrzbaFieldList<T>(t, columnName, guidCompany, eic, id_jednotky);
                t.Commit(); // commit1
                return result;
            }
        }

        /// <summary>
        /// Returns the sorted distinct values of one EET_Trzba column, optionally narrowed by
        /// company, eic_popl and id_jednotky. Each filter present adds one AND-joined condition
        /// with its own parameter.
        /// </summary>
        private static T[] LoadDistinctTrzbaFieldList<T>(
            ATransaction t,
            string columnName,
            Guid? guidCompany,
            string eic = null,
            int? id_jednotky = null)
        {
            var result = new List<T>();

            using (var cmd = t.CreateCommand(""))
            {
                // Brackets in the column name are replaced with "_" rather than escaped, so "a]b"
                // becomes "[a_b]". The public wrappers pass only fixed column names.
                var sql = "SELECT DISTINCT [" + columnName.Replace("[", "_").Replace("]", "_") + "] FROM EET_Trzba";
                var sep = " WHERE ";
                if (guidCompany != null)
                {
                    sql += sep + "GUID_TObchodnyPartner_Template = @GUID_Company";
                    cmd.Parameters.AddWithValue("@GUID_Company", guidCompany.Value);
                    sep = " AND ";
                }
                if (!string.IsNullOrEmpty(eic))
                {
                    sql += sep + "eic_popl = @eic_popl";
                    cmd.Parameters.AddWithValue("@eic_popl", eic);
                    sep = " AND ";
                }
                if (id_jednotky.HasValue)
                {
                    sql += sep + "id_jednotky = @id_jednotky";
                    cmd.Parameters.AddWithValue("@id_jednotky", id_jednotky.Value);
                }
                // "ORDER BY 1" sorts by the single selected column.
                sql += " ORDER BY 1";
                cmd.CommandText = sql;

                // Each value is unboxed straight to T, so the column's type must be exactly T. A
                // NULL value comes back as DBNull and makes the cast throw InvalidCastException.
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        result.Add((T)r[0]);

                return result.ToArray();
            }
        }
    }
}
