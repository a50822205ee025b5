// Stand-in for the maker's base library: the product and company names.
namespace MelsaRa.Shared.Lib.Base.Localization.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResourceAppNames {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourceAppNames() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MelsaRa.Shared.Lib.Base.Localization.Resources.ResourceAppNames", typeof(ResourceAppNames).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Northwind DiskImage.
        /// </summary>
        public static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Northwind BlueCon.
        /// </summary>
        public static string ApplicationName_BlueCon {
            get {
                return ResourceManager.GetString("ApplicationName_BlueCon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Northwind DiskCommander.
        /// </summary>
        public static string ApplicationName_DiskCommander {
            get {
                return ResourceManager.GetString("ApplicationName_DiskCommander", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Northwind RegWizard.
        /// </summary>
        public static string ApplicationName_RegWizard {
            get {
                return ResourceManager.GetString("ApplicationName_RegWizard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Northwind.
        /// </summary>
        public static string Company {
            get {
                return ResourceManager.GetString("Company", resourceCulture);
            }
        }
    }
}
