/*
 * Implements the IETrzbyWebService contract: it queues sales records for background sending and
 * reports their results, manages certificate-assignment rules and imported certificates, and lets
 * clients browse stored records and messages. Most operations follow the same path. GetTenant
 * takes the tenant from the WCF authorization context, CheckAccess authorizes the current
 * principal for a SecurityTarget, and ServerContext.GetPersistor selects the storage backend by
 * the tenant's AisType. Stored Db* records are then mapped to contract types. QueueTrzba
 * validates, checks for duplicates, saves and only then hands the record to TaskProcessor2, which
 * GetTrzbaResult later asks for the outcome. Certificate operations combine the persistor's record
 * of imported certificates with the live certificate store reached through Helper.
 */
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.Helpers;
using ETrzbyServer.Authentication;
using ETrzbyServer.ErrorHandling;
using ETrzbyServer.Helpers;
using ETrzbyServer.Persistence;
using ETrzbyServer.Processing;
using ETrzbyServer.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ETrzbyServer {
    /// <summary>
    /// Has no instance fields; every helper below is static, so each call works only from its
    /// arguments, the current thread principal and the service security context.
    /// </summary>
    public class ETrzbyWebService : IETrzbyWebService {
        internal const string NAMESPACE = "http://cz.valvivex.com/eTrzby/contract";
        /// <summary>
        /// Reported to clients by GetContractVersion; the MinimumClientContract attributes below
        /// ask for 4 or 5, never more than this value.
        /// </summary>
        internal const int CONTRACT_VERSION = 5;

        /// <summary>
        /// Skips GetTenant and CheckAccess, so it answers without any tenant lookup; the build time
        /// comes from the executing assembly's PE header, not from a configuration value.
        /// </summary>
        [ETrzbyWebExceptionHandlingBehavior]
        public ContractVersion GetContractVersion(CallContextType context) {
            return new ContractVersion {
                VersionNumber = CONTRACT_VERSION,
                ServerBuildTimeUtc = PEHelper.GetBuildTimeUtcFromPEHeader(Assembly.GetExecutingAssembly())
            };
        }

        /// <summary>
        /// Diagnostic echo that reports the sent text, the caller's identity and roles, the client
        /// machine name and the resolved tenant, without any CheckAccess call.
        /// </summary>
        [ETrzbyWebExceptionHandlingBehavior]
        public string Test(CallContextType context, string text) {

            if (context == null) throw new ArgumentNullException("context");

            if (text != null) {
                // The check is an ordinal, case-sensitive substring test, so "throw" triggers the
                // UserException with an inner ArgumentException but "Throw" does not.
                if (text.Contains("throw")) throw new UserException("Hello world", new ArgumentException("This is argument exception"));
            }

            string retVal;

            retVal = string.Format("You send text '{0}'", text);
            retVal += "\r\n\r\n";
            retVal += string.Format("Your identity is '{0}'.", Thread.CurrentPrincipal.Identity.Name);
            retVal += "\r\n";
            retVal += "Your roles: ";
            // Only the Admin and User roles are probed; other roles the principal may hold are not
            // listed.
            if (Thread.CurrentPrincipal.IsInRole("Admin")) {
                retVal += "Admin, ";
            }
            if (Thread.CurrentPrincipal.IsInRole("User")) {
                retVal += "User";
            }
            // Removes the separator left when User is missing: Admin only gives "Your roles:
            // Admin, " and becomes "Your roles: Admin"; no role gives "Your roles:" with the
            // trailing space trimmed too.
            retVal = retVal.TrimEnd(',', ' ');
            retVal += "\r\n";
            retVal += string.Format("Your machine name is '{0}'.", context.ClientMachineName);

            // GetTenant may overwrite tenant.Tag from context.GUID_Company, so the Tag printed
            // below reflects this call's context.
            var tenant = GetTenant(context);

            retVal += "\r\n\r\n";
            retVal += "Tenant information:";
            retVal += $"\r\nAisType = '{tenant.AisType}'";
            retVal += $"\r\nAisUrl = '{tenant.AisUrl}'";
            // Tag is null when no GUID_Company was sent and nothing else set it, and the line is
            // then omitted.
            if (tenant.Tag != null) {
                retVal += $"\r\nTag = '{tenant.Tag}'";
            }

            return retVal;
        }

        /// <summary>
        /// Every validation and duplicate check runs before the single SaveTrzbaRecord call, so a
        /// rejected request stores nothing and queues nothing.
        /// </summary>
        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public void QueueTrzba(CallContextType context, TrzbaType trzba) {
            if (context == null) throw new ArgumentNullException("context");
            if (trzba == null) throw new ArgumentNullException("trzba");
            // The GUID is the key that GetTrzbaResult, ReQueueTrzba, DeleteTrzbaRecord and the
            // first duplicate check use, so an empty one is refused up front.
            if (trzba.GUID == Guid.Empty) throw new ArgumentException("GUID must be valid Guid", "trzba");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.SendTrzba);

            {
                //Kontrolovat (^[0-9a-zA-Z\.,:;/#\-_ ]{1,20}$) - Nesmí
                //obsahovat diakritiku. Akceptovat pouze tyto znaky: číslice, znaky anglické abecedy (pouze
                //velká/malá zvlášť), mezera, pomlčka, tečka, čárka, dvojtečka, středník, lomítko, mřížka, podtržítko.
                //Maximálně 20 znaků.

                if (string.IsNullOrWhiteSpace(trzba.eic_popl)) throw new UserException(Resources.TRZBA_EIC_REQUIRED);
                // Needs upper-case "CZ" and then 8 to 10 digits: CZ12345678 and CZ1234567890 pass,
                // CZ1234567, cz12345678 and CZ12345678X fail.
                if (!Regex.IsMatch(trzba.eic_popl, "^CZ[0-9]{8,10}$")) throw new UserException(string.Format(Resources.TRZBA_EIC_INVALID_0, trzba.eic_popl));

                // Turns a blank delegating EIC into null, so whitespace is stored as absent and
                // skips the format check that follows.
                if (string.IsNullOrWhiteSpace(trzba.eic_poverujiciho)) {
                    trzba.eic_poverujiciho = null;
                }

                if (trzba.eic_poverujiciho != null) {
                    if (!Regex.IsMatch(trzba.eic_poverujiciho, "^CZ[0-9]{8,10}$"))
                        throw new UserException(string.Format(Resources.TRZBA_EIC_POVERUJICIHO_INVALID_0, trzba.eic_poverujiciho));
                }

                // Předpokládaný formát  9(9,N)
                if (trzba.id_jednotky < 1 || trzba.id_jednotky > 999999999) {
                    // The valid range is 1 to 999999999, so 0, negative numbers and ten-digit
                    // values are rejected.
                    throw new UserException(string.Format(Resources.TRZBA_JEDNOTKA_0_OUT_OF_RANGE, trzba.id_jednotky));
                }

                // ^[0-9a-zA-Z\.,:;/#\-_ ]{1,20}$
                if (string.IsNullOrWhiteSpace(trzba.id_pokl)) throw new UserException(Resources.TRZBA_POKL_REQUIRED);
                // A whitespace-only value is caught by the check above it, but inner spaces are
                // allowed: "POKL-01/A" and "A 1" pass, while a value with a diacritic or with 21
                // characters fails.
                if (!Regex.IsMatch(trzba.id_pokl, "^[0-9a-zA-Z\\.,:;/#\\-_ ]{1,20}$")) throw new UserException(string.Format(Resources.TRZBA_POKL_INVALID_0, trzba.id_pokl));

                // ^[0-9a-zA-Z\.,:;/#\-_ ]{1,25}$
                if (string.IsNullOrWhiteSpace(trzba.porad_cis)) throw new UserException(Resources.TRZBA_PORAD_CIS_REQUIRED);
                // Uses the same character set as id_pokl but allows up to 25 characters.
                if (!Regex.IsMatch(trzba.porad_cis, "^[0-9a-zA-Z\\.,:;/#\\-_ ]{1,25}$")) throw new UserException(string.Format(Resources.TRZBA_PORAD_CIS_INVALID_0, trzba.porad_cis));

                {
                    // Normalizes before the range checks and the duplicate filters, so the stored
                    // value and the value compared against stored records are both in normalized
                    // form.
                    trzba.dat_trzby = NormalizeDateTime(trzba.dat_trzby);
                    trzba.celk_trzba = NormalizeDecimal(trzba.celk_trzba);

                    // Allows plus or minus 99999999.99, so 100000000.00 or -100000000.00 gives a
                    // UserException carrying the rejected value.
                    if (trzba.celk_trzba < -99999999.99m || trzba.celk_trzba > 99999999.99m) {
                        throw new UserException(string.Format(Resources.TRZBA_CELK_0_OUT_OF_RANGE, trzba.celk_trzba));
                    }
                }

                {
                    // The nullable overload keeps null as null, so an absent amount skips the
                    // range check; an out-of-range value raises ArgumentException here rather than
                    // a UserException as celk_trzba does.
                    trzba.urceno_cerp_zuct = NormalizeDecimal(trzba.urceno_cerp_zuct);
                    if (trzba.urceno_cerp_zuct.HasValue) {
                        var urceno_cerp_zuct = trzba.urceno_cerp_zuct.Value;
                        if (urceno_cerp_zuct < -99999999.99m || urceno_cerp_zuct > 99999999.99m) {
                            throw new ArgumentException($"urceno_cerp_zuct '{trzba.urceno_cerp_zuct}' is out of range", "trzba");
                        }
                    }
                }

                {
                    // Same handling as urceno_cerp_zuct: null passes through, and an out-of-range
                    // value raises ArgumentException.
                    trzba.cerp_zuct = NormalizeDecimal(trzba.cerp_zuct);
                    if (trzba.cerp_zuct.HasValue) {
                        var cerp_zuct = trzba.cerp_zuct.Value;
                        if (cerp_zuct < -99999999.99m || cerp_zuct > 99999999.99m) {
                            throw new ArgumentException($"cerp_zuct '{trzba.cerp_zuct}' is out of range", "trzba");
                        }
                    }
                }

                // The backend is chosen by the tenant's AisType; a null result means no persistor
                // is registered for that AIS, and the same check repeats in every operation below.
                IPersistor persistor = ServerContext.GetPersistor(tenant.AisType);
                if (persistor == null) {
                    throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
                }

                {
                    // The first of three duplicate checks, each a count query: an existing record
                    // with the same GUID stops the request, and the message names the register and
                    // date rather than the GUID.
                    var filter = new DbTrzbaFilter {
                        GUID = trzba.GUID
                    };
                    if (persistor.LoadTrzbaRecordsCount(tenant, filter) > 0) {
                        throw new UserException(string.Format(Resources.TRZBA_ALREADY_EXISTS,
                                trzba.eic_popl,
                                trzba.id_jednotky,
                                trzba.id_pokl,
                                trzba.dat_trzby));
                    }
                }
                {
                    // A from/to range set to the same normalized dat_trzby covers just that
                    // timestamp, so two sales on one register at one moment are rejected and
                    // tagged with the TRZBA_UNIQUE_VIOLATION code.
                    var filter = new DbTrzbaFilter {
                        eic_popl = trzba.eic_popl,
                        id_jednotky = trzba.id_jednotky,
                        id_pokl = trzba.id_pokl,
                        dat_trzby_od = trzba.dat_trzby,
                        dat_trzby_do = trzba.dat_trzby
                    };
                    if (persistor.LoadTrzbaRecordsCount(tenant, filter) > 0) {
                        throw new UserException(string.Format(Resources.TRZBA_UNIQUE_POKLADNA_VIOLATION_EIC_0_JEDN_1_POKL_2_DAT_3,
                                trzba.eic_popl,
                                trzba.id_jednotky,
                                trzba.id_pokl,
                                trzba.dat_trzby), "TRZBA_UNIQUE_VIOLATION");
                    }
                }
                {
                    // Narrows the previous filter by porad_cis, reporting a clash of receipt
                    // number, register and timestamp with the same TRZBA_UNIQUE_VIOLATION code.
                    var filter = new DbTrzbaFilter {
                        eic_popl = trzba.eic_popl,
                        id_jednotky = trzba.id_jednotky,
                        id_pokl = trzba.id_pokl,
                        porad_cis = trzba.porad_cis,
                        dat_trzby_od = trzba.dat_trzby,
                        dat_trzby_do = trzba.dat_trzby
                    };
                    if (persistor.LoadTrzbaRecordsCount(tenant, filter) > 0) {
                        throw new UserException(string.Format(Resources.TRZBA_UNIQUE_UCTENKA_VIOLATION_EIC_0_JEDN_1_POKL_2_PORAD_3_DAT_4,
                                trzba.eic_popl,
                                trzba.id_jednotky,
                                trzba.id_pokl,
                                trzba.porad_cis,
                                trzba.dat_trzby), "TRZBA_UNIQUE_VIOLATION");
                    }
                }

                // The certificate lookup's return value is not kept; because it runs before
                // SaveTrzbaRecord, an exception from it leaves no record stored.
                var configuration = persistor.LoadServerConfiguration(tenant);
                // we need certificate *NOW* in order to serialize the values 
                Helper.FindProperCertificate(configuration.CertificateRules.ToArray(), trzba.eic_popl, trzba.id_jednotky, trzba.id_pokl);

                // Built from the normalized values; Created uses local time, AuthUser comes from
                // the thread principal, and a new record starts neither closed nor suspended.
                var record = new DbTrzbaRecord {
                    GUID = trzba.GUID,
                    overeni = trzba.overeni,
                    eic_popl = trzba.eic_popl,
                    eic_poverujiciho = trzba.eic_poverujiciho,
                    povereni_vice_popl = trzba.povereni_vice_popl,
                    id_jednotky = trzba.id_jednotky,
                    id_pokl = trzba.id_pokl,
                    porad_cis = trzba.porad_cis,
                    dat_trzby = trzba.dat_trzby,
                    celk_trzba = trzba.celk_trzba,
                    urceno_cerp_zuct = trzba.urceno_cerp_zuct,
                    cerp_zuct = trzba.cerp_zuct,
                    pok = null, //! not used on server
                    dat_prij = null, //! not used on server
                    UseTestPortal = trzba.UseTestPortal,
                    Created = DateTime.Now,
                    Closed = false,
                    Suspended = false,
                    AuthUser = Thread.CurrentPrincipal.Identity.Name,
                    ClientMachineName = context.ClientMachineName
                };
                // The record is persisted before queueing; if queueing then throws, the record
                // stays stored and ReQueueTrzba can queue it again by GUID as long as it has no
                // pok.
                persistor.SaveTrzbaRecord(tenant, record);

                // finally queue the task
                TaskProcessor2.QueueTrzbaTask(tenant,  record, true, persistor);
            }
        }

        /// <summary>
        /// Asks TaskProcessor2 for the outcome, waiting up to secondsTimeout; access is checked
        /// against SendTrzba, the same target used for queueing.
        /// </summary>
        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public ProcessingResultType GetTrzbaResult(CallContextType context, Guid guid, int secondsTimeout) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.SendTrzba);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var taskResult = TaskProcessor2.GetTrzbaTaskResult(tenant, guid, TimeSpan.FromSeconds(secondsTimeout), persistor);

            // A null task result means nothing arrived within the timeout: ResultType becomes
            // NoResponse and both flags are false.
            var retVal = new ProcessingResultType {
                ResultType = taskResult == null ? ProcessingResultEnumType.NoResponse : taskResult.Zprava.RESP_type,
                IsClosed = taskResult != null && taskResult.IsClosed,
                IsSuspended = taskResult != null && taskResult.IsSuspended
            };
            // On success dat_prij must have a value or .Value throws; a missing test flag maps to
            // false, and warnings are copied one for one into the contract type.
            if (retVal.ResultType == ProcessingResultEnumType.PokReceived || retVal.ResultType == ProcessingResultEnumType.PortalSuccessReceived) {
                retVal.SuccessResponse = new PortalSuccessResponseType {
                    dat_prij = taskResult.Zprava.RESP_dat_prij.Value,
                    test = taskResult.Zprava.RESP_test.GetValueOrDefault(),
                    pok = taskResult.Zprava.RESP_pok,
                };
                retVal.SuccessResponse.Varovani = Array.ConvertAll(taskResult.Varovani, (X) => new VarovaniType { kod_varov = X.kod_varov, Varovani = X.Varovani, Tag = X.Tag });
            } else if (retVal.ResultType == ProcessingResultEnumType.PortalErrorReceived || retVal.ResultType == ProcessingResultEnumType.PortalSuccessReceived) {
                // On a portal error RESP_kod must hold a value or .Value throws; dat_odmit is
                // copied as it is, and warnings are attached as on the success path.
                retVal.ErrorResponse = new PortalErrorResponseType {
                    dat_odmit = taskResult.Zprava.RESP_dat_odmit,
                    test = taskResult.Zprava.RESP_test.GetValueOrDefault(),
                    Chyba = new ChybaType {
                        kod = taskResult.Zprava.RESP_kod.Value,
                        Chyba = taskResult.Zprava.RESP_Chyba,
                    }
                };
                retVal.ErrorResponse.Varovani = Array.ConvertAll(taskResult.Varovani, (X) => new VarovaniType { kod_varov = X.kod_varov, Varovani = X.Varovani, Tag = X.Tag });
            } else if (retVal.ResultType == ProcessingResultEnumType.NoResponse) {
                /*NOOP*/
            } else {
                // Any other result type carries only the stored exception message; for NoResponse
                // every response field stays null.
                retVal.ExceptionMessage = taskResult.Zprava.RESP_ExceptionMessage;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the stored rules mapped to contract types and then adds live data from the
        /// certificate store: whether each certificate exists, has a private key and when it
        /// becomes valid.
        /// </summary>
        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public ServerConfigurationType GetServerConfiguration(CallContextType context) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.ConfigureServer);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var configuration = persistor.LoadServerConfiguration(tenant);

            var retVal = new ServerConfigurationType();
            retVal.Tag = configuration.Tag;
            // The array holds one slot per stored rule, and the loop fills them in the same order.
            retVal.CertificateRules = new CertificateAssignmentRuleType[configuration.CertificateRules.Count];

            for (int i = 0; i < retVal.CertificateRules.Length; ++i) {
                var dbRule = configuration.CertificateRules[i];
                retVal.CertificateRules[i] = new CertificateAssignmentRuleType {
                    Certificate = new CertificateInfoType {
                        Thumbprint = dbRule.CertThumbprint,
                        Issuer = dbRule.CertIssuer,
                        SerialNumber = dbRule.CertSerial,
                        Subject = dbRule.CertSubject,
                        NotAfter = dbRule.CertNotAfter,
                        FriendlyName = dbRule.CertFriendlyName,
                    },
                    eic_popl = dbRule.eic_popl,
                    id_jednotky = dbRule.id_jednotky,
                    id_pokl = dbRule.id_pokl,
                    Tag = dbRule.Tag
                };
            }

            //! Consolidate loaded certificates
            var certificates = Helper.LoadCertificates();
            // Keyed by thumbprint without regard to case; the indexer assignment lets a thumbprint
            // found twice replace the earlier entry instead of throwing, and the rule count is
            // only a capacity hint.
            var thumbprintDictionary = new Dictionary<string, System.Security.Cryptography.X509Certificates.X509Certificate2>(retVal.CertificateRules.Length, StringComparer.OrdinalIgnoreCase);
            foreach (var X in certificates) {
                thumbprintDictionary[X.Thumbprint] = X;
            }

            foreach (var X in retVal.CertificateRules) {
                // HasPrivateKey and NotBefore are set only when the certificate is present in the
                // store; otherwise they keep their defaults and only Exists = false is reported.
                X.Certificate.Exists = thumbprintDictionary.TryGetValue(X.Certificate.Thumbprint, out var CERT);
                if (X.Certificate.Exists.Value) {
                    X.Certificate.HasPrivateKey = CERT.HasPrivateKey;
                    X.Certificate.NotBefore = CERT.NotBefore;
                }
                // 2019-10-16: ETrzbyClient after July 2019 is unable to deserialize DateTime that has UTC Kind
                // because of restrictions in ValidateDateTime() method. Haha, they said it should be backwards
                // compatible change...
                if (X.Certificate.NotAfter.Kind == DateTimeKind.Unspecified) {
                    // SpecifyKind only relabels the value, keeping its clock time; values already
                    // marked Local or Utc are left unchanged.
                    X.Certificate.NotAfter = DateTime.SpecifyKind(X.Certificate.NotAfter, DateTimeKind.Local);
                }
            }

            return retVal;
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public void SetServerConfiguration(CallContextType context, ServerConfigurationType configuration) {
            if (context == null) throw new ArgumentNullException("context");
            if (configuration == null) throw new ArgumentNullException("configuration");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.ConfigureServer);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }
            var allCertificates = persistor.LoadCertificates(tenant);
            // Thumbprints the persistor recorded through ImportCertificate, compared without
            // regard to case; a rule can only name a certificate listed here.
            var thumbprintDictionary = new Dictionary<string, DbCertificateRecord>(allCertificates.Length, StringComparer.OrdinalIgnoreCase);
            foreach (var X in allCertificates) {
                thumbprintDictionary[X.Thumbprint] = X;
            }

            // validate rules
            foreach (var rule in configuration.CertificateRules ?? Array.Empty<CertificateAssignmentRuleType>()) {
                // A missing certificate is reported as a UserException, while missing identifying
                // fields below raise ArgumentException.
                if (rule.Certificate == null) throw new UserException(Resources.RULE_CERTIFICATE_REQUIRED);
                if (string.IsNullOrWhiteSpace(rule.Certificate.Thumbprint)) throw new ArgumentException("Certificate thumbprint is required", "configuration");
                if (string.IsNullOrWhiteSpace(rule.Certificate.Issuer)) throw new ArgumentException("Certificate issuer is required", "configuration");
                if (string.IsNullOrWhiteSpace(rule.Certificate.SerialNumber)) throw new ArgumentException("Certificate serial number is required", "configuration");
                if (string.IsNullOrWhiteSpace(rule.Certificate.Subject)) throw new ArgumentException("Certificate subject number is required", "configuration");
                // A blank friendly name is stored as null rather than as whitespace.
                if (string.IsNullOrWhiteSpace(rule.Certificate.FriendlyName)) {
                    rule.Certificate.FriendlyName = null;
                }
                if (!thumbprintDictionary.ContainsKey(rule.Certificate.Thumbprint)) throw new InvalidOperationException($"Certificate with thumbprint '{rule.Certificate.Thumbprint}' was not imported by module");

                // Beyond being recorded as imported, the certificate must still be in the store,
                // must have a private key, and must be inside its validity window at the current
                // local time.
                var foundC = Helper.FindCertificateByThumbprint(rule.Certificate.Thumbprint);
                if (foundC == null) throw new UserException(string.Format(Resources.TRZBA_CERT_0_NOT_FOUND_1_2_3_4_5_6_7,
                    rule.Certificate.FriendlyName,
                    rule.Certificate.Subject,
                    rule.Certificate.Issuer,
                    rule.Certificate.SerialNumber,
                    rule.Certificate.Thumbprint,
                    string.IsNullOrWhiteSpace(rule.eic_popl) ? Resources.RULE_ANY_EIC : rule.eic_popl,
                    rule.id_jednotky.HasValue ? rule.id_jednotky.Value.ToString() : Resources.RULE_ANY_JEDNOTKA,
                    string.IsNullOrWhiteSpace(rule.id_pokl) ? Resources.RULE_ANY_POKL : rule.id_pokl
                ));
                if (!foundC.HasPrivateKey) throw new UserException(string.Format(Resources.TRZBA_CERT_0_PRIV_KEY_1_2_3_4,
                     foundC.FriendlyName,
                     foundC.Subject,
                     foundC.Issuer,
                     foundC.SerialNumber,
                     foundC.Thumbprint));
                if (foundC.NotBefore > DateTime.Now || foundC.NotAfter < DateTime.Now) throw new UserException(string.Format(Resources.TRZBA_CERT_0_EXPIRED_1_2_3_4,
                    foundC.FriendlyName,
                    foundC.Subject,
                    foundC.Issuer,
                    foundC.SerialNumber,
                    foundC.Thumbprint));

                // Blank EIC and id_pokl become null, meaning "any". Together with the checks that
                // follow this enforces a hierarchy: (null, null, null) is a catch-all,
                // (CZ12345678, null, null) covers one EIC, (CZ12345678, null, "P1") fails with
                // RULE_JEDNOTKA_NULL, and (null, 5, null) fails with RULE_EIC_NULL.
                if (string.IsNullOrWhiteSpace(rule.eic_popl)) {
                    rule.eic_popl = null;
                }
                if (string.IsNullOrWhiteSpace(rule.id_pokl)) /* pokl==null means FOR ALL POKL */ {
                    rule.id_pokl = null;
                }
                if (rule.eic_popl == null) {
                    if (!(rule.id_jednotky == null && rule.id_pokl == null)) throw new UserException(Resources.RULE_EIC_NULL);
                }
                if (rule.eic_popl != null && !Regex.IsMatch(rule.eic_popl, "^CZ[0-9]{8,10}$")) throw new UserException(string.Format(Resources.RULE_EIC_INVALID_0, rule.eic_popl));
                if (rule.id_jednotky == null && rule.id_pokl != null) throw new UserException(Resources.RULE_JEDNOTKA_NULL);
                if (rule.id_jednotky != null) {
                    // Uses the same 1 to 999999999 range as id_jednotky in QueueTrzba, so a rule
                    // can match any valid sale value.
                    if (rule.id_jednotky.Value < 1 || rule.id_jednotky.Value > 999999999) throw new UserException(string.Format(Resources.RULE_JEDNOTKA_0_OUT_OF_RANGE, rule.id_jednotky.Value));
                }
                // Uses the same pattern as id_pokl in QueueTrzba.
                if (rule.id_pokl != null && !Regex.IsMatch(rule.id_pokl, "^[0-9a-zA-Z\\.,:;/#\\-_ ]{1,20}$"))  throw new UserException(string.Format(Resources.RULE_POKL_INVALID_0, rule.id_pokl));
            }

            // check for duplicate rules
            //! 1. Nececháváme žádné DUPLICATY.
            //! KEY:("<EIC>", <id_jednotky>, "<id_pokl>")
            var donotcare = new Dictionary<Tuple<string, int?, string>, bool>(new ComparisonBasedEqualityComparer<Tuple<string, int?, string>>(
                (x, y) => StringComparer.OrdinalIgnoreCase.Equals(x.Item1 ?? String.Empty, y.Item1 ?? String.Empty)
                       && x.Item2 == y.Item2
                       && StringComparer.OrdinalIgnoreCase.Equals(x.Item3 ?? String.Empty, y.Item3 ?? String.Empty),
                obj => StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item1 ?? String.Empty) ^ obj.Item2 ?? 0 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item3 ?? String.Empty)));
            // Keys are compared with the comparer built in the statement above: case-insensitive,
            // with null and empty treated as equal, so ("cz12345678", 1, "p1") and ("CZ12345678",
            // 1, "P1") count as duplicates. Two catch-all rules also collide.
            foreach (var rule in configuration.CertificateRules ?? Array.Empty<CertificateAssignmentRuleType>()) {
                var key = new Tuple<string, int?, string>(rule.eic_popl, rule.id_jednotky, rule.id_pokl);
                // The cast to object lets the ?? operator combine the nullable id_jednotky with a
                // string resource, so missing parts are shown as the "any" texts.
                if (donotcare.ContainsKey(key)) throw new UserException(string.Format(Resources.RULE_UNIQUE_CONSTRAINT_VIOLATION_0_1_2,
                    rule.eic_popl ?? Resources.RULE_ANY_EIC,
                    (object)rule.id_jednotky ?? Resources.RULE_ANY_JEDNOTKA,
                    rule.id_pokl ?? Resources.RULE_ANY_POKL
                ));
                donotcare.Add(key, true);
            }

            // CertNotAfter is taken from the value sent by the client, not from the certificate in
            // the store; GetEarliestCertificateExpirationTime later reads this stored value.
            var dbConfiguration = new DbServerConfiguration();
            dbConfiguration.Tag = configuration.Tag;
            if (configuration.CertificateRules != null) {
                foreach (var rule in configuration.CertificateRules) {
                    var dbRule = new DbCertificateRuleRecord {
                        CertThumbprint = rule.Certificate.Thumbprint,
                        CertIssuer = rule.Certificate.Issuer,
                        CertSerial = rule.Certificate.SerialNumber,
                        CertSubject = rule.Certificate.Subject,
                        CertNotAfter = rule.Certificate.NotAfter,
                        CertFriendlyName = rule.Certificate.FriendlyName,
                        eic_popl = rule.eic_popl,
                        id_jednotky = rule.id_jednotky,
                        id_pokl = rule.id_pokl,
                        Tag = rule.Tag
                    };
                    dbConfiguration.CertificateRules.Add(dbRule);
                }
            }
            persistor.SaveServerConfiguration(tenant, dbConfiguration);
        }

        /// <summary>
        /// Returns only store certificates that pass the filter and whose thumbprint the persistor
        /// recorded as imported for this tenant.
        /// </summary>
        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public CertificateDescriptorType[] LoadServerCertificates(CallContextType context, CertificateFilterType filter) {
            if (context == null) throw new ArgumentNullException("context");
            if (filter == null) throw new ArgumentNullException("filter");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.ConfigureServer);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var allCertificates = persistor.LoadCertificates(tenant);
            var thumbprintDictionary = new Dictionary<string, DbCertificateRecord>(allCertificates.Length, StringComparer.OrdinalIgnoreCase);
            foreach (var X in allCertificates) {
                thumbprintDictionary[X.Thumbprint] = X;
            }

            //! must return only those certificates that were imported by the module
            var certificates = Helper.LoadCertificates();
            // The capacity is the number of store certificates, an upper bound on the result size.
            var result = new List<CertificateDescriptorType>(certificates.Length);
            foreach (var X in certificates) {
                // Applies the filter first and then requires the thumbprint to be among the
                // imported ones.
                if (ConformsFilter(X, filter) && thumbprintDictionary.ContainsKey(X.Thumbprint)) {
                    result.Add(new CertificateDescriptorType {
                        Issuer = X.Issuer,
                        SerialNumber = X.SerialNumber,
                        Subject = X.Subject,
                        KeyUsage = Helper.GetKeyUsage(X),
                        EnhancedKeyUsage = Helper.GetEnhancedKeyUsage(X),
                        FriendlyName = X.FriendlyName,
                        NotBefore = X.NotBefore,
                        NotAfter = X.NotAfter,
                        HasPrivateKey = X.HasPrivateKey,
                        Thumbprint = X.Thumbprint
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Authorizes before checking its arguments, so GetTenant reads context before the context
        /// null check runs. The password is sent as Base64-encoded UTF-8 text, and the certificate
        /// must carry a private key.
        /// </summary>
        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public CertificateImportReportType ImportCertificate(CallContextType context, byte[] rawCertificate, string password) {
            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.ConfigureServer);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            if (context == null) throw new ArgumentNullException("context");
            if (rawCertificate == null || rawCertificate.Length < 1) throw new ArgumentNullException("rawCertificate");
            if (string.IsNullOrEmpty(password)) throw new UserException(Resources.CERT_PASSWORD_REQUIRED);

            // Convert.FromBase64String throws FormatException when the password is not valid
            // Base64, before any certificate is loaded.
            var obfuscatedBytes = Convert.FromBase64String(password);
            password = Encoding.UTF8.GetString(obfuscatedBytes);

            // PersistKeySet keeps the private key in its key container after this object is gone;
            // a wrong password makes the X509Certificate2 constructor throw.
            var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(rawCertificate, password,
                System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);
            if (!cert.HasPrivateKey) throw new UserException(Resources.CERT_NO_PRIV_KEY);

            // Only once the certificate is in the store is the import recorded, which is what
            // SetServerConfiguration and LoadServerCertificates later check against.
            Helper.ImportCertificate(cert, out var storeName, out var storeLocation);

            // save to database that certificate was imported by us
            var certificateRecord = new DbCertificateRecord {
                Thumbprint = cert.Thumbprint,
                Issuer = cert.Issuer,
                Serial = cert.SerialNumber,
                Subject = cert.Subject,
                NotAfter = cert.NotAfter,
                FriendlyName = cert.FriendlyName,
                Created = DateTime.Now,
                AuthUser = Thread.CurrentPrincipal.Identity.Name
            };
            persistor.SaveCertificate(tenant, certificateRecord);

            // Reports the store used and the identity the server process runs under.
            return new CertificateImportReportType {
                StoreName = storeName.ToString(),
                UserName = Helper.ProcessIdentityName,
            };
        }

        /// <summary>
        /// A filter with a GUID is checked against the narrower LoadTrzbaRecordByGuid target, and
        /// any other filter against LoadTrzbaRecords.
        /// </summary>
        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public TrzbaRecordType[] LoadTrzbaRecords(CallContextType context, TrzbaFilterType filter) {
            if (context == null) throw new ArgumentNullException("context");
            if (filter == null) throw new ArgumentNullException("filter");

            var tenant = GetTenant(context);
            if (filter.GUID.HasValue) {
                CheckAccess(tenant, SecurityTarget.LoadTrzbaRecordByGuid);
            } else {
                CheckAccess(tenant, SecurityTarget.LoadTrzbaRecords);
            }

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var dbFilter = ConvertFilter(filter);
            var records = persistor.LoadTrzbaRecords(tenant, dbFilter);
            // A null from the persistor becomes an empty array, so clients never receive null.
            if (records == null) {
                records = new DbTrzbaRecord[] { }; //! no nulls
            }

            var returnArray = new TrzbaRecordType[records.Length];
            for (int i = 0; i < returnArray.Length; ++i) {
                returnArray[i] = ConvertTrzba(records[i]);
            }

            return returnArray;
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public TrzbaRecordType[] LoadTrzbaRecordsByGuids(CallContextType context, Guid[] guids) {
            if (context == null) throw new ArgumentNullException("context");
            if (guids == null) throw new ArgumentNullException("guids");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.LoadTrzbaRecordByGuid);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var records = persistor.LoadTrzbaRecordsByGuids(tenant, guids);
            if (records == null) {
                records = new DbTrzbaRecord[] { }; //! no nulls
            }

            var returnArray = new TrzbaRecordType[records.Length];
            for (int i = 0; i < returnArray.Length; ++i) {
                returnArray[i] = ConvertTrzba(records[i]);
            }

            return returnArray;
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public int LoadTrzbaRecordsCount(CallContextType context, TrzbaFilterType filter) {
            if (context == null) throw new ArgumentNullException("context");
            if (filter == null) throw new ArgumentNullException("filter");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.LoadTrzbaRecordsCount);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var dbFilter = ConvertFilter(filter);
            return persistor.LoadTrzbaRecordsCount(tenant, dbFilter);
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public ZpravaRecordType[] LoadZpravaRecords(CallContextType context, Guid guidTrzba) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.LoadTrzbaRecordByGuid);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var records = persistor.LoadZpravaRecords(tenant, guidTrzba);
            if (records == null) {
                records = new DbZpravaRecord[] { }; //! no nulls
            }

            var returnArray = new ZpravaRecordType[records.Length];
            for (int i = 0; i < returnArray.Length; ++i) {
                DbZpravaRecord DB = records[i];
                returnArray[i] = new ZpravaRecordType {
                    uuid_zpravy = DB.uuid_zpravy,
                    Tag = DB.Tag,
                    dat_odesl = DB.dat_odesl,
                    prvni_zaslani = DB.prvni_zaslani,
                    CertThumbprint = DB.CertThumbprint,
                    RESP_type = DB.RESP_type,
                    RESP_pok = DB.RESP_pok,
                    RESP_kod = DB.RESP_kod,
                    RESP_Chyba = DB.RESP_Chyba,
                    RESP_test = DB.RESP_test,
                    RESP_ExceptionMessage = DB.RESP_ExceptionMessage,
                };
            }

            return returnArray;
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public ZpravaRecordDetailType LoadZpravaRecord(CallContextType context, Guid uuid_zpravy) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.LoadTrzbaRecordByGuid);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var DB = persistor.LoadZpravaRecord(tenant, uuid_zpravy);
            // An unknown uuid_zpravy returns null instead of throwing, and the warnings are then
            // not loaded.
            if (DB == null) return null; //! might not exist

            var externDB = persistor.LoadVarovaniRecords(tenant, uuid_zpravy);

            var result = new ZpravaRecordDetailType {
                uuid_zpravy = DB.uuid_zpravy,
                Tag = DB.Tag,
                dat_odesl = DB.dat_odesl,
                prvni_zaslani = DB.prvni_zaslani,
                CertThumbprint = DB.CertThumbprint,
                Request = DB.Request,
                Response = DB.Response,
                RESP_type = DB.RESP_type,
                RESP_uuid_zpravy = DB.RESP_uuid_zpravy,
                RESP_dat_prij = DB.RESP_dat_prij,
                RESP_dat_odmit = DB.RESP_dat_odmit,
                RESP_pok = DB.RESP_pok,
                RESP_kod = DB.RESP_kod,
                RESP_Chyba = DB.RESP_Chyba,
                RESP_test = DB.RESP_test,
                RESP_ExceptionMessage = DB.RESP_ExceptionMessage
            };
            // Warnings are copied only when the persistor returned an array; null is replaced by
            // an empty array.
            VarovaniType[] varovaniTypeArray = null;
            if (externDB != null) {
                varovaniTypeArray = Array.ConvertAll(externDB, (X) => {
                    return new VarovaniType {
                        kod_varov = X.kod_varov,
                        Varovani = X.Varovani,
                        Tag = X.Tag
                    };
                });
            }
            result.Varovani = varovaniTypeArray ?? new VarovaniType[] { };
            return result;
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public void DeleteTrzbaRecord(CallContextType context, Guid guidTrzba) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.DeleteTrzbaRecord);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            // ensure that there is no task
            TaskProcessor2.RemoveTrzbaTask(tenant, guidTrzba);

            var records = persistor.LoadTrzbaRecords(tenant, new DbTrzbaFilter { GUID = guidTrzba });
            // Zero matches means nothing to delete; more than one record with the same GUID breaks
            // the uniqueness that QueueTrzba enforces and is reported as an invalid state.
            if (records.Length > 0) {
                if (records.Length > 1) {
                    throw new InvalidOperationException($"Invalid count {records.Length} of trzba records with GUID = '{guidTrzba}'.");
                }
                if (!string.IsNullOrWhiteSpace(records[0].pok)) {
                    throw new UserException(Resources.CANNOT_DELETE_TRZBA_WITH_POK);
                }

                persistor.DeleteTrzbaRecord(tenant, guidTrzba);
            }
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public void SetTrzbaRecordClosed(CallContextType context, Guid guidTrzba) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.ChangeTrzbaRecord);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            // ensure that there is no task
            TaskProcessor2.RemoveTrzbaTask(tenant, guidTrzba);

            var records = persistor.LoadTrzbaRecords(tenant, new DbTrzbaFilter { GUID = guidTrzba });
            if (records.Length < 1) {
                throw new ArgumentException($"No trzba record with GUID = '{guidTrzba}' found.");
            }
            if (records.Length > 1) {
                throw new InvalidOperationException($"Invalid count {records.Length} of trzba records with GUID = '{guidTrzba}'.");
            }

            var record = records[0];
            if (!record.Closed) {
                record.Closed = true;
                persistor.SaveTrzbaRecord(tenant, record);
            }
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public void ReQueueTrzba(CallContextType context, Guid guidTrzba) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.ChangeTrzbaRecord);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            // ensure that there is no task
            TaskProcessor2.RemoveTrzbaTask(tenant, guidTrzba);
            var records = persistor.LoadTrzbaRecords(tenant, new DbTrzbaFilter { GUID = guidTrzba });
            if (records.Length < 1) {
                throw new ArgumentException($"No trzba record with GUID = '{guidTrzba}' found.");
            }
            if (records.Length > 1) {
                throw new InvalidOperationException($"Invalid count {records.Length} of trzba records with GUID = '{guidTrzba}'.");
            }

            var record = records[0];
            if (!string.IsNullOrWhiteSpace(record.pok)) {
                throw new UserException(Resources.CANNOT_REQUEUE_TRZBA_WITH_POK);
            }

            record.Closed = false;
            record.Suspended = false;
            persistor.SaveTrzbaRecord(tenant, record);

            TaskProcessor2.QueueTrzbaTask(tenant, record, firstAttempt: false, persistor: persistor);
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public string[] LoadAuthUser(CallContextType context) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.LoadTrzbaRecords);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var retVal = persistor.LoadAuthUser(tenant);
            if (retVal == null) {
                retVal = new string[] { }; //! no nulls
            }

            return retVal;
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public string[] LoadDic(CallContextType context) {
            // Always throws CLIENT_CONTRACT_VERSION_TOO_OLD, whatever the input, and without a
            // tenant lookup or access check; the next two methods do the same.
            throw new UserException(Resources.CLIENT_CONTRACT_VERSION_TOO_OLD);
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public int[] LoadIdProvozovna(CallContextType context, string dic) {
            throw new UserException(Resources.CLIENT_CONTRACT_VERSION_TOO_OLD);
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public string[] LoadIdPokladna(CallContextType context, string dic, int? id_provozovna) {
            throw new UserException(Resources.CLIENT_CONTRACT_VERSION_TOO_OLD);
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public string[] LoadEic(CallContextType context) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.LoadTrzbaRecords);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var retVal = persistor.LoadEic(tenant);
            if (retVal == null) {
                retVal = new string[] { }; //! no nulls
            }

            return retVal;
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public int[] LoadIdJednotky(CallContextType context, string eic) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.LoadTrzbaRecords);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            int[] idJednotkyArray = persistor.LoadIdJednotky(tenant, eic);
            return idJednotkyArray ?? Array.Empty<int>();
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public string[] LoadIdPokl(CallContextType context, string eic, int? id_jednotky) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.LoadTrzbaRecords);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            string[] idPoklArray = persistor.LoadIdPokladna(tenant, eic, id_jednotky);
            return idPoklArray ?? Array.Empty<string>();
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(4)]
        public DateTime? GetEarliestCertificateExpirationTime(CallContextType context, string eic, int? id_jednotky, string id_pokl) {
            if (context == null) throw new ArgumentNullException("context");
            if (id_jednotky != null) {
                if (string.IsNullOrWhiteSpace(eic)) throw new ArgumentNullException("eic", "Value of eic must not be null if the id_jednotky has a non-null value.");
            } else {
                if (!string.IsNullOrWhiteSpace(id_pokl)) {
                    throw new ArgumentNullException("id_jednotky", "Value od id_jednotky must have a value if the id_pokl has a non-null value.");
                }
            }

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.GetEarliestCertificateExpirationTime);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            // Reads CertNotAfter from the stored rules, not from the certificate store; with no
            // matching rule the result is null.
            var certRules = persistor.LoadServerConfiguration(tenant).CertificateRules;
            if (!string.IsNullOrWhiteSpace(eic)) {
                certRules = certRules.FindAll(R => string.IsNullOrWhiteSpace(R.eic_popl) || R.eic_popl.Equals(eic, StringComparison.OrdinalIgnoreCase));
                if (id_jednotky != null) {
                    certRules = certRules.FindAll(R => R.id_jednotky == null || R.id_jednotky.Value == id_jednotky.Value);
                    if (!string.IsNullOrWhiteSpace(id_pokl)) {
                        certRules = certRules.FindAll(R => string.IsNullOrWhiteSpace(R.id_pokl) || R.id_pokl.Equals(id_pokl, StringComparison.OrdinalIgnoreCase));
                    }
                }
            }

            DateTime? result = null;
            foreach (var rule in certRules) {
                // Keeps the smallest CertNotAfter seen, starting from the first rule.
                if (result == null || result.Value > rule.CertNotAfter) {
                    result = rule.CertNotAfter;
                }
            }
            return result;
        }

        [ETrzbyWebExceptionHandlingBehavior]
        [MinimumClientContract(5)]
        public CertificateRuleStatusType GetCertificateRuleStatus(CallContextType context, string eic, int id_jednotky, string id_pokl) {
            if (context == null) throw new ArgumentNullException("context");

            var tenant = GetTenant(context);
            CheckAccess(tenant, SecurityTarget.GetCertificateRuleStatus);

            var persistor = ServerContext.GetPersistor(tenant.AisType);
            if (persistor == null) {
                throw new InvalidOperationException($"No persistor was found for the AIS '{tenant.AisType}'");
            }

            var configuration = persistor.LoadServerConfiguration(tenant);

            return Helper.GetCertificateRuleStatus(configuration.CertificateRules.ToArray(), eic, id_jednotky, id_pokl);
        }

        /// <summary>
        /// Reads the Tenant object that authentication placed in the authorization context's
        /// "Tenant" property. When the client sends GUID_Company, it overwrites that object's Tag,
        /// for example with "GUID_Company=" followed by the GUID in upper case.
        /// </summary>
        private static Tenant GetTenant(CallContextType context) {
            var tenant = (Tenant)ServiceSecurityContext.Current.AuthorizationContext.Properties["Tenant"];
            if (tenant == null) throw new InvalidOperationException("No tenant present");

            if (context.GUID_Company != null) {
                var guid = context.GUID_Company.GetValueOrDefault();
                tenant.Tag = "GUID_Company=" + guid.ToString().ToUpperInvariant();
            }

            return tenant;
        }

        /// <summary>
        /// Before asking the tenant's auth provider, requires an authenticated thread principal
        /// whose Identity is the very same object as the service security context's
        /// PrimaryIdentity; a matching name alone is not enough. Every call in this class uses the
        /// default null targetParams.
        /// </summary>
        private static void CheckAccess(Tenant tenant, SecurityTarget target, string targetParams = null) {
            var principal = Thread.CurrentPrincipal;
            if (principal == null) {
                throw new System.Exception("Current thread principal is null.");
            }
            if (!principal.Identity.IsAuthenticated) {
                throw new System.Exception($"Current thread identity '{principal.Identity.Name}' is not authenticated.");
            }
            var identity = ServiceSecurityContext.Current.PrimaryIdentity;
            if (identity == null) {
                throw new System.Exception("Current service security context primary identity is null.");
            }
            if (!object.ReferenceEquals(principal.Identity, identity)) {
                throw new System.Exception($"Identities don't match. ServiceSecurityContext.Current.PrimaryIdentity: '{identity.Name}', Thread.CurrentPrincipal.Identity: '{principal.Identity.Name}'.");
            }

            var authProvider = ServerContext.GetAuthProvider(tenant.AisType);
            if (authProvider == null) {
                throw new InvalidOperationException($"Missing Authentication Provider specification for AIS '{tenant.AisType}' in the application configuration file.");
            }

            // A refusal raises UserSecurityException naming the target, unlike the plain
            // exceptions used above for an inconsistent security context.
            if (!authProvider.AuthorizeUser(tenant, principal, target, targetParams)) {
                throw new UserSecurityException(target);
            }
        }

        private static DateTime NormalizeDateTime(DateTime dt) => Helper.NormalizeDateTime(dt);

        private static decimal NormalizeDecimal(decimal a) => Helper.NormalizeDecimal(a);

        /// <summary>
        /// Keeps null as null and normalizes any present value with the non-nullable overload.
        /// </summary>
        private static decimal? NormalizeDecimal(decimal? a) {
            if (!a.HasValue) return null;
            return NormalizeDecimal(a.Value);
        }

        /// <summary>
        /// Each criterion that is set must match, and unset or blank ones are ignored. IsExpired
        /// true accepts any certificate outside its validity window, including one that is not yet
        /// valid; false accepts only certificates valid at the current local time.
        /// </summary>
        private static bool ConformsFilter(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, CertificateFilterType filter) {
            if (certificate == null) throw new ArgumentNullException("certificate");
            if (filter == null) throw new ArgumentNullException("filter");

            if (!string.IsNullOrWhiteSpace(filter.Thumbprint)) {
                if (!string.Equals(filter.Thumbprint, certificate.Thumbprint, StringComparison.OrdinalIgnoreCase)) return false;
            }
            if (filter.HasPrivateKey != null) {
                if (filter.HasPrivateKey.Value != certificate.HasPrivateKey) return false;
            }
            if (filter.IsExpired != null) {
                var now = DateTime.Now;
                if (filter.IsExpired.Value) {
                    if (certificate.NotBefore <= now && certificate.NotAfter >= now) return false; // NOT expired
                } else {
                    if (certificate.NotBefore > now || certificate.NotAfter < now) return false; // expired
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the filter fields one for one, without validation, so the persistor decides how
        /// null criteria are treated.
        /// </summary>
        private static DbTrzbaFilter ConvertFilter(TrzbaFilterType filter) {
            return new DbTrzbaFilter {
                GUID = filter.GUID,
                eic_popl = filter.eic_popl,
                id_jednotky = filter.id_jednotky,
                id_pokl = filter.id_pokl,
                dat_trzby_od = filter.dat_trzby_od,
                dat_trzby_do = filter.dat_trzby_do,
                pok = filter.pok,
                Closed = filter.Closed,
                Suspended = filter.Suspended,
                AuthUser = filter.AuthUser
            };
        }

        /// <summary>
        /// Maps the persistor's warnings for a message to contract types, returning an empty array
        /// instead of null.
        /// </summary>
        private static VarovaniType[] LoadVarovani(Tenant tenant, IPersistor persistor, Guid uuid_zpravy) {
            var vars = persistor.LoadVarovaniRecords(tenant, uuid_zpravy);
            if (vars == null) {
                vars = new DbVarovaniRecord[] { }; //! no nulls
            }
            var retVal = new VarovaniType[vars.Length];
            for (int i = 0; i < retVal.Length; ++i) {
                retVal[i] = new VarovaniType {
                    Tag = vars[i].Tag,
                    kod_varov = vars[i].kod_varov,
                    Varovani = vars[i].Varovani
                };
            }
            return retVal;
        }

        /// <summary>
        /// Maps every stored field, including Tag, pok and dat_prij, which QueueTrzba does not set
        /// itself.
        /// </summary>
        private static TrzbaRecordType ConvertTrzba(DbTrzbaRecord record) {
            return new TrzbaRecordType {
                GUID = record.GUID,
                Tag = record.Tag,
                overeni = record.overeni,
                eic_popl = record.eic_popl,
                eic_poverujiciho = record.eic_poverujiciho,
                povereni_vice_popl = record.povereni_vice_popl,
                id_jednotky = record.id_jednotky,
                id_pokl = record.id_pokl,
                porad_cis = record.porad_cis,
                dat_trzby = record.dat_trzby,
                celk_trzba = record.celk_trzba,
                urceno_cerp_zuct = record.urceno_cerp_zuct,
                cerp_zuct = record.cerp_zuct,
                pok = record.pok,
                dat_prij = record.dat_prij,
                UseTestPortal = record.UseTestPortal,
                Created = record.Created,
                Closed = record.Closed,
                Suspended = record.Suspended,
                AuthUser = record.AuthUser,
                ClientMachineName = record.ClientMachineName
            };
        }

    }
}
