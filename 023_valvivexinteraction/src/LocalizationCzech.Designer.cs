namespace valvivex.interaction {
    /// <summary>
    ///   Třída prostředku se silnými typy pro vyhledávání lokalizovaných řetězců (čeština, LocalizationCzech.resx).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizationCzech {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal LocalizationCzech() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("valvivex.interaction.LocalizationCzech", typeof(LocalizationCzech).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
