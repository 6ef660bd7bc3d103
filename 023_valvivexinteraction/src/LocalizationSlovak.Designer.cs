namespace valvivex.interaction {
    /// <summary>
    ///   Třída prostředku se silnými typy pro vyhledávání lokalizovaných řetězců atd.
    /// </summary>
    // Tato třída byla generována automaticky třídou StronglyTypedResourceBuilder
    // pomocí nástroje jako ResGen nebo Visual Studio.
    // Chcete-li přidat nebo odebrat člena, upravte soubor .ResX a potom znovu spusťte nástroj ResGen
    // s možností /str nebo znovu sestavte svůj projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizationSlovak {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizationSlovak() {
        }
        
        /// <summary>
        ///   Vrací členění ResourceManager používané touto třídou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("valvivex.interaction.LocalizationSlovak", typeof(LocalizationSlovak).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Přepíše vlastnost aktuálního vlákna CurrentUICulture pro všechna
        ///   vyhledání prostředků pomocí této silně typované třídy prostředků.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string allocationServerException {
            get {
                return ResourceManager.GetString("allocationServerException", resourceCulture);
            }
        }
        
        internal static string allocationServerInnerException {
            get {
                return ResourceManager.GetString("allocationServerInnerException", resourceCulture);
            }
        }
        
        internal static string argumentCantBeEmpty {
            get {
                return ResourceManager.GetString("argumentCantBeEmpty", resourceCulture);
            }
        }
        
        internal static string inicializeDocBadFormat {
            get {
                return ResourceManager.GetString("inicializeDocBadFormat", resourceCulture);
            }
        }
        
        internal static string inicializeDocNotElement {
            get {
                return ResourceManager.GetString("inicializeDocNotElement", resourceCulture);
            }
        }
        
        internal static string inicializeDocNotManifest {
            get {
                return ResourceManager.GetString("inicializeDocNotManifest", resourceCulture);
            }
        }
        
        internal static string parametrCantBeEmpty {
            get {
                return ResourceManager.GetString("parametrCantBeEmpty", resourceCulture);
            }
        }
        
        internal static string parametrCantValid {
            get {
                return ResourceManager.GetString("parametrCantValid", resourceCulture);
            }
        }
        
        internal static string serverIsNotAvailable {
            get {
                return ResourceManager.GetString("serverIsNotAvailable", resourceCulture);
            }
        }
        
        internal static string serviceNotAvailable {
            get {
                return ResourceManager.GetString("serviceNotAvailable", resourceCulture);
            }
        }
        
        internal static string tokenIsInvalid {
            get {
                return ResourceManager.GetString("tokenIsInvalid", resourceCulture);
            }
        }
        
        internal static string unexpectedCallback {
            get {
                return ResourceManager.GetString("unexpectedCallback", resourceCulture);
            }
        }
        
        internal static string webException404 {
            get {
                return ResourceManager.GetString("webException404", resourceCulture);
            }
        }
        
        internal static string webException4040 {
            get {
                return ResourceManager.GetString("webException4040", resourceCulture);
            }
        }
        
        internal static string webException4041 {
            get {
                return ResourceManager.GetString("webException4041", resourceCulture);
            }
        }
    }
}
