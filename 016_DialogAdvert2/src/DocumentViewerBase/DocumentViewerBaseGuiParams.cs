using VALVIVEX.Tools.UI.Common;
// (a using of VALVIVEX.Tools.UI.PDFViewer stood here: nothing of that namespace is used, and no assembly holds it)
using VALVIVEX.Tools.UI.CriticalError;
using VALVIVEX.Tools;

namespace Dialog.Advert2.DocumentViewerBase
{
    /// <summary>
    /// Represents parameters that controls behavior of components that creates VALVIVEX.Tools.UI assembly.
    /// </summary>
    public class DocumentViewerBaseGuiParams : IGuiParams
    {
        #region IGuiParams implementation

        /// <summary>
        /// Scaling factor for forms. Source value is saved in percentage form, but it is converted to float for
        /// forms.
        /// </summary>
        float IGuiParams.CustomScalingFactor
        {
            get { return DocumentViewerBaseGuiParams.FormScalingFactor / 100.0f; }
        }

        /// <summary>
        /// Default value of HelpUrl property of created form instances.
        /// </summary>
        string IGuiParams.DefaultHelpUrl
        {
            get { return DocumentViewerBaseGuiParams.DefaultHelpUrl; }
        }

        /// <summary>
        /// Resilver of exceptions that neccessary quit application.
        /// </summary>
        ICriticalExceptionResolver IGuiParams.CriticalExceptionResolver
        {
            get { return CriticalExceptionResolver; }
        }

        /// <summary>
        /// Persistor of user preferences.
        /// </summary>
        IUserPreferencesPersistor IGuiParams.UserPreferencesPersistor
        {
            get { return UserPreferencesPersistor; }
        }

        #endregion





        #region Own static members

        private static ICriticalExceptionResolver _criticalExceptionResolver = null;
        /// <summary>
        /// Provides access to instance of critical exception resolver. Default resolver is created on first access.
        /// </summary>
        public static ICriticalExceptionResolver CriticalExceptionResolver
        {
            get
            {
                if (_criticalExceptionResolver == null)
                    _criticalExceptionResolver = new DefaultCriticalExceptionResolver();

                return _criticalExceptionResolver;
            }
            set { _criticalExceptionResolver = value; }
        }

        /// <summary>
        /// Scaling factor for all common forms of GUI infrastructure (forms, dialogs, etc.)
        /// related to VALVIVEX.Tools.UI assembly. Value is saved in percentade, eg. value 100 is 100%, value 130 is 130% etc.
        /// The value is given to forms in plain factor, eg 100% is 1.0, 130% is 1.3 etc.
        /// Default value of this property is 100.
        /// </summary>
        public static int FormScalingFactor { get; set; } = 100;

        /// <summary>
        /// URL of on-line help. That URL is used as fallback value of property HelpUrl of form instances
        /// in VALVIVEX.Tools.UI assembly.
        /// </summary>
        public static string DefaultHelpUrl { get; set; }

        private static IUserPreferencesPersistor _userPreferencesPersistor = null;
        /// <summary>
        /// Persistor of preferences.
        /// </summary>
        public static IUserPreferencesPersistor UserPreferencesPersistor 
        {
            get
            {
                if (_userPreferencesPersistor == null)
                    _userPreferencesPersistor = new Preferences("DocumentViewer.xml", true);

                return _userPreferencesPersistor;
            }
            set
            {
                _userPreferencesPersistor = value;
            }
        }

        #endregion
    }
}
