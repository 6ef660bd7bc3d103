/*
 * Strongly typed access to the part's strings and images (Properties/Resources.resx); the culture
 * used is the thread's current UI culture unless Culture is set.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace VALVIVEX.Tools.UI.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("VALVIVEX.Tools.UI.Properties.Resources", typeof(Resources).Assembly));

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static string ABORT_BUTTON_TEXT => ResourceManager.GetString("ABORT_BUTTON_TEXT", resourceCulture);

        internal static string BIGGER_BUBBLE_SIZE => ResourceManager.GetString("BIGGER_BUBBLE_SIZE", resourceCulture);

        internal static string BIGGEST_BUBBLE_SIZE => ResourceManager.GetString("BIGGEST_BUBBLE_SIZE", resourceCulture);

        internal static string NORMAL_BUBBLE_SIZE => ResourceManager.GetString("NORMAL_BUBBLE_SIZE", resourceCulture);

        internal static string SMALLER_BUBBLE_SIZE => ResourceManager.GetString("SMALLER_BUBBLE_SIZE", resourceCulture);

        internal static string CLOSE_ALL => ResourceManager.GetString("CLOSE_ALL", resourceCulture);

        internal static string CERT_IMPORTED_SUCCESSFULY_TO_PERSONAL_STORE_OF_USER_0_COMPUTER_1 => ResourceManager.GetString("CERT_IMPORTED_SUCCESSFULY_TO_PERSONAL_STORE_OF_USER_0_COMPUTER_1", resourceCulture);

        internal static string CERT_IMPORTED_SUCCESSFULY_TO_STORE_0_OF_USER_1_COMPUTER_2 => ResourceManager.GetString("CERT_IMPORTED_SUCCESSFULY_TO_STORE_0_OF_USER_1_COMPUTER_2", resourceCulture);

        internal static string CERT_PWD_REQUIRED => ResourceManager.GetString("CERT_PWD_REQUIRED", resourceCulture);

        internal static string CRITICAL_ERROR_OCCURRED => ResourceManager.GetString("CRITICAL_ERROR_OCCURRED", resourceCulture);

        internal static string ERROR => ResourceManager.GetString("ERROR", resourceCulture);

        internal static string ERROR_REPORT_SENT => ResourceManager.GetString("ERROR_REPORT_SENT", resourceCulture);

        internal static string ERROR_REPORT_NOT_SENT_0 => ResourceManager.GetString("ERROR_REPORT_NOT_SENT_0", resourceCulture);

        internal static string FILENAME_REQUIRED => ResourceManager.GetString("FILENAME_REQUIRED", resourceCulture);

        internal static string FILE_0_NOT_FOUND => ResourceManager.GetString("FILE_0_NOT_FOUND", resourceCulture);

        internal static string FOOTER_TEXT => ResourceManager.GetString("FOOTER_TEXT", resourceCulture);

        internal static string INFORMATION => ResourceManager.GetString("INFORMATION", resourceCulture);

        internal static string INTERNAL_INFORMATION => ResourceManager.GetString("INTERNAL_INFORMATION", resourceCulture);

        internal static string INVALID_PKCS12_CERT_FORMAT => ResourceManager.GetString("INVALID_PKCS12_CERT_FORMAT", resourceCulture);

        internal static string INVALID_PKCS12_PWD => ResourceManager.GetString("INVALID_PKCS12_PWD", resourceCulture);

        internal static string MORE_INFORMATION => ResourceManager.GetString("MORE_INFORMATION", resourceCulture);

        internal static string MUST_SELECT_CERTIFICATE => ResourceManager.GetString("MUST_SELECT_CERTIFICATE", resourceCulture);

        internal static string PARTNER_MESSAGE => ResourceManager.GetString("PARTNER_MESSAGE", resourceCulture);

        internal static string PLEASE_WAIT_ => ResourceManager.GetString("PLEASE_WAIT_", resourceCulture);

        internal static string PLEASE_WAIT_FOR_ACTION_TO_FINISH => ResourceManager.GetString("PLEASE_WAIT_FOR_ACTION_TO_FINISH", resourceCulture);

        internal static string SERVER_CERTIFICATE_SELECTION => ResourceManager.GetString("SERVER_CERTIFICATE_SELECTION", resourceCulture);

        internal static string SFxFaultExceptionToString3 => ResourceManager.GetString("SFxFaultExceptionToString3", resourceCulture);

        internal static string NAME => ResourceManager.GetString("NAME", resourceCulture);

        internal static string POLICY_HOLDER_NUM => ResourceManager.GetString("POLICY_HOLDER_NUM", resourceCulture);

        internal static string POLICY_HOLDER_NUM_ABBR => ResourceManager.GetString("POLICY_HOLDER_NUM_ABBR", resourceCulture);

        internal static string HIC => ResourceManager.GetString("HIC", resourceCulture);

        internal static string U_INSURANCE_KIND => ResourceManager.GetString("U_INSURANCE_KIND", resourceCulture);

        internal static string U_EXPERTISE => ResourceManager.GetString("U_EXPERTISE", resourceCulture);

        internal static string U_WORKPLACE => ResourceManager.GetString("U_WORKPLACE", resourceCulture);

        internal static string U_REGISTERED_SINCE => ResourceManager.GetString("U_REGISTERED_SINCE", resourceCulture);

        internal static string U_INFORMATION => ResourceManager.GetString("U_INFORMATION", resourceCulture);

        internal static string WE_APOLOGIZE_FOR_ANY_POSSIBLE_COMPLICATIONS => ResourceManager.GetString("WE_APOLOGIZE_FOR_ANY_POSSIBLE_COMPLICATIONS", resourceCulture);

        internal static string TEAM_VALVIVEX => ResourceManager.GetString("TEAM_VALVIVEX", resourceCulture);

        internal static string YOU_HAVE => ResourceManager.GetString("YOU_HAVE", resourceCulture);

        internal static string NEW_UNPROCESSED_MESSAGES => ResourceManager.GetString("NEW_UNPROCESSED_MESSAGES", resourceCulture);

        internal static string MSGCOUNT_ => ResourceManager.GetString("MSGCOUNT_", resourceCulture);

        internal static string MSGCOUNT => ResourceManager.GetString("MSGCOUNT", resourceCulture);

        internal static string MSGTYPE => ResourceManager.GetString("MSGTYPE", resourceCulture);

        internal static Bitmap close => (Bitmap)ResourceManager.GetObject("close", resourceCulture);

        internal static Bitmap HeaderColor => (Bitmap)ResourceManager.GetObject("HeaderColor", resourceCulture);

        internal static Bitmap wait => (Bitmap)ResourceManager.GetObject("wait", resourceCulture);

        internal static Bitmap Working48x48 => (Bitmap)ResourceManager.GetObject("Working48x48", resourceCulture);

        internal static Bitmap Copy_16x16 => (Bitmap)ResourceManager.GetObject("Copy_16x16", resourceCulture);

        internal static Bitmap SelectAll_16x16 => (Bitmap)ResourceManager.GetObject("SelectAll_16x16", resourceCulture);

        internal static Bitmap Edit => (Bitmap)ResourceManager.GetObject("Edit", resourceCulture);

        internal static Bitmap Import => (Bitmap)ResourceManager.GetObject("Import", resourceCulture);

        internal static Bitmap icon_rss_zprava_64x32px => (Bitmap)ResourceManager.GetObject("icon_rss_zprava_64x32px", resourceCulture);

        internal static Bitmap icon_b2b_kontrola_64x32px => (Bitmap)ResourceManager.GetObject("icon_b2b_kontrola_64x32px", resourceCulture);

        internal static Bitmap icon_clickbox_64x32px => (Bitmap)ResourceManager.GetObject("icon_clickbox_64x32px", resourceCulture);

        internal static Bitmap icon_interni_informace_w_64x32px => (Bitmap)ResourceManager.GetObject("icon_interni_informace_w_64x32px", resourceCulture);

        internal static Bitmap icon_reklama_w_64x32px => (Bitmap)ResourceManager.GetObject("icon_reklama_w_64x32px", resourceCulture);

        internal static Bitmap txt_valvivex_svet_informuje_161x32px => (Bitmap)ResourceManager.GetObject("txt_valvivex_svet_informuje_161x32px", resourceCulture);

        internal static Bitmap txt_ekontrol_220x32px => (Bitmap)ResourceManager.GetObject("txt_ekontrol_220x32px", resourceCulture);

        internal static Bitmap txt_clickbox_150x32px => (Bitmap)ResourceManager.GetObject("txt_clickbox_150x32px", resourceCulture);

        internal static Bitmap title_news_red_500x40px => (Bitmap)ResourceManager.GetObject("title_news_red_500x40px", resourceCulture);

        internal static Bitmap title_news_green_500x40px => (Bitmap)ResourceManager.GetObject("title_news_green_500x40px", resourceCulture);

        internal static Bitmap title_news_blue_500x40px => (Bitmap)ResourceManager.GetObject("title_news_blue_500x40px", resourceCulture);

        internal static Bitmap title_news_yellow_500x40px => (Bitmap)ResourceManager.GetObject("title_news_yellow_500x40px", resourceCulture);

        internal static Icon VALVIVEX_ICO => (Icon)ResourceManager.GetObject("VALVIVEX_ICO", resourceCulture);
    }
}
