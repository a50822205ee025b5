/*
 * Holds the product-wide names, file names, extensions, registry paths, identifiers, help IDs and
 * resource paths that the disk imaging code shares, plus helpers that open product web pages
 * through GoID. Most entries are compile-time constants, which C# copies into each place that uses
 * them. The static fields are set up in declaration order, and then the static constructor
 * registers BaseGoID with GoID. Because the class has an explicit static constructor, that
 * registration runs before the first use of any static field, property or method; reading only a
 * const does not trigger it.
 */
using System;
using System.Collections.Generic;

using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.Base.Online;

using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Windows;

using MelsaRa.DiskImage.Shared.Logic;

namespace MelsaRa.DiskImage.Shared.Configuration
{
    public static class SharedGlobals
    {
        public const string RegWizardName = "ALRITRA RegWizard";
        public const string BlueConName = "ALRITRA BlueCon";

        public const string BaseApplicationName = "DiskImage";
        public const string BaseApplicationShortName = "OODI";

        public const string BaseApplicationEdition = "Premium";

        public const string BaseTrayAppName = "DiskImageNotify";
        public const string BaseTrayAppShortName = "OODINY";

        public const string BaseTrayAppEdition = "Premium";

        public const string ApplicationName = "ALRITRA DiskImage";
        public const string TrayAppName = "ALRITRA DiskImageNotify";

        /// <summary>
        /// This is a static field rather than a const because it is built from Product.MajorString
        /// at type initialization. The result is the application name, the major version string,
        /// the edition and the word Edition, separated by spaces.
        /// </summary>
        public static string ApplicationNameFull = $"{ApplicationName} {Product.MajorString} {BaseApplicationEdition} Edition";

        public const string InstallDisplayName = "ALRITRA DiskImage Premium";

        public const string FolderApplicationName = "OO DiskImage";
        public const string ReportFolder = "reports";

        public const string AppBaseName = "OODiskImage";
        public const string AppConfigBaseName = "OODiskImage";
        public const string AppConfigFilename = "OODiskImage.cfg";
        public const string AppLogFilename = "OODiskImage.log";
        public const string EngineLogFilename = "OODiskImageEngine.log";

        public const string TrayAppBaseName = "OODiskImageNotify";
        public const string TrayAppConfigBaseName = "OODiskImageNotify";
        public const string TrayAppConfigFilename = "OODiskImageNotify.cfg";
        public const string TrayAppLogFilename = "OODiskImageNotify.log";

        public const string BackupSetFilename = "backup.cfg";

        public const string ReportFileExtension = ".txt";

        public const string ReportFileSearchPattern = "*.txt";
        public const string BackupSetStatusFilename = "status.xml";

        public const string ProductShort = "OODI";
        public const string ProductEdition = "Premium";
        /// <summary>
        /// Both IDs are concatenated at compile time from AppBaseName, so renaming AppBaseName
        /// changes both file association IDs.
        /// </summary>
        public const string FileAssociationID_DiskImages = AppBaseName + "_OMG";
        public const string FileAssociationID_FileBackups = AppBaseName + "_OBK";

        /// <summary>
        /// Each extension includes the leading dot, the same form that Path.GetExtension returns.
        /// </summary>
        public const string FileExtension_DiskImage = ".omg";
        public const string FileExtension_FileBackup = ".obk";
        public const string FileExtension_VHDImage = ".vhd";
        public const string FileExtension_VHDXImage = ".vhdx";
        public const string FileExtension_AVHDImage = ".avhd";
        public const string FileExtension_AVHDXImage = ".avhdx";

        /// <summary>
        /// Comes to SOFTWARE\ALRITRA\ALRITRA DiskImage Premium, so renaming InstallDisplayName
        /// changes the registry location.
        /// </summary>
        public const string BaseRegKey = @"SOFTWARE\ALRITRA\" + InstallDisplayName;
        /// <summary>
        /// This is the BaseRegKey path with the HKLM hive abbreviation in front, so changing
        /// InstallDisplayName moves both.
        /// </summary>
        public const string RegAppPath = @"HKLM\" + BaseRegKey;

        // this is defined in the WINRE support files (msdart,xml) and must be consistent
        public const string WinREProductStartPath = @"x:\OODI\OODiskImage.EXE";

        /// <summary>
        /// A const may use FolderCompanyName even though it is declared further down; the result is
        /// "MelsaRa\OO DiskImage".
        /// </summary>
        public const string ProductGlobalDataDirectory = FolderCompanyName + @"\" + FolderApplicationName;
        /// <summary>
        /// A single instance is created during type initialization and shared by every reader of
        /// this field; because the field is not readonly, an assignment elsewhere replaces it for
        /// all of them.
        /// </summary>
        public static DiskImageControl DiskImageControl = new DiskImageControl();

        public const string PortableDataFolder = "Data";
        public const string BuildPEFileName = "oobuildpe.exe";

