using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALVIVEX.Tools.Helpers;
using ETrzbyServer.Helpers;
using ETrzbyServer.Persistence;
using ETrzbyServer.PortalEET;
using ETrzbyServer.PortalEET.SoapReference2;

namespace ETrzbyServer.Processing
{
    /// <summary>
    /// This class represents a single task processed by the <see cref="EetWorker"/>.
    /// </summary>
    internal class TrzbaTask
    {
        DbZpravaRecord   _zprava;
        List<DbVarovaniRecord> _varovani;
        CancellationToken  _cancellationToken;

        /// <summary>
        /// Creates a new instance of the <see cref="TrzbaTask"/> class.
        /// </summary>
        /// <param name="tenant">The tenant to which the <paramref name="trzba"/> record belongs.</param>
        /// <param name="trzba">The database record containing the transaction data.</param>
        /// <param name="firstAttempt">If set to <c>true</c>, the sending of the request is considered the first attempt.</param>
        /// <param name="persistor">The instance of <see cref="IPersistor"/> to use or <c>null</c> to use the global instance.</param>
        /// <param name="cancellationToken">The token to listen to if the operation has been requested to be cancelled.</param>
        public TrzbaTask(Tenant tenant, DbTrzbaRecord trzba, bool firstAttempt, IPersistor persistor, CancellationToken cancellationToken)
        {
            if (tenant == null)
                throw new ArgumentNullException("tenant");

            if (trzba == null)
                throw new ArgumentNullException("trzba");

            Tenant = tenant;
            Trzba = trzba;
            FirstAttempt = firstAttempt;
            Persistor = persistor;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Gets the <see cref="Tenant"/> to which the <see cref="Trzba"/> record belongs.
        /// </summary>
        public Tenant Tenant { get; private set; }

        /// <summary>
        /// Gets the database record representing the transaction sent for processing.
        /// </summary>
        public DbTrzbaRecord Trzba { get; private set; }

        /// <summary>
        /// Gets a boolean value indicating whether this is the first attempt to process the <see cref="Trzba"/>.
        /// </summary>
        public bool FirstAttempt { get; private set; }

        /// <summary>
        /// Gets the <see cref="IPersistor"/> instance to use in the current instance, or <c>null</c> if a global instance should be used.
        /// </summary>
        public IPersistor Persistor { get; private set; }

        /// <summary>
        /// Gets a boolean value indicating whether the <see cref="Trzba"/> is currently being processed.
        /// </summary>
        public bool IsProcessing { get; private set; }

        /// <summary>
        /// Gets a boolean value indicating whether the <see cref="Trzba"/> is closed and will be no further processing.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return Trzba.Closed;
            }
        }

        /// <summary>
        /// Gets a boolean value indicating whether the <see cref="Trzba"/> is supended and will be retried with an alternative configuration.
        /// </summary>
        public bool IsSuspended
        {
            get
            {
                return Trzba.Suspended;
            }
        }

        /// <summary>
        /// Gets the result <see cref="DbZpravaRecord"/>.
        /// </summary>
        public DbZpravaRecord Zprava
        {
            get
            {
                return _zprava;
            }
        }

        /// <summary>
        /// Gets the result <see cref="DbVarovaniRecord"/> collection.
        /// </summary>
        public DbVarovaniRecord[] Varovani
        {
            get
            {
                return _varovani?.ToArray() ?? Array.Empty<DbVarovaniRecord>();
            }
        }

        /// <summary>
        /// Performs the processing of the task.
        /// </summary>
        /// <returns>A <see cref="System.Threading.Tasks.Task"/> object representing the asynchronous background process.</returns>
        public async Task ProcessAsync()
        {
            if (this.IsProcessing || this.IsClosed)
                return;

            try
            {
                this.IsProcessing = true;
                await ProcessCoreAsync();
            }
            finally
            {
                this.IsProcessing = false;
            }
        }

