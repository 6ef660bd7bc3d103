namespace valvivex.eNeschopenka.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("valvivex.eNeschopenka.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static System.Drawing.Bitmap ajax_loader
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ajax-loader", resourceCulture); }
        }

        public static System.Drawing.Icon Amicus
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Amicus", resourceCulture); }
        }

        public static System.Drawing.Icon VALVIVEX
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("VALVIVEX", resourceCulture); }
        }

        public static System.Drawing.Bitmap check_fail
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("check_fail", resourceCulture); }
        }

        public static System.Drawing.Bitmap check_info
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("check_info", resourceCulture); }
        }

        public static System.Drawing.Bitmap check_ok
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("check_ok", resourceCulture); }
        }

        public static System.Drawing.Bitmap Close3
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Close3", resourceCulture); }
        }

        public static System.Drawing.Bitmap copy
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("copy", resourceCulture); }
        }

        public static System.Drawing.Bitmap cssz_400x400
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("cssz_400x400", resourceCulture); }
        }

        public static System.Drawing.Icon cssz_favicon
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("cssz_favicon", resourceCulture); }
        }

        public static System.Drawing.Icon Dentist
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Dentist", resourceCulture); }
        }

        public static string ERROR
        {
            get { return ResourceManager.GetString("ERROR", resourceCulture); }
        }

        public static string FOOTER_TEXT
        {
            get { return ResourceManager.GetString("FOOTER_TEXT", resourceCulture); }
        }

        public static System.Drawing.Bitmap HeaderColor
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HeaderColor", resourceCulture); }
        }

        public static System.Drawing.Bitmap HeaderMain
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HeaderMain", resourceCulture); }
        }

        public static System.Drawing.Bitmap HeaderMain2
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HeaderMain2", resourceCulture); }
        }

        public static System.Drawing.Bitmap HeaderSelected
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HeaderSelected", resourceCulture); }
        }

        public static System.Drawing.Bitmap HOL_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HOL_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap HOL_2025
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("HOL_2025", resourceCulture); }
        }

        public static System.Drawing.Bitmap icon_print_39x39
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("icon_print_39x39", resourceCulture); }
        }

        public static System.Drawing.Bitmap Info
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Info", resourceCulture); }
        }

        public static string INFORMATION_ABOUT_PRODUCT
        {
            get { return ResourceManager.GetString("INFORMATION_ABOUT_PRODUCT", resourceCulture); }
        }

        public static System.Drawing.Bitmap loader
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("loader", resourceCulture); }
        }

        public static System.Drawing.Icon Galnobex
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Galnobex", resourceCulture); }
        }

        public static System.Drawing.Bitmap NN0_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("NN0_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap NN1_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("NN1_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap Otaznik
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Otaznik", resourceCulture); }
        }

        public static System.Drawing.Icon Pcdent
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Pcdent", resourceCulture); }
        }

        public static System.Drawing.Icon Pcdoktor
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Pcdoktor", resourceCulture); }
        }

        public static System.Drawing.Bitmap PHDZD_2025
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PHDZD_2025", resourceCulture); }
        }

        public static System.Drawing.Bitmap PPDP_2025
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PPDP_2025", resourceCulture); }
        }

        public static System.Drawing.Bitmap prechodVALVIVEX
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("prechodVALVIVEX", resourceCulture); }
        }

        public static string PRODUCT_NAME_FOR_AMICUS
        {
            get { return ResourceManager.GetString("PRODUCT_NAME_FOR_AMICUS", resourceCulture); }
        }

        public static string PRODUCT_NAME_FOR_LANVONEX
        {
            get { return ResourceManager.GetString("PRODUCT_NAME_FOR_LANVONEX", resourceCulture); }
        }

        public static string PRODUCT_NAME_FOR_DENTIST
        {
            get { return ResourceManager.GetString("PRODUCT_NAME_FOR_DENTIST", resourceCulture); }
        }

        public static string PRODUCT_NAME_FOR_GALNOBEX
        {
            get { return ResourceManager.GetString("PRODUCT_NAME_FOR_GALNOBEX", resourceCulture); }
        }

        public static string PRODUCT_NAME_FOR_PCDENT
        {
            get { return ResourceManager.GetString("PRODUCT_NAME_FOR_PCDENT", resourceCulture); }
        }

        public static string PRODUCT_NAME_FOR_PCDOKTOR
        {
            get { return ResourceManager.GetString("PRODUCT_NAME_FOR_PCDOKTOR", resourceCulture); }
        }

        public static string PRODUCT_VERSION_0
        {
            get { return ResourceManager.GetString("PRODUCT_VERSION_0", resourceCulture); }
        }

        public static System.Drawing.Bitmap PTDPN_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PTDPN_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap PTOP_2025
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PTOP_2025", resourceCulture); }
        }

        public static System.Drawing.Bitmap RDPN_I_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("RDPN_I_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap RDPN_III_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("RDPN_III_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap Refresh
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Refresh", resourceCulture); }
        }

        public static System.Drawing.Bitmap RPDP1_2025
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("RPDP1_2025", resourceCulture); }
        }

        public static System.Drawing.Bitmap RPDP2_2025
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("RPDP2_2025", resourceCulture); }
        }

        public static System.Drawing.Bitmap RPOP1_2025
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("RPOP1_2025", resourceCulture); }
        }

        public static System.Drawing.Bitmap RPOP2_2025
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("RPOP2_2025", resourceCulture); }
        }

        public static System.Drawing.Bitmap Settings
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Settings", resourceCulture); }
        }

        public static System.Drawing.Bitmap ZOLUSOU_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ZOLUSOU_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap ZOLUSU_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ZOLUSU_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap ZPNPUS_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ZPNPUS_2020", resourceCulture); }
        }

        public static System.Drawing.Bitmap ZUSPVY_2020
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ZUSPVY_2020", resourceCulture); }
        }
    }
}
