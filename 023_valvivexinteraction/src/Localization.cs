/*
 * Supplies localized text from the Czech or Slovak resource set through one lazily created,
 * lock-guarded instance. The language setting picks both the resource set and the culture.
 * GetString and Format combine into the static GetResource helper.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    [ComVisible(false)]
    public sealed class Localization
    {
        /// <summary>
        /// CZ is 0 and therefore the default, which matches the cs-CZ culture set at construction.
        /// </summary>
        public enum SupportLocalize
        {
            CZ = 0,
            SK
        }

        private SupportLocalize _supportLocalize { get; set; }
        private CultureInfo currentCultureInfo { get; set; } = new CultureInfo("cs-CZ");

        public SupportLocalize supportLocalize
        {
            get
            {
                return _supportLocalize;
            }

            // Values other than SK and CZ are stored, but the culture stays as it was.
            set
            {
                _supportLocalize = value;

                if (value == SupportLocalize.SK)
                    currentCultureInfo = new CultureInfo("sk-SK");

                if (value == SupportLocalize.CZ)
                    currentCultureInfo = new CultureInfo("cs-CZ");
            }
        }

        /// <summary>
        /// Definice privátního konstruktoru.Instance této třídy nesmí být vytvářena doslova v rámci 
        /// třídy kde je definována.Proto je konstruktor privátní
        /// </summary>
        private Localization()
        {
        }

        public static Localization Instance
        {
            get
            {
                // The lock makes concurrent first reads create only one instance.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new Localization();
                    }

                    return instance;
                }
            }
        }

        public static String GetResource(String resourceName, params Object[] args)
        {
            return Instance.GetString(resourceName, args);
        }

        public String GetString(string resourceName, params Object[] args)
        {
            return Format(GetString(resourceName), args);
        }

        /// <summary>
        /// A new ResourceManager is built on every call for the chosen language. A "\n" written
        /// literally in the resource text becomes a real line break.
        /// </summary>
        public string GetString(string resourceName)
        {
            ResourceManager resourceManager;

            if (supportLocalize == SupportLocalize.SK)
                resourceManager = new ResourceManager("valvivex.interaction.LocalizationSlovak", typeof(LocalizationSlovak).Assembly);
            else
               resourceManager = new ResourceManager("valvivex.interaction.LocalizationCzech", typeof(LocalizationCzech).Assembly);

            var resourceString = string.Empty;
            try
            {
                resourceString = resourceManager.GetString(resourceName, currentCultureInfo).Replace("\\n", "\n");
            }
            catch (Exception ex)
            {
                // Any failure in the lookup, including a missing key, returns an error text naming
                // the key and the exception instead of throwing.
                resourceString = Format("ERROR_RESOURCE_STRING {0}, {1}", resourceName, ex);
            }

            return resourceString;
        }

        public String Format(String resourceString, params Object[] args)
        {
            // string.Format runs only when arguments are given, so braces in text looked up
            // without arguments stay as they are.
            if (args.Count() > 0)
                return string.Format(resourceString, args);

            return resourceString;
        }

        // Privátní statická proměnná, která ukazuje na instanci této singleton třídy
        private static Localization instance = null;

        // Syncovací objekt
        private static readonly object padlock = new object();
    }
}
