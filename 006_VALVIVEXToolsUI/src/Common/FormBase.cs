/*
 * Binds the base window to parameters with a scaling factor of 1 and no default help URL, resolver
 * or preferences store. F1 help then needs a form-level HelpUrl, and bounds are not persisted.
 */
using VALVIVEX.Tools.UI;

namespace VALVIVEX.Tools.UI.Common
{
    public class FormBase : BaseFormTemplate<FakeGuiParams>
    {

    }

    public class FakeGuiParams : IGuiParams
    {
        public float CustomScalingFactor
        {
            get
            {
                return 1;
            }
        }

        public string DefaultHelpUrl
        {
            get
            {
                return null;
            }
        }

        public ICriticalExceptionResolver CriticalExceptionResolver
        {
            get
            {
                return null;
            }
        }


        public IUserPreferencesPersistor UserPreferencesPersistor
        {
            get
            {
                return null;
            }
        }
    }
}