        /// <summary>
        /// CloneID of the tool. Can be used by the engine to identify if a clone task has been used.
        /// It's not a real GUID. It's a convenient pseudo-GUID.
        /// </summary>
        public static Guid CloneID = new Guid("FF7654D9-2773-435C-936F-9889CEDFC527");

        public const int UpdateCheckIntervalInHours = 24; // hours between update checks

        // supported languages
        public static readonly List<string> Localizations = new List<string>
        {
            "en",
            "de",
            "fr",
            "es",
            "it",
            "ru",
            "ja",
            "zh"
        };

        /// <summary>
        /// Fixed numbers returned by expression-bodied properties; BaseGoID is the one the static
        /// constructor passes to GoID.SetBaseID.
        /// </summary>
        public static int DiskCommanderGoID => 91704;
        public static int BaseGoID => 91638;

        #region Help IDs. Must be unique
        /// <summary>
        /// IDs below 200 cover the help and about entries, and IDs from 200 up cover pages and
        /// dialogs.
        /// </summary>
        public const int HelpID_Help = 100;
        public const int HelpID_Help_About = 101;
        public const int HelpID_Settings_About = 102;
        public const int HelpID_Dashboard = 200;
        public const int HelpID_SelectDrivesForImagingControl = 202;
        public const int HelpID_SelectFilesForBackupControl = 203;
        public const int HelpID_SummaryBackupControl = 204;
        public const int HelpID_SelectDrivesForCloningControl = 205;
        public const int HelpID_SummaryCloneControl = 206;
        public const int HelpID_ManageBackupsControl = 207;
        public const int HelpID_ManageOneBackupControl = 208;
        public const int HelpID_SelectBackupToRestoreControl = 209;
        public const int HelpID_SelectFilesToRestoreFromBackupControl = 210;
        public const int HelpID_SelectImagesToTargetsControl = 211;
        public const int HelpID_SummaryRestoreControl = 212;
        public const int HelpID_ToolsListControl = 213;
        public const int HelpID_SettingsDialog = 214;
        public const int HelpID_SchedulingDialog = 215;
        public const int HelpID_UserPasswordDialog = 216;
        public const int HelpID_PasswordDialog = 216;
        public const int HelpID_RestoreInfoDialog = 217;
        public const int HelpID_RestoreSelectFilesDialog = 218;
        public const int HelpID_CheckAndRepairControl = 219;
        public const int HelpID_FortressMode = 220; // needs to be HelpID, not PageHelpID because the PageHelpAttribute is special for product help in WizardControls
        public const int HelpID_ConnectNetworkDriveDialog = 221;
        public const int HelpID_DefineTargetVolumeSizeDialog = 222;
        public const int HelpID_NetworkCredentialsDialog = 223;
        #endregion

        /// <summary>
        /// These values are parsed from fixed text once during type initialization, and the main
        /// application and the tray application each get a different value.
        /// </summary>
        public static Guid WinAppSingleInstanceGuid = new Guid("674D2F5A-A129-4BB2-AEEB-D6130A9E3AFA");
        public static Guid TrayAppSingleInstanceGuid = new Guid("A3CF285D-9776-4DF5-8795-67ED7B1804E3");

        /// <summary>
        /// The old professional name equals ApplicationName, and the current one adds a space and
        /// "Professional".
        /// </summary>
        public static string ProductNameProfessionalEditionOld = ApplicationName;
        public static string ProductNameProfessionalEdition = $"{ApplicationName} Professional";

        public const string CompanyShortName = "ALRITRA";
        public const string FolderCompanyName = "MelsaRa";
        public const string FolderCompanyShortName = "OO";

        #region Customizing
        /// <summary>
        /// Because this is a const bool, any branch that tests it is fixed at compile time.
        /// </summary>
        public const bool ShowDiskCommanderIntegration = true;
        public const string DiskCommanderConfigFileName = "OODiskCommander.cfg";
        public const string DiskCommanderFolderName = "OO DiskCommander";
        public const string DiskCommanderExecutableName = "OODiskCommander.exe";
        public const string DiskCommanderDisplayName = "ALRITRA DiskCommander";
        public const string DiskCommanderDisplayNameRegistry = "ALRITRA DiskCommander Premium";

