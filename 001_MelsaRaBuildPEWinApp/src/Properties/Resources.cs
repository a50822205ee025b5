namespace MelsaRa.BuildPE.WinApp.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::MelsaRa.Shared.Localization.CustomResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached CustomResourceManager instance used by this class; its texts have
        ///   the placeholders of the AppResourceManager replaced.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::MelsaRa.Shared.Localization.CustomResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::MelsaRa.Shared.Localization.CustomResourceManager temp = new global::MelsaRa.Shared.Localization.CustomResourceManager("MelsaRa.BuildPE.WinApp.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Looks up a localized string similar to About.
        /// </summary>
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adding the program packages.
        /// </summary>
        public static string AddProgramPackage {
            get {
                return ResourceManager.GetString("AddProgramPackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adding the system packages.
        /// </summary>
        public static string AddSystemPackage {
            get {
                return ResourceManager.GetString("AddSystemPackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Advanced settings.
        /// </summary>
        public static string AdvancedSettings {
            get {
                return ResourceManager.GetString("AdvancedSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Caching the Windows recovery image.
        /// </summary>
        public static string CacheWinRE {
            get {
                return ResourceManager.GetString("CacheWinRE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to cancel creating the boot medium?.
        /// </summary>
        public static string CancelCreation {
            get {
                return ResourceManager.GetString("CancelCreation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Program packages to put on the boot medium:.
        /// </summary>
        public static string ChoosePackages {
            get {
                return ResourceManager.GetString("ChoosePackages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cleaning up.
        /// </summary>
        public static string Cleanup {
            get {
                return ResourceManager.GetString("Cleanup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cleaning up the previous build.
        /// </summary>
        public static string CleanupBuild {
            get {
                return ResourceManager.GetString("CleanupBuild", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Continue.
        /// </summary>
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copying files.
        /// </summary>
        public static string CopySystemFile {
            get {
                return ResourceManager.GetString("CopySystemFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copying the Windows recovery image.
        /// </summary>
        public static string CopyWinRE {
            get {
                return ResourceManager.GetString("CopyWinRE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creating the medium.
        /// </summary>
        public static string CreateMedia {
            get {
                return ResourceManager.GetString("CreateMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creating the boot image.
        /// </summary>
        public static string CreateOOBCImage {
            get {
                return ResourceManager.GetString("CreateOOBCImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred. The details are in the log file..
        /// </summary>
        public static string ErrorOccured {
            get {
                return ResourceManager.GetString("ErrorOccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expert mode: choose the program packages for each build.
        /// </summary>
        public static string ExpertMode {
            get {
                return ResourceManager.GetString("ExpertMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expert settings.
        /// </summary>
        public static string ExpertSettings {
            get {
                return ResourceManager.GetString("ExpertSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exporting the drivers of this computer.
        /// </summary>
        public static string ExportDrivers {
            get {
                return ResourceManager.GetString("ExportDrivers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to How to launch.
        /// </summary>
        public static string HowToLaunch {
            get {
                return ResourceManager.GetString("HowToLaunch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adding the drivers.
        /// </summary>
        public static string ImportDrivers {
            get {
                return ResourceManager.GetString("ImportDrivers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing.
        /// </summary>
        public static string Initialization {
            get {
                return ResourceManager.GetString("Initialization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ISO image.
        /// </summary>
        public static string IsoImage {
            get {
                return ResourceManager.GetString("IsoImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licence.
        /// </summary>
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creating boot media needs a valid licence of #PRODUCTNAME# for the program packages..
        /// </summary>
        public static string LicenseRequired {
            get {
                return ResourceManager.GetString("LicenseRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: no valid licence.
        /// </summary>
        public static string LicenseStateInvalid {
            get {
                return ResourceManager.GetString("LicenseStateInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: licence valid.
        /// </summary>
        public static string LicenseStateValid {
            get {
                return ResourceManager.GetString("LicenseStateValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mounting the boot image.
        /// </summary>
        public static string MountOOBCImage {
            get {
                return ResourceManager.GetString("MountOOBCImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to of.
        /// </summary>
        public static string Of {
            get {
                return ResourceManager.GetString("Of", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Before the next build, discard old mounted images and empty the working folder.
        /// </summary>
        public static string PreBuildCleanup {
            get {
                return ResourceManager.GetString("PreBuildCleanup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preparing the medium.
        /// </summary>
        public static string PrepareMedia {
            get {
                return ResourceManager.GetString("PrepareMedia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removable drive.
        /// </summary>
        public static string RemovableDrive {
            get {
                return ResourceManager.GetString("RemovableDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to remove #PRODUCTNAME# from the Windows boot menu?.
        /// </summary>
        public static string RemoveFromBootMenu {
            get {
                return ResourceManager.GetString("RemoveFromBootMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove from boot menu.
        /// </summary>
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving the changes.
        /// </summary>
        public static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save ISO image.
        /// </summary>
        public static string SaveIsoTitle {
            get {
                return ResourceManager.GetString("SaveIsoTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save WIM image.
        /// </summary>
        public static string SaveWimTitle {
            get {
                return ResourceManager.GetString("SaveWimTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setting the language.
        /// </summary>
        public static string SetLanguage {
            get {
                return ResourceManager.GetString("SetLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Step.
        /// </summary>
        public static string Step {
            get {
                return ResourceManager.GetString("Step", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WIM image.
        /// </summary>
        public static string WimImage {
            get {
                return ResourceManager.GetString("WimImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create a boot medium (USB drive, ISO or WIM image).
        /// </summary>
        public static string CreateUsb {
            get {
                return ResourceManager.GetString("CreateUsb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add #PRODUCTNAME# to the Windows boot menu.
        /// </summary>
        public static string IntegrateInWindows {
            get {
                return ResourceManager.GetString("IntegrateInWindows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The boot medium was created..
        /// </summary>
        public static string MediaSuccess {
            get {
                return ResourceManager.GetString("MediaSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to #PRODUCTNAME# was added to the Windows boot menu..
        /// </summary>
        public static string WinRESuccess {
            get {
                return ResourceManager.GetString("WinRESuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The boot medium could not be created. The details are in the log file..
        /// </summary>
        public static string MediaFailed {
            get {
                return ResourceManager.GetString("MediaFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to #PRODUCTNAME# could not be added to the Windows boot menu. The details are in the log file..
        /// </summary>
        public static string WinREFailed {
            get {
                return ResourceManager.GetString("WinREFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start the computer from the boot medium to back up or restore it with #PRODUCTNAME# while Windows is not running..
        /// </summary>
        public static string UsageText {
            get {
                return ResourceManager.GetString("UsageText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USB drive, ISO or WIM image.
        /// </summary>
        public static string UsageUsbTitle {
            get {
                return ResourceManager.GetString("UsageUsbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plug in the USB drive or insert a disc burnt from the ISO image, start the computer and choose the medium in the boot menu of the firmware (often F12, F11 or Esc)..
        /// </summary>
        public static string UsageUsbText {
            get {
                return ResourceManager.GetString("UsageUsbText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Windows boot menu.
        /// </summary>
        public static string UsageBcdTitle {
            get {
                return ResourceManager.GetString("UsageBcdTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restart the computer and choose #PRODUCTNAME# in the Windows boot menu..
        /// </summary>
        public static string UsageBcdText {
            get {
                return ResourceManager.GetString("UsageBcdText", resourceCulture);
            }
        }
    }
}
