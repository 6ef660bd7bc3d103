/*
 * Strongly typed access to the part's strings and images (Properties/Resources.resx); the images are blank placeholders.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace ETrzby.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("ETrzby.Properties.Resources", typeof(Resources).Assembly));

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static string CANNOT_DELETE_TRZBA_WITH_POK => ResourceManager.GetString("CANNOT_DELETE_TRZBA_WITH_POK", resourceCulture);

        internal static string CANNOT_UNCLOSE_TRZBA_WITH_POK => ResourceManager.GetString("CANNOT_UNCLOSE_TRZBA_WITH_POK", resourceCulture);

        internal static string CERTIFICATE_MISSING_PRIV_KEY => ResourceManager.GetString("CERTIFICATE_MISSING_PRIV_KEY", resourceCulture);

        internal static string CERTIFICATE_NOT_FOUND => ResourceManager.GetString("CERTIFICATE_NOT_FOUND", resourceCulture);

        internal static string CERTIFICATE_REQUIRED => ResourceManager.GetString("CERTIFICATE_REQUIRED", resourceCulture);

        internal static string CERT_IMPORTED_SUCCESSFULY_TO_PERSONAL_STORE_OF_USER_0_COMPUTER_1 => ResourceManager.GetString("CERT_IMPORTED_SUCCESSFULY_TO_PERSONAL_STORE_OF_USER_0_COMPUTER_1", resourceCulture);

        internal static string CERT_IMPORTED_SUCCESSFULY_TO_STORE_0_OF_USER_1_COMPUTER_2 => ResourceManager.GetString("CERT_IMPORTED_SUCCESSFULY_TO_STORE_0_OF_USER_1_COMPUTER_2", resourceCulture);

        internal static string CERT_ISSUER_ => ResourceManager.GetString("CERT_ISSUER_", resourceCulture);

        internal static string CERT_NOT_AFTER_ => ResourceManager.GetString("CERT_NOT_AFTER_", resourceCulture);

        internal static string CERT_SERIAL_NUMBER_ => ResourceManager.GetString("CERT_SERIAL_NUMBER_", resourceCulture);

        internal static string DATA_EXPORTED_SUCCESSFULY => ResourceManager.GetString("DATA_EXPORTED_SUCCESSFULY", resourceCulture);

        internal static string EET_CSV_FILTER => ResourceManager.GetString("EET_CSV_FILTER", resourceCulture);

        internal static string EET_EXPORT => ResourceManager.GetString("EET_EXPORT", resourceCulture);

        internal static string ENDPOINT_ADDRESS_WAS_0 => ResourceManager.GetString("ENDPOINT_ADDRESS_WAS_0", resourceCulture);

        internal static string EPRC_AMOUNT_UNDER_MIN_LIMIT => ResourceManager.GetString("EPRC_AMOUNT_UNDER_MIN_LIMIT", resourceCulture);

        internal static string EPRC_BATTERY_DISCHARGED => ResourceManager.GetString("EPRC_BATTERY_DISCHARGED", resourceCulture);

        internal static string EPRC_CARD_NOT_INSERTED => ResourceManager.GetString("EPRC_CARD_NOT_INSERTED", resourceCulture);

        internal static string EPRC_CUSTOMER_CANCELLED => ResourceManager.GetString("EPRC_CUSTOMER_CANCELLED", resourceCulture);

        internal static string EPRC_EXPIRED_CARD_0 => ResourceManager.GetString("EPRC_EXPIRED_CARD_0", resourceCulture);

        internal static string EPRC_INCORRECT_PIN => ResourceManager.GetString("EPRC_INCORRECT_PIN", resourceCulture);

        internal static string EPRC_INSUFFICIENT_FUNDS => ResourceManager.GetString("EPRC_INSUFFICIENT_FUNDS", resourceCulture);

        internal static string EPRC_INVALID_ACCOUNT => ResourceManager.GetString("EPRC_INVALID_ACCOUNT", resourceCulture);

        internal static string EPRC_INVALID_CARD => ResourceManager.GetString("EPRC_INVALID_CARD", resourceCulture);

        internal static string EPRC_LIMIT_EXCEEDED => ResourceManager.GetString("EPRC_LIMIT_EXCEEDED", resourceCulture);

        internal static string EPRC_MERCHANT_CANCELLED => ResourceManager.GetString("EPRC_MERCHANT_CANCELLED", resourceCulture);

        internal static string EPRC_PIN_ATTEMPTS_EXCEEDED => ResourceManager.GetString("EPRC_PIN_ATTEMPTS_EXCEEDED", resourceCulture);

        internal static string EPRC_PIN_ATTEMPTS_REACHED => ResourceManager.GetString("EPRC_PIN_ATTEMPTS_REACHED", resourceCulture);

        internal static string EPRC_STOLEN_CARD => ResourceManager.GetString("EPRC_STOLEN_CARD", resourceCulture);

        internal static string EPRC_TERMINAL_IS_BUSY => ResourceManager.GetString("EPRC_TERMINAL_IS_BUSY", resourceCulture);

        internal static string EPRC_UNKNOWN_ACCOUNT => ResourceManager.GetString("EPRC_UNKNOWN_ACCOUNT", resourceCulture);

        internal static string EPRC_UNKNOWN_ISSUER => ResourceManager.GetString("EPRC_UNKNOWN_ISSUER", resourceCulture);

        internal static string EPRC_UNSUPPORTED_CARD => ResourceManager.GetString("EPRC_UNSUPPORTED_CARD", resourceCulture);

        internal static string EPRC_WRONG_CURRENCY => ResourceManager.GetString("EPRC_WRONG_CURRENCY", resourceCulture);

        internal static string EP_CANNOT_CONNECT_RDP_CHANNEL_0 => ResourceManager.GetString("EP_CANNOT_CONNECT_RDP_CHANNEL_0", resourceCulture);

        internal static string EP_DIAGNOSTICS_FAILED => ResourceManager.GetString("EP_DIAGNOSTICS_FAILED", resourceCulture);

        internal static string EP_INVALID_RDP_ENDPOINT_0 => ResourceManager.GetString("EP_INVALID_RDP_ENDPOINT_0", resourceCulture);

        internal static string EP_OPITUNNEL_CONNECTION_FAILED_AT_0 => ResourceManager.GetString("EP_OPITUNNEL_CONNECTION_FAILED_AT_0", resourceCulture);

        internal static string EP_RAW_EFTPOS_RESPONSE => ResourceManager.GetString("EP_RAW_EFTPOS_RESPONSE", resourceCulture);

        internal static string EP_RDP_CONNECTING_NO_TERMINAL_SESSION => ResourceManager.GetString("EP_RDP_CONNECTING_NO_TERMINAL_SESSION", resourceCulture);

        internal static string EP_RDP_ENDPOINT_MUST_START_PREFIX_0 => ResourceManager.GetString("EP_RDP_ENDPOINT_MUST_START_PREFIX_0", resourceCulture);

        internal static string EP_RECONCILIATION_RESULT => ResourceManager.GetString("EP_RECONCILIATION_RESULT", resourceCulture);

        internal static string EP_RECONCILIATION_WITH_CLOSURE_RESULT => ResourceManager.GetString("EP_RECONCILIATION_WITH_CLOSURE_RESULT", resourceCulture);

        internal static string EP_RESPONSE_COMMENT_0 => ResourceManager.GetString("EP_RESPONSE_COMMENT_0", resourceCulture);

        internal static string EP_TERMINAL_RETURNED_ERROR_0 => ResourceManager.GetString("EP_TERMINAL_RETURNED_ERROR_0", resourceCulture);

        internal static string EP_TERMINAL_RETURNED_ERROR_0_1 => ResourceManager.GetString("EP_TERMINAL_RETURNED_ERROR_0_1", resourceCulture);

        internal static string EP_TRANSACTION_FAILED => ResourceManager.GetString("EP_TRANSACTION_FAILED", resourceCulture);

        internal static string EP_UNKNOWN_REASON_FAILURE => ResourceManager.GetString("EP_UNKNOWN_REASON_FAILURE", resourceCulture);

        internal static string ETRZBY_SERVER_CONTRACT_VERSION_TOO_OLD => ResourceManager.GetString("ETRZBY_SERVER_CONTRACT_VERSION_TOO_OLD", resourceCulture);

        internal static string FILE_0_WRITE_IO_EXCEPTION => ResourceManager.GetString("FILE_0_WRITE_IO_EXCEPTION", resourceCulture);

        internal static string FILE_SECURITY_EXCEPTION => ResourceManager.GetString("FILE_SECURITY_EXCEPTION", resourceCulture);

        internal static string FILE_UNAUTHORIZED_ACCESS_EXCEPTION => ResourceManager.GetString("FILE_UNAUTHORIZED_ACCESS_EXCEPTION", resourceCulture);

        internal static string INFORMATION => ResourceManager.GetString("INFORMATION", resourceCulture);

        internal static string IT_IS_NOT_POSSIBLE_VIEW_CERTIFICATE_INFO => ResourceManager.GetString("IT_IS_NOT_POSSIBLE_VIEW_CERTIFICATE_INFO", resourceCulture);

        internal static string MAKE_ORDER => ResourceManager.GetString("MAKE_ORDER", resourceCulture);

        internal static string MAKE_SURE_CERT_FOR_EIC_0 => ResourceManager.GetString("MAKE_SURE_CERT_FOR_EIC_0", resourceCulture);

        internal static string MUST_SELECT_CERTIFICATE => ResourceManager.GetString("MUST_SELECT_CERTIFICATE", resourceCulture);

        internal static string NO => ResourceManager.GetString("NO", resourceCulture);

        internal static string NO_ACTIVE_ROW => ResourceManager.GetString("NO_ACTIVE_ROW", resourceCulture);

        internal static string NO_CERTIFICATE_SELECTED => ResourceManager.GetString("NO_CERTIFICATE_SELECTED", resourceCulture);

        internal static string NO_RECORD_FOR_GUID => ResourceManager.GetString("NO_RECORD_FOR_GUID", resourceCulture);

        internal static string NO_ROWS_IN_LIST => ResourceManager.GetString("NO_ROWS_IN_LIST", resourceCulture);

        internal static string NO_ROWS_SELECTED => ResourceManager.GetString("NO_ROWS_SELECTED", resourceCulture);

        internal static string OID_NOT_FOUND_TIP_0 => ResourceManager.GetString("OID_NOT_FOUND_TIP_0", resourceCulture);

        internal static string OID_NOT_FOUND_TIP_LOCAL => ResourceManager.GetString("OID_NOT_FOUND_TIP_LOCAL", resourceCulture);

        internal static string PORTAL_COMMUNICATION_EXCEPTION_OCCURRED_ => ResourceManager.GetString("PORTAL_COMMUNICATION_EXCEPTION_OCCURRED_", resourceCulture);

        internal static string PORTAL_ERROR_4 => ResourceManager.GetString("PORTAL_ERROR_4", resourceCulture);

        internal static string PORTAL_ERROR_RECEIVED_ => ResourceManager.GetString("PORTAL_ERROR_RECEIVED_", resourceCulture);

        internal static string PORTAL_SOAP_FAULT_RECEIVED_ => ResourceManager.GetString("PORTAL_SOAP_FAULT_RECEIVED_", resourceCulture);

        internal static string PORTAL_SUCCESS_RECEIVED => ResourceManager.GetString("PORTAL_SUCCESS_RECEIVED", resourceCulture);

        internal static string PORTAL_TIMEOUT_EXPIRED => ResourceManager.GetString("PORTAL_TIMEOUT_EXPIRED", resourceCulture);

        internal static string PORTAL_WARNING_ => ResourceManager.GetString("PORTAL_WARNING_", resourceCulture);

        internal static string ProcessingResultEnumType_NoResponse => ResourceManager.GetString("ProcessingResultEnumType_NoResponse", resourceCulture);

        internal static string ProcessingResultEnumType_PokReceived => ResourceManager.GetString("ProcessingResultEnumType_PokReceived", resourceCulture);

        internal static string ProcessingResultEnumType_PortalCommunicationExceptionOccurred => ResourceManager.GetString("ProcessingResultEnumType_PortalCommunicationExceptionOccurred", resourceCulture);

        internal static string ProcessingResultEnumType_PortalErrorReceived => ResourceManager.GetString("ProcessingResultEnumType_PortalErrorReceived", resourceCulture);

        internal static string ProcessingResultEnumType_PortalSoapFaultReceived => ResourceManager.GetString("ProcessingResultEnumType_PortalSoapFaultReceived", resourceCulture);

        internal static string ProcessingResultEnumType_PortalSuccessReceived => ResourceManager.GetString("ProcessingResultEnumType_PortalSuccessReceived", resourceCulture);

        internal static string ProcessingResultEnumType_PortalTimeoutExpired => ResourceManager.GetString("ProcessingResultEnumType_PortalTimeoutExpired", resourceCulture);

        internal static string ProcessingResultEnumType_UnspecifiedErrorOccurred => ResourceManager.GetString("ProcessingResultEnumType_UnspecifiedErrorOccurred", resourceCulture);

        internal static string ROWS_SELECTED_COPIED_TO_CLIPBOARD_MSG => ResourceManager.GetString("ROWS_SELECTED_COPIED_TO_CLIPBOARD_MSG", resourceCulture);

        internal static string ROWS_VISIBLE_COPIED_TO_CLIPBOARD_MSG => ResourceManager.GetString("ROWS_VISIBLE_COPIED_TO_CLIPBOARD_MSG", resourceCulture);

        internal static string RULE_CERT_WITHOUT_EIC => ResourceManager.GetString("RULE_CERT_WITHOUT_EIC", resourceCulture);

        internal static string RULE_EIC_0_NOT_MATCH_CERT_1 => ResourceManager.GetString("RULE_EIC_0_NOT_MATCH_CERT_1", resourceCulture);

        internal static string RULE_EIC_INVALID_0 => ResourceManager.GetString("RULE_EIC_INVALID_0", resourceCulture);

        internal static string RULE_JEDN_0_OUT_OF_RANGE => ResourceManager.GetString("RULE_JEDN_0_OUT_OF_RANGE", resourceCulture);

        internal static string RULE_POKL_INVALID_0 => ResourceManager.GetString("RULE_POKL_INVALID_0", resourceCulture);

        internal static string SFxFaultExceptionToString3 => ResourceManager.GetString("SFxFaultExceptionToString3", resourceCulture);

        internal static string SUCCESSFULY_RECEIVED_POK_0 => ResourceManager.GetString("SUCCESSFULY_RECEIVED_POK_0", resourceCulture);

        internal static string SURE_WANT_CLOSE_TRZBA_QUESTION => ResourceManager.GetString("SURE_WANT_CLOSE_TRZBA_QUESTION", resourceCulture);

        internal static string SURE_WANT_DELETE_TRZBA_QUESTION => ResourceManager.GetString("SURE_WANT_DELETE_TRZBA_QUESTION", resourceCulture);

        internal static string SURE_WANT_REQUEUE_TRZBA_QUESTION => ResourceManager.GetString("SURE_WANT_REQUEUE_TRZBA_QUESTION", resourceCulture);

        internal static string TRZBA_ALREADY_CLOSED => ResourceManager.GetString("TRZBA_ALREADY_CLOSED", resourceCulture);

        internal static string TRZBA_QUEUE_EXPLANATION => ResourceManager.GetString("TRZBA_QUEUE_EXPLANATION", resourceCulture);

        internal static string UNSENT_RECEIPTS_0_WANT_SHOW_QUESTION => ResourceManager.GetString("UNSENT_RECEIPTS_0_WANT_SHOW_QUESTION", resourceCulture);

        internal static string UNSPECIFIED_ERROR_OCCURRED_SENDING_ => ResourceManager.GetString("UNSPECIFIED_ERROR_OCCURRED_SENDING_", resourceCulture);

        internal static string USER_CANCELLED_EXCEPTION => ResourceManager.GetString("USER_CANCELLED_EXCEPTION", resourceCulture);

        internal static string WARNING => ResourceManager.GetString("WARNING", resourceCulture);

        internal static string WIZZARD_FOOTER_TEXT => ResourceManager.GetString("WIZZARD_FOOTER_TEXT", resourceCulture);

        internal static string YES => ResourceManager.GetString("YES", resourceCulture);

        internal static string YOU_USE_TRIAL_VERSION => ResourceManager.GetString("YOU_USE_TRIAL_VERSION", resourceCulture);

        internal static string YOU_USE_TRIAL_VERSION_VALID_TO_0 => ResourceManager.GetString("YOU_USE_TRIAL_VERSION_VALID_TO_0", resourceCulture);

        internal static Bitmap Close16x16 => (Bitmap)ResourceManager.GetObject("Close16x16", resourceCulture);

        internal static Bitmap Close32x32 => (Bitmap)ResourceManager.GetObject("Close32x32", resourceCulture);

        internal static Bitmap Copy16x16 => (Bitmap)ResourceManager.GetObject("Copy16x16", resourceCulture);

        internal static Bitmap Copy32x32 => (Bitmap)ResourceManager.GetObject("Copy32x32", resourceCulture);

        internal static Bitmap Delete16x16 => (Bitmap)ResourceManager.GetObject("Delete16x16", resourceCulture);

        internal static Bitmap Delete32x32 => (Bitmap)ResourceManager.GetObject("Delete32x32", resourceCulture);

        internal static Bitmap Preview16x16 => (Bitmap)ResourceManager.GetObject("Preview16x16", resourceCulture);

        internal static Bitmap Preview32x32 => (Bitmap)ResourceManager.GetObject("Preview32x32", resourceCulture);

        internal static Bitmap Print16x16 => (Bitmap)ResourceManager.GetObject("Print16x16", resourceCulture);

        internal static Bitmap Print32x32 => (Bitmap)ResourceManager.GetObject("Print32x32", resourceCulture);

        internal static Bitmap SaveAs16x16 => (Bitmap)ResourceManager.GetObject("SaveAs16x16", resourceCulture);

        internal static Bitmap SaveAs32x32 => (Bitmap)ResourceManager.GetObject("SaveAs32x32", resourceCulture);

        internal static Bitmap Send16x16 => (Bitmap)ResourceManager.GetObject("Send16x16", resourceCulture);

        internal static Bitmap Send32x32 => (Bitmap)ResourceManager.GetObject("Send32x32", resourceCulture);

        internal static Bitmap Settings16x16 => (Bitmap)ResourceManager.GetObject("Settings16x16", resourceCulture);

        internal static Bitmap Settings32x32 => (Bitmap)ResourceManager.GetObject("Settings32x32", resourceCulture);

        internal static Bitmap Working48x48 => (Bitmap)ResourceManager.GetObject("Working48x48", resourceCulture);

        internal static Bitmap Edit => (Bitmap)ResourceManager.GetObject("Edit", resourceCulture);

        internal static Bitmap FilterReset => (Bitmap)ResourceManager.GetObject("FilterReset", resourceCulture);

        internal static Bitmap Import => (Bitmap)ResourceManager.GetObject("Import", resourceCulture);

        internal static Bitmap Refresh => (Bitmap)ResourceManager.GetObject("Refresh", resourceCulture);

        internal static Bitmap cert_info => (Bitmap)ResourceManager.GetObject("cert_info", resourceCulture);

        internal static Bitmap cert_remove => (Bitmap)ResourceManager.GetObject("cert_remove", resourceCulture);

        internal static Bitmap cert_select => (Bitmap)ResourceManager.GetObject("cert_select", resourceCulture);

        internal static Bitmap close => (Bitmap)ResourceManager.GetObject("close", resourceCulture);

        internal static Bitmap eTrzby => (Bitmap)ResourceManager.GetObject("eTrzby", resourceCulture);

        internal static Bitmap HeaderColor => (Bitmap)ResourceManager.GetObject("HeaderColor", resourceCulture);
    }
}