        /// <summary>
        /// An RSA key in the .NET XML key format that holds only the Modulus and Exponent elements,
        /// which are the public parameters.
        /// </summary>
        public const string PK =
            "<RSAKeyValue><Modulus>5LLO4U7OEqGUUFPua03BHS87GvcesijF49lnIZ+nmimXgJdXv3QzE+P7Meqz9jjg3sAq+1utBcr4CIjt3Ln/qNAGZ+rOqupO7qWu4vg1VYSs/IeowMDxNIBK2eVtBFfHhDShOIwSAJYMFbE8lumMCLQNFfYmt+1hWhBqbZzxX47p0U8aNpkXJEk2SLQEed9IV53+Zh707q6X4taG05OBjztrLAeygBzVBtb/7VxIvZGLWrjMXM0RXf9+uDcRG2D90LhsXQHP+jZ54BVgVqIYw40v6gjgjmTdKoopRLRWTOmWCM12ApSnMI3zLEIBXX4DCQlu62+v+oITWV9Ac9uq6Lki/oyQoTgg+MjAQ30xyLmHL9rjtoHl0n8bsee4eNVW3o+lJxGxXajoaaGmJFEoPzSYw53wu4HYmD7EQK+Ej99vPrVuST5pfatCePdMYBbuclEihRKYsyem766Rvfp1c/Wi8FKkwXkeNpXV+ni2qdlhw46VSch6h5DiyPTNaK1A9fgmR54NRq7/yOJkHqpApGTU7tmj7cS1JtZFFBWS6xBxm4Tl5fyx/CaaqymnHhlmt4yHD5FZ1gg5v/24G5dH8wcensB0cSG69KaXVL0gV5P9KR+9jjlUKIkne+U1HF9Rfn3hKM0tw7EhnO/xDks8oxe2Zj9nYzUHlnuVTENmcxk=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// AppClientLicense passes this value to the ClientLicense base constructor, so it is the
        /// product identity the licensing client works with.
        /// </summary>
        public static Guid ProductID = new Guid("5e76a61d-845a-47c8-8c82-83678ed2d04f");

        public const string SplashScreenTemplate = "pack://application:,,,/;component/Resources/artwork/splash/splash.png";

        /// <summary>
        /// The property is expression-bodied, so each read returns a new settings object with a new
        /// brush and the resource text read at that moment; changes made by a caller do not reach
        /// other callers. With Height 446 and a top margin of 408, the text sits 38 pixels above
        /// the bottom edge.
        /// </summary>
        public static SplashWindow.SplashWindowSettings SplashWindowSettings =>
            new SplashWindow.SplashWindowSettings
            {
                SplashScreenPath = SplashScreenTemplate,
                Width = 580,
                Height = 446,
                Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255)),
                Text = Resources.Properties.Resources.SplashScreen_Initializing,
                Margin = new System.Windows.Thickness(128, 408, 0, 0)
            };

        public static string ApplicationIcon = @"pack://application:,,,/;component/Resources/appicon.ico";

        public static string CompanyLogoPath = "MelsaRaLogoPath";

        // overlay icons for the tray icon (=> TrayAppIcon)
        public const string OverlayOKIcon = "pack://application:,,,/Resources/icons/ok.ico";
        /// <summary>
        /// Pack URIs with no assembly part resolve against the resources of the application
        /// assembly.
        /// </summary>
        public const string OverlayHotplugIcon = "pack://application:,,,/Resources/icons/hotplug.ico";
        public const string OverlayRunningIcon = "pack://application:,,,/Resources/icons/running.ico";
        public const string OverlayErrorIcon = "pack://application:,,,/Resources/icons/error.ico";


        /// <summary>
        /// The name comes from the local time with a 24-hour clock, so a call at 14:05:09 gives a
        /// name ending in "_140509.txt". It uses the same .txt extension as ReportFileExtension and
        /// ReportFileSearchPattern, so those patterns find it. Two calls within the same second
        /// return the same name.
        /// </summary>
        public static string GetReportFileName()
        {
            return string.Format("{0}.txt", DateTime.Now.ToString("yyyy-MM-dd_HHmmss"));
        }

        /// <summary>
        /// This field is initialized after ApplicationNameFull because static field initializers
        /// run in textual order, so AppName gets the finished name and not null.
        /// </summary>
        public static EULADialog.EULAOptions DefaultEULAOptions = new EULADialog.EULAOptions
        {
            AppName = ApplicationNameFull
        };

        #endregion

        /// <summary>
        /// This runs once, after all static field initializers, so GoID already has the base ID
        /// before any Open call below.
        /// </summary>
        static SharedGlobals()
        {
            GoID.SetBaseID(BaseGoID);
        }

        /// <summary>
        /// The registration wizard uses this as its BuyNowCallback; GoID resolves the page from the
        /// base ID registered in the static constructor.
        /// </summary>
        public static void OpenBuyNow()
        {
            GoID.Open(GoID.Page.BuyNow);
        }

        public static string HomePageURI => "https://www.diskvendor.example/";

        /// <summary>
        /// The registration wizard uses this as its OpenHomePageCallback.
        /// </summary>
        public static void OpenHomePage()
        {
            GoID.Open(GoID.Page.HomePage);
        }

        public static void OpenLiveUpdateMoreInfo(Version newVersion)
        {
            GoID.OpenLiveUpdateMoreInfoID(newVersion);
        }

        /// <summary>
        /// The body is empty, so calling this only forces the static initializers and the static
        /// constructor to run if they have not run yet.
        /// </summary>
        public static void Init()
        {

        }
    }
}