        /// <summary>
        /// Performs the processing of the task.
        /// </summary>
        private async Task ProcessCoreAsync()
        {
            IPersistor persistor;

            _varovani = new List<DbVarovaniRecord>();

            _zprava = new DbZpravaRecord()
            {
                GUID_Trzba      = this.Trzba.GUID,
                dat_odesl       = Helper.NormalizeDateTime(DateTime.Now),
                prvni_zaslani   = this.FirstAttempt,
                RESP_type       = ProcessingResultEnumType.NoResponse
            };

            try
            {
                _cancellationToken.ThrowIfCancellationRequested();

                // Try to select a proper persistor
                persistor = this.Persistor;
                if (persistor == null)
                {
                    persistor = ServerContext.GetPersistor(this.Tenant.AisType);
                    if (persistor == null)
                    {
                        String message = String.Format("No persistor was found for the AIS '{0}'", this.Tenant.AisType);
                        throw new InvalidOperationException(message);
                    }
                }

                try
                {
                    // We have to select a certificate to use for signing the soap request
                    System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;

                    Helper.CancellableSyncScope
                    (
                        _cancellationToken,
                        () =>
                        {
                            var dbServerConfig = persistor.LoadServerConfiguration(this.Tenant, null);

                            _cancellationToken.ThrowIfCancellationRequested();

                            certificate = Helper.FindProperCertificate(dbServerConfig.CertificateRules.ToArray(), Trzba.eic_popl, Trzba.id_jednotky, Trzba.id_pokl);
                        },
                        waitSeconds: 5
                    );

                    _zprava.CertThumbprint = certificate.Thumbprint;

                    // Select a proper EET portal URL
                    String portalUrl;
                    if (Trzba.UseTestPortal)
                        portalUrl = String.IsNullOrWhiteSpace(Configuration.Defaults.Instance.TestPortalUrl) ? "https://pg.trzbyeet.gov.cz/eet/services/EETServiceSOAP/v4" : Configuration.Defaults.Instance.TestPortalUrl;
                    else
                        portalUrl = String.IsNullOrWhiteSpace(Configuration.Defaults.Instance.PortalUrl) ? "https://trzbyeet.gov.cz/eet/services/EETServiceSOAP/v4" : Configuration.Defaults.Instance.PortalUrl;

                    // Prepare a SOAP request, the signature is created below
                    _zprava.dat_odesl = Helper.NormalizeDateTime(DateTime.Now);

                    var soapRequest = new Trzba2SoapRequest(portalUrl);
                    soapRequest.ParameterObject = CreateTrzbaType(this.Trzba, _zprava.uuid_zpravy, _zprava.dat_odesl, _zprava.prvni_zaslani);

                    _cancellationToken.ThrowIfCancellationRequested();

                    // Sign
                    Helper.CancellableSyncScope
                    (
                        _cancellationToken,
                        () =>
                        {
                            soapRequest.CreateSignature(certificate, IntPtr.Zero);
                        },
                        waitSeconds: 5
                    );

                    // Send the SOAP request to the EET portal
                    var session = new CommunicationSession();
                    Trzba2SoapResponse soapResponse = null;

                    try
                    {
                        _cancellationToken.ThrowIfCancellationRequested();

                        soapResponse = await session.SendRequestAndGetResponseAsync<Trzba2SoapResponse>
                        (
                            soapRequest,
                            _cancellationToken
                        )
                        .ConfigureAwait(false);
                    }
                    catch (OperationCanceledException ex) when (!_cancellationToken.IsCancellationRequested)
                    {
                        _zprava.RESP_type = ProcessingResultEnumType.PortalTimeoutExpired;
                        _zprava.RESP_ExceptionMessage = TextHelper.FormatExceptionMessage(ex);
                    }
                    catch (System.Net.Http.HttpRequestException ex)
                    {
                        _zprava.RESP_type = ProcessingResultEnumType.PortalCommunicationExceptionOccurred;
                        _zprava.RESP_ExceptionMessage = TextHelper.FormatExceptionMessage(ex);
                    }

                    _zprava.Request = session.LastRequestString;
                    _zprava.Response = session.LastResponseString;

                    // Parse and store the response
                    if (soapResponse != null)
                    {
                        if (soapResponse.Result != null)
                        {
                            _zprava.RESP_uuid_zpravy = soapResponse.Result.Hlavicka.uuid_zpravy;
                            _zprava.RESP_dat_prij    = soapResponse.Result.Hlavicka.dat_prijSpecified  ? (DateTime?) soapResponse.Result.Hlavicka.dat_prij  : null;
                            _zprava.RESP_dat_odmit   = soapResponse.Result.Hlavicka.dat_odmitSpecified ? (DateTime?) soapResponse.Result.Hlavicka.dat_odmit : null;

                            var OK = soapResponse.Result.Item as OdpovedPotvrzeniType;
                            if (OK != null)
                            {
                                _zprava.RESP_type = ProcessingResultEnumType.PokReceived;
                                _zprava.RESP_pok = OK.pok;
                                _zprava.RESP_test = OK.testSpecified ? (Boolean?) OK.test : null;
                            }

                            var BAD = soapResponse.Result.Item as OdpovedChybaType;
                            if (BAD != null)
                            {
                                _zprava.RESP_type = BAD.kod == 0 ? ProcessingResultEnumType.PortalRequestIsFullyInvalid :
                                                                   ProcessingResultEnumType.PortalRequestIsPartiallyInvalid;
                                _zprava.RESP_kod = BAD.kod;
                                _zprava.RESP_Chyba = BAD.Text != null ? String.Join(" ", BAD.Text) : null;
                                _zprava.RESP_test = BAD.testSpecified ? (Boolean?) BAD.test : null;
                            }

                            if (soapResponse.Result.Varovani != null)
                            {
                                foreach (var Varov in soapResponse.Result.Varovani)
                                {
                                    var dbVarov = new DbVarovaniRecord()
                                    {
                                        uuid_zpravy    = _zprava.uuid_zpravy,
                                        kod_varov      = Varov.kod_varov,
                                        Varovani       = Varov.Text != null ? String.Join(" ", Varov.Text) : null
                                    };

                                    _varovani.Add(dbVarov);
                                }
                            }
                        }
                        else
                        {
                            if (soapResponse.State == SoapIncomingMessageState.DocumentIsSoapFaultResponse)
                            {
                                _zprava.RESP_type = ProcessingResultEnumType.PortalSoapFaultReceived;
                                _zprava.RESP_ExceptionMessage = soapResponse.ErrorMessage;
                            } // if (response.State == SoapIncomingMessageState.DocumentIsSoapFaultResponse)
                        }
                    } // if (soapResponse != null)
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _zprava.RESP_type = ProcessingResultEnumType.UnspecifiedErrorOccurred;
                    _zprava.RESP_ExceptionMessage = TextHelper.FormatExceptionMessage(ex);
                    EventLogger.LogException(ex);
                }

                Helper.CancellableSyncScope
                (
                    _cancellationToken,
                    () =>
                    {
                        persistor.SaveZpravaRecord(this.Tenant, _zprava);

                        foreach (var Varov in _varovani)
                        {
                            persistor.SaveVarovaniRecord(this.Tenant, Varov);
                        }
                    },
                    waitSeconds: 5
                );

                if (!String.IsNullOrWhiteSpace(_zprava.RESP_pok) || (_zprava.RESP_type == ProcessingResultEnumType.PortalSuccessReceived))
                {
                    var updatedTrzba = ObjectCloner.Clone(this.Trzba);
                        updatedTrzba.pok    = _zprava.RESP_pok;
                        updatedTrzba.dat_prij = _zprava.RESP_dat_prij.HasValue ? _zprava.RESP_dat_prij : _zprava.RESP_dat_odmit;
                        updatedTrzba.Closed = true;

                    Helper.CancellableSyncScope
                    (
                        _cancellationToken,
                        () =>
                        {
                            persistor.SaveTrzbaRecord(this.Tenant, updatedTrzba);
                        },
                        waitSeconds: 5
                    );

                    this.Trzba = updatedTrzba;
                }
                else if (_zprava.RESP_kod.HasValue)
                {
                    if (_zprava.RESP_kod.Value != -1)
                    {
                        var updatedTrzba = ObjectCloner.Clone(this.Trzba);
                            updatedTrzba.Suspended = true;

                        Helper.CancellableSyncScope
                        (
                            _cancellationToken,
                            () =>
                            {
                                persistor.SaveTrzbaRecord(this.Tenant, updatedTrzba);
                            },
                            waitSeconds: 5
                        );

                        this.Trzba = updatedTrzba;
                    }
                }
            }
            catch (OperationCanceledException) when (_cancellationToken.IsCancellationRequested)
            {
                throw;
            }
            catch (Exception ex)
            {
                _zprava.RESP_type = ProcessingResultEnumType.UnspecifiedErrorOccurred;
                _zprava.RESP_ExceptionMessage = TextHelper.FormatExceptionMessage(ex);
                EventLogger.LogException(ex);
            }
            finally
            {
                this.FirstAttempt = false;
            }
        } // ProcessCoreAsync

