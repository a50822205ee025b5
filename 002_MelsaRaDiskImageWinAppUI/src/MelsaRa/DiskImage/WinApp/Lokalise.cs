namespace MelsaRa.DiskImage.WinApp {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Lokalise {
        
        private static global::MelsaRa.Shared.Localization.CustomResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Lokalise() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::MelsaRa.Shared.Localization.CustomResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::MelsaRa.Shared.Localization.CustomResourceManager temp = new global::MelsaRa.Shared.Localization.CustomResourceManager("MelsaRa.DiskImage.WinApp.Lokalise", typeof(Lokalise).Assembly);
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
        ///   Looks up a localized string similar to Backup recurrence:.
        /// </summary>
        public static string BackupRecurrenceWithColon {
            get {
                return ResourceManager.GetString("BackupRecurrenceWithColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backups.
        /// </summary>
        public static string Backups {
            get {
                return ResourceManager.GetString("Backups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup set: change the schedule, select devices, rename the set, change various settings..
        /// </summary>
        public static string BackupSetChangeScheduleSelectDevicesRenameSetChangeVariousSettings {
            get {
                return ResourceManager.GetString("BackupSetChangeScheduleSelectDevicesRenameSetChangeVariousSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup set status:.
        /// </summary>
        public static string BackupSetStatusWithColon {
            get {
                return ResourceManager.GetString("BackupSetStatusWithColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup set: this forces another backup to happen, even if it appears that one is not needed..
        /// </summary>
        public static string BackupSetThisForcesAnotherBackupToHappenEvenIfItAppearsThatOneIsNotNeeded {
            get {
                return ResourceManager.GetString("BackupSetThisForcesAnotherBackupToHappenEvenIfItAppearsThatOneIsNotNeeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click here to see more options..
        /// </summary>
        public static string ClickHereToSeeMoreOptions {
            get {
                return ResourceManager.GetString("ClickHereToSeeMoreOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Currently selected item:.
        /// </summary>
        public static string CurrentlySelectedItemWithColon {
            get {
                return ResourceManager.GetString("CurrentlySelectedItemWithColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete....
        /// </summary>
        public static string Delete___ {
            get {
                return ResourceManager.GetString("Delete___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete the selected backup... You cannot undo this action, so be certain you really want to... Backups are deleted permanently..
        /// </summary>
        public static string DeleteTheBackupSelected___YouCannotUndoThisActionSoBeCertainYouReallyWantTo___BackupsAreDeletedPermanently {
            get {
                return ResourceManager.GetString("DeleteTheBackupSelected___YouCannotUndoThisActionSoBeCertainYouReallyWantTo___BackupsAreDeletedPermanently", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete the selected report... You cannot undo this action, so be certain you really want to... Reports are deleted permanently..
        /// </summary>
        public static string DeleteTheReportSelected___YouCannotUndoThisActionSoBeCertainYouReallyWantTo___ReportsAreDeletedPermanently {
            get {
                return ResourceManager.GetString("DeleteTheReportSelected___YouCannotUndoThisActionSoBeCertainYouReallyWantTo___ReportsAreDeletedPermanently", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import backup.
        /// </summary>
        public static string ImportBackup {
            get {
                return ResourceManager.GetString("ImportBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import: you made a backup, changed the settings or gave it to someone? Click this to add it back in..
        /// </summary>
        public static string ImportYouKnowMakeABackupChangeTheSettingsGiveItToSomeoneClickThisToAddItBackIn {
            get {
                return ResourceManager.GetString("ImportYouKnowMakeABackupChangeTheSettingsGiveItToSomeoneClickThisToAddItBackIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage....
        /// </summary>
        public static string Manage___ {
            get {
                return ResourceManager.GetString("Manage___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move....
        /// </summary>
        public static string Move___ {
            get {
                return ResourceManager.GetString("Move___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move the selected backup to a location of your choosing..
        /// </summary>
        public static string MoveSelectedBackupToALocationOfYourChoosing {
            get {
                return ResourceManager.GetString("MoveSelectedBackupToALocationOfYourChoosing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No backups available yet. Please make a backup..
        /// </summary>
        public static string NoBackupsAvailableYetPleaseMakeABackup {
            get {
                return ResourceManager.GetString("NoBackupsAvailableYetPleaseMakeABackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open....
        /// </summary>
        public static string Open___ {
            get {
                return ResourceManager.GetString("Open___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open the report in the default browser of this user..
        /// </summary>
        public static string OpenTheReportInTheDefaultBrowserForThisUser {
            get {
                return ResourceManager.GetString("OpenTheReportInTheDefaultBrowserForThisUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports.
        /// </summary>
        public static string Reports {
            get {
                return ResourceManager.GetString("Reports", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as....
        /// </summary>
        public static string SaveAs___ {
            get {
                return ResourceManager.GetString("SaveAs___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save the selected report as an HTML document, so that you can view it in a browser, or on another computer that does not have #APPNAME# installed..
        /// </summary>
        public static string SaveTheReportSelectedAsAHTMLDocumentSoThatYouCanViewItInBrowserTasksOrOnAnotherComputerThatDoesNotHaveTheDiskImageAppInstalled {
            get {
                return ResourceManager.GetString("SaveTheReportSelectedAsAHTMLDocumentSoThatYouCanViewItInBrowserTasksOrOnAnotherComputerThatDoesNotHaveTheDiskImageAppInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show....
        /// </summary>
        public static string Show___ {
            get {
                return ResourceManager.GetString("Show___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show how much space the backups use and whether they are archived..
        /// </summary>
        public static string ShowHowMuchSpaceTheyLookLikeTheyWillBeUsingAndAreTheyArchived {
            get {
                return ResourceManager.GetString("ShowHowMuchSpaceTheyLookLikeTheyWillBeUsingAndAreTheyArchived", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start backup again....
        /// </summary>
        public static string StartBackupAgain___ {
            get {
                return ResourceManager.GetString("StartBackupAgain___", resourceCulture);
            }
        }
    }
}
