/*
 * Serves as the public entry point for a host application. It validates start-up parameters,
 * stores them through ModuleSettings, and then forwards sales records (Trzba), record queries,
 * certificate queries and configuration dialogs to WebServiceHelper and the UI forms. A private
 * flag set by Initialize and cleared by UnInitialize guards most instance members, which throw
 * InvalidOperationException until Initialize has succeeded. Sending queues the record on the
 * server, waits for its processing result by GUID, and turns that result into a SendResultLite.
 * When needed it also shows a message box that DisplayResult builds from localized resources.
 * Static internal helpers do the actual work and skip the initialization check, leaving it to
 * their public callers.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;
using ETrzby.ETrzbyServerServiceReference;
using ETrzby.Helpers;
using ETrzby.Properties;
using ETrzby.UI;
using ETrzby.UI.Trzba;
using Environment=System.Environment;

namespace ETrzby
{
    public sealed class Starter
    {
        public Starter()
        {
        }

        #region Versions

        /// <summary>
        /// Fixed numbers exposed to callers; nothing in this class compares them with the value
        /// returned by GetServerContractVersion.
        /// </summary>
        public Int32 ClientContractVersion
        {
            get { return 5; }
        }
        public Int32 MinimumServerContractVersion
        {
            get { return 4; }
        }
        #endregion
        #region Configuration

        /// <summary>
        /// Starts as a fresh UserSettings, and because the setter rejects null it is never null.
        /// EditConfiguration hands this same instance to the dialog rather than a copy.
        /// </summary>
        private UserSettings _configuration = new UserSettings();

        public UserSettings Configuration
        {
            get { return _configuration; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                _configuration = value;
            }
        }
        #endregion

        #region Initialize & UnInitialize

        #region field: _isInitialized

        /// <summary>
        /// Set only at the end of a fully validated Initialize and cleared by UnInitialize; every
        /// guarded member reads it before doing any work.
        /// </summary>
        private Boolean _isInitialized = false;
        #endregion

        /// <summary>
        /// Incializace komponenty.
        /// </summary>
        /// <param name="initParams">Vstupní parametry inicializace.</param>
        public void Initialize(InitParams initParams)
        {
            // All checks run before ModuleSettings is touched, so a rejected parameter set leaves
            // the previous module state and the flag unchanged.
            if (initParams == null) throw new ArgumentNullException("initParams");
            if (String.IsNullOrWhiteSpace(initParams.ServerName))
                throw new ArgumentException("ServerName is required", "initParams");
            // Uri.CheckHostName accepts DNS names and IPv4/IPv6 literals; a value such as 'my
            // server' (with a space) returns Unknown and is rejected.
            if (Uri.CheckHostName(initParams.ServerName) == UriHostNameType.Unknown)
                throw new ArgumentException(String.Format("ServerName '{0}' is invalid", initParams.ServerName), "initParams");
            if (String.IsNullOrWhiteSpace(initParams.AisType))
                throw new ArgumentException("AisType is required", "initParams");
            if (String.IsNullOrWhiteSpace(initParams.AisUrl))
                throw new ArgumentException("AisUrl is required", "initParams");
            // Either an explicit user name or default credentials must be given; with
            // UseDefaultCredentials true the name may be empty.
            if (String.IsNullOrWhiteSpace(initParams.Username) && initParams.UseDefaultCredentials == false)
                throw new ArgumentException("Either UserName is required or UseDefaultCredentials must be set to true", "initParams");
            // Only reached with a non-blank Username when UseDefaultCredentials is false, because
            // the previous check already rejected a blank one, so Contains never sees null here.
            if (!initParams.UseDefaultCredentials && initParams.Username.Contains(":"))
                throw new ArgumentException("UserName cannot contain colon.", "initParams");
            // Zero means not set and becomes 100, written back into the caller's object. Otherwise
            // the range is inclusive, so 60 and 160 pass while 59 or 161 throw.
            if (initParams.FormScalingFactor == 0)
                initParams.FormScalingFactor = 100;
            else if (initParams.FormScalingFactor < 60 || initParams.FormScalingFactor > 160)
                throw new ArgumentException("FormScalingFactor must be between 60 and 160", "initParams");

            // Settings are stored before the flag is raised, and the cached server contract
            // version is cleared so no value read under an earlier configuration survives.
            ModuleSettings.Initialize(initParams);
            WebServiceHelper.ResetServerContractVersionCache();
            _isInitialized = true;
        }

        /// <summary>
        /// De-inicializace komponenty volaná před jejím unloadem z paměti.
        /// </summary>
        public void UnInitialize()
        {
            // Mirrors Initialize in reverse: the cache is cleared before settings are dropped, and
            // the flag is lowered last so guarded members fail afterwards.
            WebServiceHelper.ResetServerContractVersionCache();
            ModuleSettings.UnInitialize();
            _isInitialized = false;
        }
        #endregion

        #region Test connection

        /// <summary>
        /// Posle testovaci zpravu na server.
        /// </summary>
        /// <param name="text">Odesilany text</param>
        /// <returns>Odpoved ze serveru</returns>
        /// <returns>
        /// Vrací text, který je uvnitř odpovědi ze serveru.
        /// V případě normální funkčnosti to má být text, který byl odeslán na server v parametru text (+ neznámý prefix).
        /// </returns>
        public String Test(String text)
        {
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            // No local processing of the reply; the helper's string is returned unchanged.
            return WebServiceHelper.Call_Test(text);
        }
        #endregion

        #region SendTrzba

        /// <summary>
        /// Odeslání tržby. Odesílání je prováděno synchronně a do doby než bude obdržena odpověď
        /// je zobrazen modální box se zprávou Please wait.
        /// </summary>
        public SendResultLite SendTrzbaChecked(IWin32Window dlgOwner, Trzba trzba)
        {
            #region Params check
            if (trzba == null) throw new ArgumentNullException("trzba");
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            #endregion
            // The wait cursor covers the whole synchronous send, including the wait for the server
            // result. The saved cursor is put back after both the success path and the error path.
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            SendResultLite result;
            try
            {
                result = SendTrzbaCore(dlgOwner, trzba);
            }
            catch (Exception exc)
            {
                // Any failure, including one thrown by DisplayResult inside the core, is shown to
                // the user and traced instead of propagating. The caller then gets a
                // SendResultLite with all members at their defaults, so an unset pok is the only
                // sign of failure.
                BaseFormTemplate<UI.ETrzbyGuiParams>.ShowError(dlgOwner, exc);
                Trace.WriteLine(exc);
                result = new SendResultLite(); //this result is sent by exception (all default)
            }
            Cursor.Current = cursor;
            return result;
        }

        /// <summary>
        /// Odeslání tržby. Odesílání je prováděno synchronně bez dalšího archivu vstupu a bez GUI.
        /// </summary>
        public SendResultLite SendTrzba(IWin32Window dlgOwner, Trzba trzba)
        {
            #region Params check
            // Same checks as SendTrzbaChecked, but exceptions from the core reach the caller and
            // no wait cursor is set; message boxes from DisplayResult can still appear.
            if (trzba == null) throw new ArgumentNullException("trzba");
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            #endregion
            return SendTrzbaCore(dlgOwner, trzba);
        }

        /// <summary>
        /// Performs no initialization check, so every caller must have done it. The record is first
        /// queued on the server, then its processing result is fetched by the record's GUID.
        /// dlgOwner is passed both to that wait and to DisplayResult.
        /// </summary>
        internal static SendResultLite SendTrzbaCore(IWin32Window dlgOwner, Trzba trzba)
        {
            #region Params check
            if (trzba == null) throw new ArgumentNullException("trzba");
            #endregion
            WebServiceHelper.Call_QueueTrzba(CreateTrzbaType(trzba));
            // Created before the result is known, so a null processing result still returns an
            // object, with pok left at its default and no message shown.
            SendResultLite result = new SendResultLite();
            ProcessingResultType processingResult = WebServiceHelper.Call_GetTrzbaResultUI(dlgOwner, trzba.GUID);
            if (processingResult != null)
            {
                // On success only pok is copied, and a dialog appears only when the portal also
                // returned warnings, so a clean success is silent. Any other result type goes to
                // DisplayResult, which shows it or throws for an unknown type.
                if (processingResult.ResultType == ProcessingResultEnumType.PokReceived)
                {
                    result.pok = processingResult.SuccessResponse.pok;
                    if (processingResult.SuccessResponse.Varovani != null && processingResult.SuccessResponse.Varovani.Length > 0) // chyba by nastala pouze, pokud nebude zadne varovani a to se nemuze stat, protoze pri uspechu varovani vzdy je
                        DisplayResult(dlgOwner, processingResult, trzba.eic_popl);
                }
                else
                {
                    DisplayResult(dlgOwner, processingResult, trzba.eic_popl);
                }
            }
            return result;
        }

        #region DisplayResult

        /// <summary>
        /// Štandardní nástroj pro zobrazení aktuálního výsledku zpracování,
        /// úprava pokud to nekdo opravdu bude chtít.
        /// </summary>
        /// <param name="dlgOwner">Vlascnik zobrazeneho dialogu</param>
        /// <param name="resp">Vysledek zpracovani</param>
        /// <param name="eic_popl">ETRZBY: Provozovatel pokladny (EIC)</param>
        internal static void DisplayResult(IWin32Window dlgOwner, ProcessingResultType resp, String eic_popl)
        {
            #region Params check
            // Builds text, caption, icon and an optional help keyword from the result type,
            // appends portal warnings and shows one message box. The defaults are an Information
            // icon and caption with empty text.
            if (resp == null) throw new ArgumentNullException("resp");
            #endregion

            String text = String.Empty;
            String caption = Resources.INFORMATION;
            MessageBoxIcon icon = MessageBoxIcon.Information;
            string helpKeyword = null;

            #region switch

            // Every error-like case switches caption and icon to Warning. The queue explanation
            // and a help keyword are added only while the record is neither suspended nor closed;
            // for example, a timeout with IsSuspended true shows just the timeout text and no help
            // topic.
            switch (resp.ResultType)
            {
                case ProcessingResultEnumType.PokReceived:
                    text = String.Format(Resources.SUCCESSFULY_RECEIVED_POK_0, resp.SuccessResponse.pok);
                    break;

                case ProcessingResultEnumType.PortalSuccessReceived:
                    text = Resources.PORTAL_SUCCESS_RECEIVED;
                    break;

                case ProcessingResultEnumType.PortalErrorReceived:
                    // Reads ErrorResponse.Chyba for this result type. Code 4 gets a special text
                    // from CreateErrorText plus a hint that names the EIC passed in; other codes
                    // are shown as '(code) message'.
                    text = Resources.PORTAL_ERROR_RECEIVED_ + " " + CreateErrorText(resp.ErrorResponse.Chyba);
                    if (resp.ErrorResponse.Chyba.kod == 4) //ETR4
                    {
                        text += "\r\n\r\n" + string.Format(Resources.MAKE_SURE_CERT_FOR_EIC_0, eic_popl);
                    }
                    if (!resp.IsSuspended && !resp.IsClosed)
                    {
                        text += "\r\n\r\n" + Resources.TRZBA_QUEUE_EXPLANATION;
                        helpKeyword = "TRZBA_QUEUED_PORTAL_ERROR_RECEIVED";
                    }
                    caption = Resources.WARNING;
                    icon = MessageBoxIcon.Warning;
                    break;

                case ProcessingResultEnumType.PortalSoapFaultReceived:
                    text = Resources.PORTAL_SOAP_FAULT_RECEIVED_ + " " + resp.ExceptionMessage;
                    if (!resp.IsSuspended && !resp.IsClosed)
                    {
                        text += "\r\n\r\n" + Resources.TRZBA_QUEUE_EXPLANATION;
                        helpKeyword = "TRZBA_QUEUED_SOAP_FAULT_RECEIVED";
                    }
                    caption = Resources.WARNING;
                    icon = MessageBoxIcon.Warning;
                    break;

                case ProcessingResultEnumType.PortalCommunicationExceptionOccurred:
                    text = Resources.PORTAL_COMMUNICATION_EXCEPTION_OCCURRED_ + " " + resp.ExceptionMessage;
                    if (!resp.IsSuspended && !resp.IsClosed)
                    {
                        text += "\r\n\r\n" + Resources.TRZBA_QUEUE_EXPLANATION;
                        helpKeyword = "TRZBA_QUEUED_COMMUNICATION_EXCEPTION_OCCURRED";
                    }
                    caption = Resources.WARNING;
                    icon = MessageBoxIcon.Warning;
                    break;

                case ProcessingResultEnumType.PortalTimeoutExpired:
                    text = Resources.PORTAL_TIMEOUT_EXPIRED;
                    if (!resp.IsSuspended && !resp.IsClosed)
                    {
                        text += "\r\n\r\n" + Resources.TRZBA_QUEUE_EXPLANATION;
                        helpKeyword = "TRZBA_QUEUED_PORTAL_TIMEOUT_EXPIRED";
                    }
                    caption = Resources.WARNING;
                    icon = MessageBoxIcon.Warning;
                    break;

                case ProcessingResultEnumType.UnspecifiedErrorOccurred:
                    text = Resources.UNSPECIFIED_ERROR_OCCURRED_SENDING_ + " " + resp.ExceptionMessage;
                    // For unspecified errors only: when the message matches an OID lookup failure,
                    // a tip is added whose wording depends on whether the configured server name
                    // refers to this machine.
                    if (IsProblemWithOID(resp.ExceptionMessage))
                    {
                        if (IsLocalServer(ModuleSettings.ServerName))
                            text += "\r\n" + Resources.OID_NOT_FOUND_TIP_LOCAL;
                        else
                            text += "\r\n" + string.Format(Resources.OID_NOT_FOUND_TIP_0, ModuleSettings.ServerName);
                    }
                    if (!resp.IsSuspended && !resp.IsClosed)
                    {
                        text += "\r\n\r\n" + Resources.TRZBA_QUEUE_EXPLANATION;
                        helpKeyword = "TRZBA_QUEUED_UNSPECIFIED_ERROR_OCCURRED";
                    }
                    caption = Resources.WARNING;
                    icon = MessageBoxIcon.Warning;
                    break;
                // Unlisted enum values throw rather than display, so adding a result type requires
                // a new case here.
                default:
                    throw new InvalidOperationException(String.Format("Unknown ProcessingResultEnumType '{0}'.", resp.ResultType));
            }
            #endregion
            //Append warning text
            string warnings = null;
            // Warnings come from SuccessResponse when it is present, otherwise from ErrorResponse;
            // the two lists are never combined.
            if (resp.SuccessResponse != null)
                warnings = CreateWarningText(resp.SuccessResponse.Varovani);
            else if (resp.ErrorResponse != null)
                warnings = CreateWarningText(resp.ErrorResponse.Varovani);
            if (!string.IsNullOrWhiteSpace(warnings))
            {
                if (!string.IsNullOrWhiteSpace(text)) text += "\r\n\r\n";
                text += Resources.PORTAL_WARNING_ + "\r\n" + warnings;
                // MessageBoxIcon.Asterisk has the same value as Information, so a success message
                // carrying warnings is raised to the Warning icon; an icon already set to Warning
                // stays as it is.
                if (icon == MessageBoxIcon.Asterisk) icon = MessageBoxIcon.Warning;
            }
            //Show MessageBox
            if (!String.IsNullOrWhiteSpace(text))
            {
                // Blank text means nothing is shown. The help keyword set by the queued cases is
                // passed as an index entry through HelpNavigator.AssociateIndex.
                BaseFormTemplate<UI.ETrzbyGuiParams>.ShowMessageBox(dlgOwner, text, caption, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1, null, HelpNavigator.AssociateIndex, helpKeyword);
            }
        }
        #endregion
        #region CreateTrzbaType

        /// <summary>
        /// Field-by-field copy of the public record into the service contract type; a field added
        /// to either type reaches the server only if it is also copied here.
        /// </summary>
        private static ETrzbyServerServiceReference.TrzbaType CreateTrzbaType(Trzba trzba)
        {
            return new ETrzbyServerServiceReference.TrzbaType()
            {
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
                UseTestPortal = trzba.UseTestPortal
            };
        }
        #endregion
        #region CreateErrorResponse

        /// <summary>
        /// Returns null for a missing error, the fixed resource text for code 4, and '(kod) Chyba'
        /// otherwise; for example, code 5 with text 'X' gives '(5) X'.
        /// </summary>
        private static String CreateErrorText(ChybaType chyba)
        {
            if (chyba == null)
                return null;

            if (chyba.kod == 4) //ETR4 Podepsává pověřená osoba jinou osobu než provozovatele pokladny
            {
                return Resources.PORTAL_ERROR_4;
            }
            else
            {
                StringBuilder error = new StringBuilder();
                error.Append("(");
                error.Append(chyba.kod);
                error.Append(")");
                error.Append(" ");
                error.Append(chyba.Chyba);
                return error.ToString();
            }
        }
        #endregion
        #region CreateWarningResponse

        /// <summary>
        /// Joins warnings one per line as '(code) text', and a warning without a code keeps empty
        /// parentheses. For codes 1 and none with texts 'A' and 'B' the result is '(1) A', a
        /// newline, then '() B'. Null or empty input gives null, which DisplayResult treats as no
        /// warnings.
        /// </summary>
        private static String CreateWarningText(VarovaniType[] varovani)
        {
            if (varovani == null || varovani.Length < 1)
                return null;

            StringBuilder warns = new StringBuilder();
            foreach (VarovaniType war in varovani)
            {
                // The separator goes before every item except the first, so no trailing newline is
                // produced.
                if (warns.Length > 0)
                    warns.AppendLine();
                warns.Append("(");
                warns.Append(war.kod_varov.HasValue ? war.kod_varov.ToString() : String.Empty);
                warns.Append(")");
                warns.Append(" ");
                warns.Append(war.Varovani);
            }
            return warns.ToString();
        }
        #endregion
        #region Utility functions

        /// <summary>
        /// Plain patterns with escaped parentheses. The English phrasings and one Czech phrasing
        /// are recognised; a message in any other wording returns false and gets no OID tip.
        /// </summary>
        private static bool IsProblemWithOID(string exceptionMessage)
        {
            // možné zprávy z datového kanálu:
            // - Požadovaný identifikátor objektu (OID) nelze najít. s požadovaným OID='1.2.203.7064.1.1.1.2.50.500.2.99.743.0.0.1.0.1.2.3.0.10305.20170821'
            // - Est pas d'identifiant d'objet valable (OID). Demande portant sur = '1.2.203.7064.1.1.1.2.50.500.2.99.743.0.0.1.0.1.2.3.0.10305.20170821'
            // - No object identifier (OID) found. Certificate requested was '1.2.203.7064.1.1.1.2.50.500.2.99.743.0.0.1.0.1.2.3.0.10305.20170821'

            return Regex.IsMatch(exceptionMessage, "Required object identifier \\(OID\\) cannot be found|No object identifier \\(OID\\) found") // english
                || Regex.IsMatch(exceptionMessage, "Požadovaný identifikátor objektu \\(OID\\) nelze najít"); // czech
        }

        private static bool IsLocalServer(string serverName)
        {
            return string.Equals(serverName, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(serverName, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(serverName, IPAddress.Loopback.ToString(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(serverName, IPAddress.IPv6Loopback.ToString(), StringComparison.OrdinalIgnoreCase);
        }
        #endregion
        #endregion

        #region EditConfiguration

        public void EditConfiguration(IWin32Window dlgOwner)
        {
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");

            // The dialog is disposed on exit and its DialogResult is ignored, so whatever it does
            // with the Settings instance is the only effect.
            using (ConfigurationFrm dlg = new ConfigurationFrm())
            {
                dlg.Settings = _configuration;
                dlg.ShowDialog(dlgOwner);
            }
        }

        #region EditServerConfiguration

        public void EditServerConfiguration(IWin32Window dlgOwner)
        {
            // Only the initialization check happens here; the form's static method does the rest.
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            //Capture configuration from server and launch edit dialog
            ServerConfigurationFrm.EditConfiguration(dlgOwner);
        }
        #endregion
        #endregion

        #region LoadTrzbaRecords, ShowTrzbaRecords, ShowTrzbaRecordDetails

        public TrzbaRecord[] LoadTrzbaRecords(TrzbaFilter filter)
        {
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            return LoadTrzbaRecordsCore(filter);
        }

        /// <summary>
        /// Static and unguarded, for internal callers. A null filter becomes a default
        /// TrzbaFilterType. Each returned server record is mapped into a new TrzbaRecord through
        /// Fill, in the order the server returned them.
        /// </summary>
        internal static TrzbaRecord[] LoadTrzbaRecordsCore(TrzbaFilter filter)
        {
            #region LoadTrzbaRecordsCore
            //create filter
            ETrzbyServerServiceReference.TrzbaFilterType filterType = new TrzbaFilterType();
            if (filter != null)
            {
                filterType = filter.CreateTrzbaFilterType();
            }
            //load filtered records in server and process them
            return Array.ConvertAll<ETrzbyServerServiceReference.TrzbaRecordType, TrzbaRecord>(
                        WebServiceHelper.Call_LoadTrzbaRecords(filterType), delegate (ETrzbyServerServiceReference.TrzbaRecordType X)
                        {
                            TrzbaRecord record = new TrzbaRecord();
                            record.Fill(X);
                            return record;
                        }
                );
            #endregion
        }

        /// <summary>
        /// Skips the filter contract and asks the server directly by GUID list; records are
        /// converted the same way as in LoadTrzbaRecordsCore.
        /// </summary>
        public TrzbaRecord[] LoadTrzbaRecordsByGuids(Guid[] guids)
        {
            #region Params check
            if (guids == null) throw new ArgumentNullException("guids");
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            #endregion

            //load filtered records in server and process them
            return Array.ConvertAll<ETrzbyServerServiceReference.TrzbaRecordType, TrzbaRecord>(
                WebServiceHelper.Call_LoadTrzbaRecordsByGuids(guids), delegate (ETrzbyServerServiceReference.TrzbaRecordType X)
                {
                    TrzbaRecord record = new TrzbaRecord();
                    record.Fill(X);
                    return record;
                }
            );
        }

        public Int32 LoadTrzbaRecordsCount(TrzbaFilter filter)
        {
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            // Builds the filter exactly as LoadTrzbaRecordsCore does, so the count is requested
            // with the same filter that loading would send.
            ETrzbyServerServiceReference.TrzbaFilterType filterType = new TrzbaFilterType();
            if (filter != null)
            {
                filterType = filter.CreateTrzbaFilterType();
            }
            return WebServiceHelper.Call_LoadTrzbaRecordsCount(filterType);
        }

        public async Task<Int32> LoadTrzbaRecordsCountAsync(TrzbaFilter filter, CancellationToken cancellationToken)
        {
            // Because the method is async, a missing Initialize surfaces as a faulted task rather
            // than a direct throw. ConfigureAwait(false) is used because nothing after the await
            // needs the caller's synchronization context.
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            ETrzbyServerServiceReference.TrzbaFilterType filterType = new TrzbaFilterType();
            if (filter != null)
            {
                filterType = filter.CreateTrzbaFilterType();
            }
            return await WebServiceHelper.Call_LoadTrzbaRecordsCountAsync(filterType, cancellationToken).ConfigureAwait(false);
        }

        public void ShowTrzbaRecords(IWin32Window dlgOwner, TrzbaFilter filter)
        {
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            // A null filter is replaced by a default TrzbaFilter so the list form always receives
            // an object.
            if (filter == null) filter = new TrzbaFilter(); //simulate empty filter object

            TrzbaRecordListFrm.ShowTrzbaRecords(dlgOwner, filter);
        }

        /// <summary>
        /// Goes through the guarded public LoadTrzbaRecords with a GUID-only filter. Zero matches
        /// show a notice and return null. Exactly one match opens the record dialog and returns the
        /// record, or null if the user deleted it there; more than one throws.
        /// </summary>
        public TrzbaRecord ShowTrzbaRecordDetails(IWin32Window dlgOwner, Guid guid)
        {
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            TrzbaRecord record = null;

            TrzbaRecord[] records = LoadTrzbaRecords(new TrzbaFilter() { GUID = guid });
            // check if record was found
            if (records == null || records.Length == 0)
            {
                MessageBox.Show(dlgOwner, Resources.NO_RECORD_FOR_GUID, Resources.WARNING, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (records.Length == 1)
            {
                record = records[0];
                using (TrzbaRecordFrm trzRecFrm = new TrzbaRecordFrm())
                {
                    trzRecFrm.Record = record;
                    trzRecFrm.ShowDialog(dlgOwner);
                    if (trzRecFrm.RecordWasDeleted)
                        record = null;  //don't return deleted record
                }
            }
            else
            {
                throw new Exception("TOO_MANY_ROWS_FOR_FILTER_CONDITION");
            }

            return record;
        }

        public void VerifyAllRecordsAreSent(IWin32Window dlgOwner)
        {
            #region Params check
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            #endregion
            TrzbaFilter crit = new TrzbaFilter();
            // Only records whose Closed flag is false are counted. The list is shown only if the
            // count is positive and the user confirms with OK, and it reuses the same filter.
            crit.Closed = false; //Select only not closed records.
            // dotaz na pocet neodeslanych trzeb - nevypisuje je ale pocali pro tichou kontrolu
            int count = LoadTrzbaRecordsCount(crit);
            if (count > 0)
            {
                string text = String.Format(Resources.UNSENT_RECEIPTS_0_WANT_SHOW_QUESTION, count);
                if (MessageBox.Show(dlgOwner, text, Resources.WARNING, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    ShowTrzbaRecords(dlgOwner, crit);
                }
            }
        }
        #endregion
        #region ShowTestForm

        /// <summary>
        /// Otevře test formulář v modálním režimu.
        /// </summary>
        /// <param name="dlgOwner">Vlastník dialogu</param>
        public void ShowTestForm(IWin32Window dlgOwner, Trzba trzba)
        {
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            // Null becomes an empty Trzba so the test form always has an object to show.
            if (trzba == null) trzba = new Trzba(); //simulate empty object
            TestFrm.ShowDialog(dlgOwner, trzba);
        }
        #endregion

        #region CertExpirationWarningDaysBefore

        /// <summary>
        /// Vrati hodnotu nastaveni ke kolik dnu radit zakaznikovi obnovu certifikatu.
        /// Hodnota se pouziva v zprave upozornujici na blizici se datum expirace certifikatu.
        /// </summary>
        public static Int32 CertExpirationWarningDaysBefore
        {
            // Static, so it reads ModuleSettings without the initialization check; its value
            // depends on what Initialize stored.
            get { return ModuleSettings.CertExpirationWarningDaysBefore; }
        }
        #endregion

        #region GetServerContractVersion

        public Int32 GetServerContractVersion()
        {
            // Synchronous server round trip; only the version number is taken from the returned
            // contract object.
            ContractVersionType contrType = WebServiceHelper.Call_GetContractVersion();
            return contrType.VersionNumber;
        }

        public async Task<Int32> GetServerContractVersionAsync(CancellationToken cancellationToken)
        {
            ContractVersionType contrType = await WebServiceHelper.Call_GetContractVersionAsync(cancellationToken).ConfigureAwait(false);
            return contrType.VersionNumber;
        }
        #endregion

        #region GetEarliestCertificateExpirationTime

        public DateTime? GetEarliestCertificateExpirationTime(string eic, int? id_jednotky, string id_pokl)
        {
            #region Params check
            // The arguments form a hierarchy: id_pokl needs id_jednotky, and id_jednotky needs
            // eic. For example, (eic, 7, null) and (null, null, null) pass, while (null, 7, null)
            // or (eic, null, 'P1') throw. These checks run before the initialization check.
            if (id_jednotky.HasValue)
            {
                if (String.IsNullOrWhiteSpace(eic))
                    throw new ArgumentNullException("eic", "Value of eic must not be null if the id_jednotky has a non-null value.");
            }
            else
            {
                if (!(String.IsNullOrWhiteSpace(id_pokl)))
                    throw new ArgumentNullException("id_jednotky", "Value od id_jednotky must have a value if the id_pokl has a non-null value.");
            }
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            #endregion

            return WebServiceHelper.Call_GetEarliestCertificateExpirationTime(eic, id_jednotky, id_pokl);
        }

        public async Task<DateTime?> GetEarliestCertificateExpirationTimeAsync(string eic, int? id_jednotky, string id_pokl, CancellationToken cancellationToken)
        {
            #region Params check
            // Same argument rules as the synchronous version; since the method is async, any of
            // these exceptions is stored in the returned task instead of being thrown at the call
            // site.
            if (id_jednotky.HasValue)
            {
                if (String.IsNullOrWhiteSpace(eic))
                    throw new ArgumentNullException("eic", "Value of eic must not be null if the id_jednotky has a non-null value.");
            }
            else
            {
                if (!(String.IsNullOrWhiteSpace(id_pokl)))
                    throw new ArgumentNullException("id_jednotky", "Value od id_jednotky must have a value if the id_pokl has a non-null value.");
            }
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            #endregion

            return await WebServiceHelper.Call_GetEarliestCertificateExpirationTimeAsync(eic, id_jednotky, id_pokl, cancellationToken).ConfigureAwait(false);
        }
        #endregion

        #region GetServerConfiguration

        public ServerConfiguration GetServerConfiguration()
        {
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            // The raw server reply is wrapped in a ServerConfiguration object.
            return new ServerConfiguration(WebServiceHelper.Call_GetServerConfiguration());
        }
        #endregion

        #region GetCertificateRuleStatus

        public CertificateRuleStatus GetCertificateRuleStatus(string eic, int id_jednotky, string id_pokl)
        {
            // Unlike the certificate expiration query, id_jednotky is a required int here, and the
            // strings are passed to the server without local checks.
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            return new CertificateRuleStatus(WebServiceHelper.Call_GetCertificateRuleStatus(eic, id_jednotky, id_pokl));
        }

        public async Task<CertificateRuleStatus> GetCertificateRuleStatusAsync(string eic, int id_jednotky, string id_pokl, CancellationToken cancellationToken)
        {
            // Async counterpart; an initialization failure is delivered through the returned task,
            // and the wrapper is built after the awaited call completes.
            if (!_isInitialized) throw new InvalidOperationException("Object is not initialized. Call Initialize first.");
            return new CertificateRuleStatus(await WebServiceHelper.Call_GetCertificateRuleStatusAsync(eic, id_jednotky, id_pokl, cancellationToken).ConfigureAwait(false));
        }
        #endregion
    }
}