        /// <summary>
        /// Creates a <see cref="TrzbaType"/> structure based upon a <see cref="DbTrzbaRecord"/> record.
        /// </summary>
        /// <param name="dbTrzba">The database record containing the transaction data.</param>
        /// <param name="uuid_zpravy">The identifier of the message.</param>
        /// <param name="dat_odesl">The date and time of sending the message.</param>
        /// <param name="prvni_zaslani">Indicates whether this is the first attempt to send the message.</param>
        /// <returns>The created <see cref="TrzbaType"/> structure.</returns>
        static PortalEET.SoapReference2.TrzbaType CreateTrzbaType(DbTrzbaRecord dbTrzba, Guid uuid_zpravy, DateTime dat_odesl, Boolean prvni_zaslani)
        {
            var HlavickaType = new TrzbaHlavickaType()
            {
                uuid_zpravy = uuid_zpravy.ToString("D"),
                dat_odesl = Helper.NormalizeDateTime(dat_odesl),
                prvni_zaslani = prvni_zaslani,
                overeni = dbTrzba.overeni,
                overeniSpecified = (dbTrzba.overeni == true)
            };

            var DataType = new TrzbaDataType()
            {
                eic_popl = dbTrzba.eic_popl,
                eic_poverujiciho = dbTrzba.eic_poverujiciho,
                povereni_vice_popl = dbTrzba.povereni_vice_popl,
                povereni_vice_poplSpecified = (dbTrzba.povereni_vice_popl == true),
                id_jednotky = dbTrzba.id_jednotky,
                id_pokl = dbTrzba.id_pokl,
                porad_cis = dbTrzba.porad_cis,
                // a time read back from storage comes without its kind: it was kept as the server's local time
                dat_trzby = Helper.NormalizeDateTime(dbTrzba.dat_trzby.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dbTrzba.dat_trzby, DateTimeKind.Local) : dbTrzba.dat_trzby),
                celk_trzba = Helper.NormalizeDecimal(dbTrzba.celk_trzba),
                urceno_cerp_zuct = Helper.NormalizeDecimal(dbTrzba.urceno_cerp_zuct ?? 0),
                urceno_cerp_zuctSpecified = (dbTrzba.urceno_cerp_zuct != null),
                cerp_zuct = Helper.NormalizeDecimal(dbTrzba.cerp_zuct ?? 0),
                cerp_zuctSpecified = (dbTrzba.cerp_zuct != null)
            };

