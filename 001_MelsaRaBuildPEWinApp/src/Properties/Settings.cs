/*
 * Holds three user-scoped settings behind one shared instance. Each property reads or writes the
 * base class's indexer under its own name, and changes are kept only after Save is called on
 * Default.
 */
namespace MelsaRa.BuildPE.WinApp.Properties {
    /// <summary>
    ///   The builder's user settings, kept in the user's application settings file.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the new instance for thread-safe access, and Default returns this one
        /// object.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>Boot entry made by the last WinRE integration; "None" when there is none.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("None")]
        public string LastBlueConGuid {
            get {
                // With no saved value this returns the declared default "None".
                return ((string)(this["LastBlueConGuid"]));
            }
            set {
                this["LastBlueConGuid"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PreBuildCleanup {
            get {
                // Stays false until a different value is saved from the advanced settings window.
                return ((bool)(this["PreBuildCleanup"]));
            }
            set {
                // The indexer key must match the property name, because ApplicationSettingsBase
                // finds the setting by that name.
                this["PreBuildCleanup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ExpertMode {
            get {
                return ((bool)(this["ExpertMode"]));
            }
            set {
                this["ExpertMode"] = value;
            }
        }
    }
}
