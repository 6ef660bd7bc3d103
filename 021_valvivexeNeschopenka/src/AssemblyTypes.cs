using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Typy sestavení pro vyhledání konzumerů služeb a serverů podle rozhraní. Typy, které nelze načíst (náhledy
    /// a tisk nad WPF, kde WPF není), se vynechají; ostatní zůstanou k dispozici.
    /// </summary>
    [ComVisible(false)]
    internal static class AssemblyTypes
    {
        public static Type[] GetLoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