            var TrzbaType = new PortalEET.SoapReference2.TrzbaType()
            {
                Hlavicka = HlavickaType,
                Data = DataType,
                // Optional parameters remain unspecified
            };

            return TrzbaType;
        }


        /// <summary>
        /// Deletes all useless attempt
        /// </summary>
        void ScheduleDeleteUnsuccessfulAttempts(Tenant tenant, IPersistor persistor, DbTrzbaRecord dbTrzbaRecord)
        {
            var task = new Task
            (
                () =>
                {
                    Helper.CancellableSyncScope
                    (
                        _cancellationToken,
                        () =>
                        {
                            DeleteUnsuccessfulAttempts(tenant, persistor, dbTrzbaRecord);
                        },
                        waitSeconds: 5
                    );
                }
            ); // new Task ...

            task.ContinueWith
            (
                (Task T) =>
                {
                    if (T.Exception != null)
                        ExceptionResolver.Resolve(T.Exception);
                }
            );

            task.Start();
        }

        void DeleteUnsuccessfulAttempts(Tenant tenant, IPersistor persistor, DbTrzbaRecord dbTrzbaRecord)
        {
            // Obtain and delete all invalid attempts on a transfer into EET portal
            _cancellationToken.ThrowIfCancellationRequested();

            var zpravy = persistor.LoadZpravaRecords(tenant, dbTrzbaRecord.GUID);
            var attempts = Array.FindAll(zpravy, (DbZpravaRecord Z) => String.IsNullOrWhiteSpace(Z.RESP_pok));
            foreach (var attempt in attempts)
            {
                _cancellationToken.ThrowIfCancellationRequested();
                persistor.DeleteZpravaRecord(tenant, attempt.uuid_zpravy);
            }
        }
    } // class TrzbaTask



    /// <summary>
    /// Represents the result of a <see cref="TrzbaTask"/> execution.
    /// </summary>
    internal class TrzbaTaskResult
    {
        /// <summary>
        /// Creates a new instance of the <see cref="TrzbaTaskResult"/> class.
        /// </summary>
        /// <param name="zprava">The result <see cref="DbZpravaRecord"/>.</param>
        /// <param name="varovani">The result <see cref="DbVarovaniRecord"/> collection.</param>
        /// <param name="isClosed">Indicates whether the transaction is closed and will be no further processed</param>
        /// <param name="isSuspended">Indicates whether the transaction is suspended and will be processed using the alternative settings.</param>
        public TrzbaTaskResult(DbZpravaRecord zprava, DbVarovaniRecord[] varovani, Boolean isClosed, Boolean isSuspended)
        {
            if (zprava == null)
                throw new ArgumentNullException("zprava");

            Zprava = zprava;
            Varovani = varovani ?? Array.Empty<DbVarovaniRecord>();
            IsClosed = isClosed;
            IsSuspended = isSuspended;
        }

        /// <summary>
        /// Gets the result <see cref="DbZpravaRecord"/>.
        /// </summary>
        public DbZpravaRecord Zprava { get; private set; }

        /// <summary>
        /// Gets the result <see cref="DbVarovaniRecord"/> collection.
        /// </summary>
        public DbVarovaniRecord[] Varovani { get; private set; }

        /// <summary>
        /// Gets a boolean value indicating whether the related <see cref="Zprava"/> is closed and will be no further processed.
        /// </summary>
        public Boolean IsClosed { get; private set; }

        /// <summary>
        /// Gets a boolean value indicating whether the related <see cref="Zprava"/> is suspended and will be processed using the alternative settings.
        /// </summary>
        public Boolean IsSuspended { get; private set; }
    }
} // namespace ETrzbyServer.Processing
