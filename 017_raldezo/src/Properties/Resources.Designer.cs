namespace raldezo.Properties {
    /// <summary>
    ///   Třída prostředku pro vyhledávání lokalizovaných řetězců atd.
    /// </summary>
    // Tato třída byla automaticky vygenerována pomocí programu StronglyTypedResourceBuilder
    // prostřednictvím nástroje, jako je ResGen nebo Visual Studio.
    // Chcete-li přidat nebo odebrat člena, upravte soubor .ResX a znovu spusťte ResGen
    // s možností /str, nebo tento projekt znovu sestavte ve Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Vrátí mezipaměťí uloženou instanci ResourceManager použitou touto třídou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("raldezo.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Přepsání vlastnosti CurrentUICulture aktuálního vlákna pro všechna
        ///   vyhledávání prostředků pomocí této silně typované třídy prostředků.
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
        
        /// <summary>
        ///   Vyhledá ikonu, která hledá související prostředky.
        /// </summary>
        internal static System.Drawing.Icon amicus {
            get {
                object obj = ResourceManager.GetObject("amicus", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Vyhledá ikonu, která hledá související prostředky.
        /// </summary>
        internal static System.Drawing.Icon dentist {
            get {
                object obj = ResourceManager.GetObject("dentist", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Vyhledá ikonu, která hledá související prostředky.
        /// </summary>
        internal static System.Drawing.Icon medicalnet {
            get {
                object obj = ResourceManager.GetObject("medicalnet", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Vyhledá ikonu, která hledá související prostředky.
        /// </summary>
        internal static System.Drawing.Icon pcdent {
            get {
                object obj = ResourceManager.GetObject("pcdent", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Vyhledá ikonu, která hledá související prostředky.
        /// </summary>
        internal static System.Drawing.Icon pcdoktor {
            get {
                object obj = ResourceManager.GetObject("pcdoktor", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
