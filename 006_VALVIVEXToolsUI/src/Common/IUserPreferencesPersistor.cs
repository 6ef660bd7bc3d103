/*
 * A per-user store of named string values grouped by key (for a window, the key built from its name
 * and owners). A null value removes the entry; Save writes the store out.
 */
namespace VALVIVEX.Tools.UI.Common
{
    public interface IUserPreferencesPersistor
    {
        string this[string key, string name] { get; set; }

        void Save();
    }
}
