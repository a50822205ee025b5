namespace MelsaRa.DiskImage.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::MelsaRa.Shared.Localization.CustomResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::MelsaRa.Shared.Localization.CustomResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::MelsaRa.Shared.Localization.CustomResourceManager temp = new global::MelsaRa.Shared.Localization.CustomResourceManager("MelsaRa.DiskImage.Resources.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Running in #FORTRESSMODE#.
        /// </summary>
        public static string About_AppStatus_FortressMode {
            get {
                return ResourceManager.GetString("About_AppStatus_FortressMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installed in {0}.
        /// </summary>
        public static string About_AppStatus_Installed {
            get {
                return ResourceManager.GetString("About_AppStatus_Installed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Running in #BLUECON#.
        /// </summary>
        public static string About_AppStatus_OOBC {
            get {
                return ResourceManager.GetString("About_AppStatus_OOBC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Portable version.
        /// </summary>
        public static string About_AppStatus_Portable {
            get {
                return ResourceManager.GetString("About_AppStatus_Portable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string About_AppStatus_Unknown {
            get {
                return ResourceManager.GetString("About_AppStatus_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license {0} was revoked by the user..
        /// </summary>
        public static string About_LicenseRevoke_Msg_Log {
            get {
                return ResourceManager.GetString("About_LicenseRevoke_Msg_Log", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to revoke the license of #APPNAME# on this computer?
        ///Afterwards #APPNAME# can only be used here after registering it again..
        /// </summary>
        public static string About_LicenseRevoke_Msg_Text {
            get {
                return ResourceManager.GetString("About_LicenseRevoke_Msg_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Revoke license.
        /// </summary>
        public static string About_LicenseRevoke_Msg_Title {
            get {
                return ResourceManager.GetString("About_LicenseRevoke_Msg_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No license.
        /// </summary>
        public static string About_LicenseType_None {
            get {
                return ResourceManager.GetString("About_LicenseType_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subscription.
        /// </summary>
        public static string About_LicenseType_Subscription {
            get {
                return ResourceManager.GetString("About_LicenseType_Subscription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trial version.
        /// </summary>
        public static string About_LicenseType_Trial {
            get {
                return ResourceManager.GetString("About_LicenseType_Trial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to #APPNAME# is up to date..
        /// </summary>
        public static string About_UpdateStatus_Current {
            get {
                return ResourceManager.GetString("About_UpdateStatus_Current", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An update is available..
        /// </summary>
        public static string About_UpdateStatus_UpdateAvailable_General {
            get {
                return ResourceManager.GetString("About_UpdateStatus_UpdateAvailable_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version {0} is available..
        /// </summary>
        public static string About_UpdateStatus_UpdateAvailable_Version {
            get {
                return ResourceManager.GetString("About_UpdateStatus_UpdateAvailable_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add files....
        /// </summary>
        public static string AddBackupItemControl_AddFiles {
            get {
                return ResourceManager.GetString("AddBackupItemControl_AddFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add a folder....
        /// </summary>
        public static string AddBackupItemControl_AddFolder {
            get {
                return ResourceManager.GetString("AddBackupItemControl_AddFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to delete all backup set definitions of #APPNAME#?
        ///The backup files themselves are kept..
        /// </summary>
        public static string App_Cleanup_Confirmation {
            get {
                return ResourceManager.GetString("App_Cleanup_Confirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cleanup: deleting all backup set definitions..
        /// </summary>
        public static string App_Cleanup_Description {
            get {
                return ResourceManager.GetString("App_Cleanup_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The clipboard cannot be opened because another program is using it. Please try again..
        /// </summary>
        public static string App_ClipboardCannotBeOpened_Error_Msg {
            get {
                return ResourceManager.GetString("App_ClipboardCannotBeOpened_Error_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Usage: #APPEXE# [/LANG:&lt;language code&gt;] [/BACKGROUND /BACKUP:&lt;backup set ID&gt;] [/REMOVETASKS] [/PREPAREUNINSTALL] [/PREPAREUPDATE] [/CLEANUP] [/FILE:&lt;backup file&gt; | &lt;backup file&gt;].
        /// </summary>
        public static string App_CommandLine_Usage {
            get {
                return ResourceManager.GetString("App_CommandLine_Usage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The command line contains an invalid parameter:
        ///{0}
        ///
        ///{1}.
        /// </summary>
        public static string App_Msg_WrongParameter {
            get {
                return ResourceManager.GetString("App_Msg_WrongParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preparing the uninstallation..
        /// </summary>
        public static string App_PrepareUninstall_Description {
            get {
                return ResourceManager.GetString("App_PrepareUninstall_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preparing the update..
        /// </summary>
        public static string App_PrepareUpdate_Description {
            get {
                return ResourceManager.GetString("App_PrepareUpdate_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Windows has run out of resources (quota exhausted). Please close other programs or restart the computer, then try again..
        /// </summary>
        public static string App_QuotaExhaustion_Error_Msg {
            get {
                return ResourceManager.GetString("App_QuotaExhaustion_Error_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing all scheduled tasks of #APPNAME#..
        /// </summary>
        public static string App_RemoveTasks_Description {
            get {
                return ResourceManager.GetString("App_RemoveTasks_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scheduled tasks could not be removed..
        /// </summary>
        public static string App_RemoveTasks_Failed {
            get {
                return ResourceManager.GetString("App_RemoveTasks_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scheduled tasks are not removed in #FORTRESSMODE#..
        /// </summary>
        public static string App_RemoveTasks_FortressMode {
            get {
                return ResourceManager.GetString("App_RemoveTasks_FortressMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No scheduled tasks were found..
        /// </summary>
        public static string App_RemoveTasks_NoTasksFound {
            get {
                return ResourceManager.GetString("App_RemoveTasks_NoTasksFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} scheduled task(s) removed..
        /// </summary>
        public static string App_RemoveTasks_Success {
            get {
                return ResourceManager.GetString("App_RemoveTasks_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} - unregistered trial version.
        /// </summary>
        public static string App_Title_UnregisteredTrial {
            get {
                return ResourceManager.GetString("App_Title_UnregisteredTrial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A part of #APPNAME# could not be initialized. Please reinstall #APPNAME# or contact support..
        /// </summary>
        public static string App_TypeInitializationFailed_Error_Msg {
            get {
                return ResourceManager.GetString("App_TypeInitializationFailed_Error_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to #APPNAME#.
        /// </summary>
        public static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  (#FORTRESSMODE#).
        /// </summary>
        public static string ApplicationName_FortressMode {
            get {
                return ResourceManager.GetString("ApplicationName_FortressMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup strategy.
        /// </summary>
        public static string BackupAndRestoreProgressControl_BackupStrategy {
            get {
                return ResourceManager.GetString("BackupAndRestoreProgressControl_BackupStrategy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source.
        /// </summary>
        public static string BackupAndRestoreProgressControl_Source {
            get {
                return ResourceManager.GetString("BackupAndRestoreProgressControl_Source", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one backup failed. Please look at its report..
        /// </summary>
        public static string BackupListControl_Backup_Error {
            get {
                return ResourceManager.GetString("BackupListControl_Backup_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one backup file was moved to another location..
        /// </summary>
        public static string BackupListControl_Backup_Relocated {
            get {
                return ResourceManager.GetString("BackupListControl_Backup_Relocated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one backup finished with warnings. Please look at its report..
        /// </summary>
        public static string BackupListControl_Backup_Warning {
            get {
                return ResourceManager.GetString("BackupListControl_Backup_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No backups.
        /// </summary>
        public static string BackupFileCollectionViewModel_Count_0 {
            get {
                return ResourceManager.GetString("BackupFileCollectionViewModel_Count_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 backup.
        /// </summary>
        public static string BackupFileCollectionViewModel_Count_1 {
            get {
                return ResourceManager.GetString("BackupFileCollectionViewModel_Count_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} backups.
        /// </summary>
        public static string BackupFileCollectionViewModel_Count_N {
            get {
                return ResourceManager.GetString("BackupFileCollectionViewModel_Count_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These backup files could not be moved: {0}.
        /// </summary>
        public static string BackupListControl_Move_Failed {
            get {
                return ResourceManager.GetString("BackupListControl_Move_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} backups, the last made on {1}.
        /// </summary>
        public static string BackupSetViewModel_Status {
            get {
                return ResourceManager.GetString("BackupSetViewModel_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No backup made yet.
        /// </summary>
        public static string BackupSetViewModel_Status_NoBackup {
            get {
                return ResourceManager.GetString("BackupSetViewModel_Status_NoBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No backup.
        /// </summary>
        public static string BackupStrategyControl_NoBackup {
            get {
                return ResourceManager.GetString("BackupStrategyControl_NoBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Strategy of the backup set.
        /// </summary>
        public static string BackupStrategyControl_UsePredefined {
            get {
                return ResourceManager.GetString("BackupStrategyControl_UsePredefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} item(s) selected. What shall be deleted?.
        /// </summary>
        public static string DeleteBackupDialog_Question {
            get {
                return ResourceManager.GetString("DeleteBackupDialog_Question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nothing to show yet..
        /// </summary>
        public static string HintWhenEmpty_NoItems {
            get {
                return ResourceManager.GetString("HintWhenEmpty_NoItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Later backups of this set build on a selected backup and can no longer be restored once it is deleted. Delete anyway?.
        /// </summary>
        public static string ManageOneBackupControl_DeleteDependingBackups_Msg {
            get {
                return ResourceManager.GetString("ManageOneBackupControl_DeleteDependingBackups_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to cancel the running job?.
        /// </summary>
        public static string ProgressControl_Cancel_Msg {
            get {
                return ResourceManager.GetString("ProgressControl_Cancel_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string ProgressControl_Cancel_Title {
            get {
                return ResourceManager.GetString("ProgressControl_Cancel_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remaining.
        /// </summary>
        public static string ProgressControl_RemainingTime {
            get {
                return ResourceManager.GetString("ProgressControl_RemainingTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The report could not be written to {0}..
        /// </summary>
        public static string ReportFileHelper_Failed {
            get {
                return ResourceManager.GetString("ReportFileHelper_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to When the drive of its target is plugged in.
        /// </summary>
        public static string ScheduleText_Hotplug {
            get {
                return ResourceManager.GetString("ScheduleText_Hotplug", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not scheduled.
        /// </summary>
        public static string ScheduleText_None {
            get {
                return ResourceManager.GetString("ScheduleText_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}, from {1}.
        /// </summary>
        public static string ScheduleText_Planned {
            get {
                return ResourceManager.GetString("ScheduleText_Planned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last backup: {0}.
        /// </summary>
        public static string SchedulingDialog_LastBackup {
            get {
                return ResourceManager.GetString("SchedulingDialog_LastBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to none yet.
        /// </summary>
        public static string SchedulingDialog_LastBackup_Never {
            get {
                return ResourceManager.GetString("SchedulingDialog_LastBackup_Never", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} files in {1} folders selected ({2}).
        /// </summary>
        public static string StatsHelper_Selection {
            get {
                return ResourceManager.GetString("StatsHelper_Selection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backup could not be deleted..
        /// </summary>
        public static string BackupSetManageControl_DeleteBackup_Error_Text {
            get {
                return ResourceManager.GetString("BackupSetManageControl_DeleteBackup_Error_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deletion failed.
        /// </summary>
        public static string BackupSetManageControl_DeleteBackup_Error_Title {
            get {
                return ResourceManager.GetString("BackupSetManageControl_DeleteBackup_Error_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backup was deleted..
        /// </summary>
        public static string BackupSetManageControl_DeleteBackup_Success_Text {
            get {
                return ResourceManager.GetString("BackupSetManageControl_DeleteBackup_Success_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deletion successful.
        /// </summary>
        public static string BackupSetManageControl_DeleteBackup_Success_Title {
            get {
                return ResourceManager.GetString("BackupSetManageControl_DeleteBackup_Success_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to delete the selected backups? This cannot be undone..
        /// </summary>
        public static string BackupSetManageControl_DeleteExistingBackups_Msg {
            get {
                return ResourceManager.GetString("BackupSetManageControl_DeleteExistingBackups_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete backups.
        /// </summary>
        public static string BackupSetManageControl_DeleteExistingBackups_Title {
            get {
                return ResourceManager.GetString("BackupSetManageControl_DeleteExistingBackups_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select image to mount.
        /// </summary>
        public static string BrowseForFile_MountImageFile_Title {
            get {
                return ResourceManager.GetString("BrowseForFile_MountImageFile_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open backup file.
        /// </summary>
        public static string BrowseForFile_OpenFile_Title {
            get {
                return ResourceManager.GetString("BrowseForFile_OpenFile_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save backup.
        /// </summary>
        public static string Button_SaveBackup {
            get {
                return ResourceManager.GetString("Button_SaveBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start backup.
        /// </summary>
        public static string Button_StartBackup {
            get {
                return ResourceManager.GetString("Button_StartBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processor: {0}
        ///Memory: {1}
        ///Graphics: {2}.
        /// </summary>
        public static string ComputerControl_CPUInfo {
            get {
                return ResourceManager.GetString("ComputerControl_CPUInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}
        ///Started: {1}.
        /// </summary>
        public static string ComputerControl_OSInfo {
            get {
                return ResourceManager.GetString("ComputerControl_OSInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drive.
        /// </summary>
        public static string DiskImagePartition_Drive {
            get {
                return ResourceManager.GetString("DiskImagePartition_Drive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drive ({0}).
        /// </summary>
        public static string DiskImagePartition_Drive_Template {
            get {
                return ResourceManager.GetString("DiskImagePartition_Drive_Template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GPT.
        /// </summary>
        public static string DiskImagePartition_DriveType_GPT {
            get {
                return ResourceManager.GetString("DiskImagePartition_DriveType_GPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dynamic (LDM).
        /// </summary>
        public static string DiskImagePartition_DriveType_LDM {
            get {
                return ResourceManager.GetString("DiskImagePartition_DriveType_LDM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MBR.
        /// </summary>
        public static string DiskImagePartition_DriveType_MBR {
            get {
                return ResourceManager.GetString("DiskImagePartition_DriveType_MBR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Free space {0}.
        /// </summary>
        public static string DiskImagePartition_EmptySpace_Template {
            get {
                return ResourceManager.GetString("DiskImagePartition_EmptySpace_Template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Partition ({0}).
        /// </summary>
        public static string DiskImagePartition_Partition_Template {
            get {
                return ResourceManager.GetString("DiskImagePartition_Partition_Template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unallocated.
        /// </summary>
        public static string DiskImagePartition_Unallocated {
            get {
                return ResourceManager.GetString("DiskImagePartition_Unallocated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shown for information only..
        /// </summary>
        public static string DiskImagePartitionControl_OnlyAsInformation {
            get {
                return ResourceManager.GetString("DiskImagePartitionControl_OnlyAsInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The whole disk is already selected as target..
        /// </summary>
        public static string DiskImagePartitionControl_ParentAsTargetSelected {
            get {
                return ResourceManager.GetString("DiskImagePartitionControl_ParentAsTargetSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No suitable target is available..
        /// </summary>
        public static string DiskImagePartitionControl_TargetNotAvailable {
            get {
                return ResourceManager.GetString("DiskImagePartitionControl_TargetNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The whole disk is already selected as target. Volume {0} is not used..
        /// </summary>
        public static string DiskImagePartitionControl_UnusedVolume_ParentAsTargetSelected {
            get {
                return ResourceManager.GetString("DiskImagePartitionControl_UnusedVolume_ParentAsTargetSelected", resourceCulture);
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
        ///   Looks up a localized string similar to The configuration could not be loaded. #APPNAME# will now close..
        /// </summary>
        public static string Error_ConfigurationCouldNotBeLoaded_Msg {
            get {
                return ResourceManager.GetString("Error_ConfigurationCouldNotBeLoaded_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The program to schedule was not found: {0}.
        /// </summary>
        public static string Error_TaskSchedulerExecutableNotFound {
            get {
                return ResourceManager.GetString("Error_TaskSchedulerExecutableNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scheduled task could not be created:
        ///{0}.
        /// </summary>
        public static string Error_TaskSchedulerFailed {
            get {
                return ResourceManager.GetString("Error_TaskSchedulerFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scheduled task could not be created because the user does not have the right to log on as a batch job..
        /// </summary>
        public static string Error_TaskSchedulerLogonFailed {
            get {
                return ResourceManager.GetString("Error_TaskSchedulerLogonFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This version of Windows is not supported by #APPNAME#..
        /// </summary>
        public static string Error_WrongOSVersion_Msg {
            get {
                return ResourceManager.GetString("Error_WrongOSVersion_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to reset the excluded files and folders to the default?.
        /// </summary>
        public static string ExcludedFolders_Reset_Msg {
            get {
                return ResourceManager.GetString("ExcludedFolders_Reset_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset excluded files and folders.
        /// </summary>
        public static string ExcludedFolders_Reset_Title {
            get {
                return ResourceManager.GetString("ExcludedFolders_Reset_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All backups.
        /// </summary>
        public static string FileDialogs_Filter_AllBackups {
            get {
                return ResourceManager.GetString("FileDialogs_Filter_AllBackups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All files.
        /// </summary>
        public static string FileDialogs_Filter_AllFiles {
            get {
                return ResourceManager.GetString("FileDialogs_Filter_AllFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disk images.
        /// </summary>
        public static string FileDialogs_Filter_DiskImages {
            get {
                return ResourceManager.GetString("FileDialogs_Filter_DiskImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File backups.
        /// </summary>
        public static string FileDialogs_Filter_FileBackups {
            get {
                return ResourceManager.GetString("FileDialogs_Filter_FileBackups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Virtual disks.
        /// </summary>
        public static string FileDialogs_Filter_VirtualDisks {
            get {
                return ResourceManager.GetString("FileDialogs_Filter_VirtualDisks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} is already in the list..
        /// </summary>
        public static string FoldersControl_Msg_AddFile_AlreadyExists {
            get {
                return ResourceManager.GetString("FoldersControl_Msg_AddFile_AlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File already added.
        /// </summary>
        public static string FoldersControl_Msg_AddFile_AlreadyExists_Title {
            get {
                return ResourceManager.GetString("FoldersControl_Msg_AddFile_AlreadyExists_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} is on a network path. Files on network paths cannot be backed up..
        /// </summary>
        public static string FoldersControl_Msg_AddFile_NetworkPath {
            get {
                return ResourceManager.GetString("FoldersControl_Msg_AddFile_NetworkPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Network path.
        /// </summary>
        public static string FoldersControl_Msg_AddFile_NetworkPath_Title {
            get {
                return ResourceManager.GetString("FoldersControl_Msg_AddFile_NetworkPath_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The folder {0} is already in the list..
        /// </summary>
        public static string FoldersControl_Msg_AddFolder_AlreadyExists {
            get {
                return ResourceManager.GetString("FoldersControl_Msg_AddFolder_AlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder already added.
        /// </summary>
        public static string FoldersControl_Msg_AddFolder_AlreadyExists_Title {
            get {
                return ResourceManager.GetString("FoldersControl_Msg_AddFolder_AlreadyExists_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The folder {0} is on a network path. Folders on network paths cannot be backed up..
        /// </summary>
        public static string FoldersControl_Msg_AddFolder_NetworkPath {
            get {
                return ResourceManager.GetString("FoldersControl_Msg_AddFolder_NetworkPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Network path.
        /// </summary>
        public static string FoldersControl_Msg_AddFolder_NetworkPath_Title {
            get {
                return ResourceManager.GetString("FoldersControl_Msg_AddFolder_NetworkPath_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to remove the selected entry?.
        /// </summary>
        public static string FoldersControl_Remove_1Item_Msg {
            get {
                return ResourceManager.GetString("FoldersControl_Remove_1Item_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove entries.
        /// </summary>
        public static string FoldersControl_Remove_Items_Title {
            get {
                return ResourceManager.GetString("FoldersControl_Remove_Items_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to remove the {0} selected entries?.
        /// </summary>
        public static string FoldersControl_Remove_nItems_Msg {
            get {
                return ResourceManager.GetString("FoldersControl_Remove_nItems_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to reset the list to the default?.
        /// </summary>
        public static string FoldersControl_Reset_Msg {
            get {
                return ResourceManager.GetString("FoldersControl_Reset_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset list.
        /// </summary>
        public static string FoldersControl_Reset_Title {
            get {
                return ResourceManager.GetString("FoldersControl_Reset_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fortress mode.
        /// </summary>
        public static string FortressMode {
            get {
                return ResourceManager.GetString("FortressMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image format.
        /// </summary>
        public static string ImageFormat_Label {
            get {
                return ResourceManager.GetString("ImageFormat_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image type.
        /// </summary>
        public static string ImageType_Label {
            get {
                return ResourceManager.GetString("ImageType_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unexpected error occurred: {0} (0x{1:X8}).
        /// </summary>
        public static string Main_UnhandledException {
            get {
                return ResourceManager.GetString("Main_UnhandledException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} was not found..
        /// </summary>
        public static string MainWindow_FileNotFound {
            get {
                return ResourceManager.GetString("MainWindow_FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File not found.
        /// </summary>
        public static string MainWindow_FileNotFound_Title {
            get {
                return ResourceManager.GetString("MainWindow_FileNotFound_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} is no backup of #APPNAME# or can't be read..
        /// </summary>
        public static string MainWindow_ImportBackup_Failed {
            get {
                return ResourceManager.GetString("MainWindow_ImportBackup_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backup not opened.
        /// </summary>
        public static string MainWindow_ImportBackup_Failed_Title {
            get {
                return ResourceManager.GetString("MainWindow_ImportBackup_Failed_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license could not be checked because there is no connection to the internet. Please connect to the internet and start #APPNAME# again..
        /// </summary>
        public static string MainWindow_InvalidLicenseNoInternet_Text {
            get {
                return ResourceManager.GetString("MainWindow_InvalidLicenseNoInternet_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License check failed.
        /// </summary>
        public static string MainWindow_InvalidLicenseNoInternet_Title {
            get {
                return ResourceManager.GetString("MainWindow_InvalidLicenseNoInternet_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no log file yet. Logging can be switched on in the settings..
        /// </summary>
        public static string MainWindow_LogNotFound {
            get {
                return ResourceManager.GetString("MainWindow_LogNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recovery environment could not be set as the next start. Is Windows RE enabled on this computer?.
        /// </summary>
        public static string MainWindow_StartFortressMode_Failed {
            get {
                return ResourceManager.GetString("MainWindow_StartFortressMode_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The computer restarts into the Windows recovery environment, where #APPNAME# runs in #FORTRESSMODE#. Save your work first. Restart now?.
        /// </summary>
        public static string MainWindow_StartFortressMode_Msg {
            get {
                return ResourceManager.GetString("MainWindow_StartFortressMode_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a backup set to restore, validate or manage its backups..
        /// </summary>
        public static string ManageBackupsControl_Explanation {
            get {
                return ResourceManager.GetString("ManageBackupsControl_Explanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage backups.
        /// </summary>
        public static string ManageBackupsControl_Title {
            get {
                return ResourceManager.GetString("ManageBackupsControl_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compression.
        /// </summary>
        public static string ManageOneBackupControl_Compression {
            get {
                return ResourceManager.GetString("ManageOneBackupControl_Compression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Encryption.
        /// </summary>
        public static string ManageOneBackupControl_Encryption {
            get {
                return ResourceManager.GetString("ManageOneBackupControl_Encryption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access denied. The image could not be mounted..
        /// </summary>
        public static string MountImageDialog_Msg_AccessDenied {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_AccessDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancelling....
        /// </summary>
        public static string MountImageDialog_Msg_Cancelling {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_Cancelling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The imaging engine is not initialized. Please try again later..
        /// </summary>
        public static string MountImageDialog_Msg_EALNotInitialized {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_EALNotInitialized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The image file was not found..
        /// </summary>
        public static string MountImageDialog_Msg_FileNotFound {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected file is not a valid image file..
        /// </summary>
        public static string MountImageDialog_Msg_InvalidFile {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_InvalidFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not a valid file.
        /// </summary>
        public static string MountImageDialog_Msg_InvalidFile_Title {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_InvalidFile_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A read or write error occurred: {0}.
        /// </summary>
        public static string MountImageDialog_Msg_IOError {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_IOError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} could not be mounted: {1}.
        /// </summary>
        public static string MountImageDialog_Msg_MountError {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_MountError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mounting was cancelled..
        /// </summary>
        public static string MountImageDialog_Msg_MountingCancelled {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_MountingCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mounting cancelled.
        /// </summary>
        public static string MountImageDialog_Msg_MountingCancelled_Title {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_MountingCancelled_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The image {0} could not be mounted..
        /// </summary>
        public static string MountImageDialog_Msg_MountingFailed {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_MountingFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mounting failed.
        /// </summary>
        public static string MountImageDialog_Msg_MountingFailed_Title {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_MountingFailed_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The image {0} was mounted..
        /// </summary>
        public static string MountImageDialog_Msg_MountingSucceeded {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_MountingSucceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mounting successful.
        /// </summary>
        public static string MountImageDialog_Msg_MountingSucceeded_Title {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_MountingSucceeded_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mounting took too long and was stopped..
        /// </summary>
        public static string MountImageDialog_Msg_MountingTimeout {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_MountingTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select at least one volume to mount..
        /// </summary>
        public static string MountImageDialog_Msg_NoVolumeSelected {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_NoVolumeSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown volume.
        /// </summary>
        public static string MountImageDialog_Msg_UnknownVolume {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_UnknownVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} could not be mounted..
        /// </summary>
        public static string MountImageDialog_Msg_VolumeMountFailed {
            get {
                return ResourceManager.GetString("MountImageDialog_Msg_VolumeMountFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your backups are listed under Manage backups..
        /// </summary>
        public static string NotificationControl_ExistingBackups_Text {
            get {
                return ResourceManager.GetString("NotificationControl_ExistingBackups_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The right to log on as a batch job could not be granted. The scheduled task was not created..
        /// </summary>
        public static string PolicyEnablement_Failed {
            get {
                return ResourceManager.GetString("PolicyEnablement_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user does not have the right to log on as a batch job, which scheduled backups need.
        ///Do you want to grant this right and try again?.
        /// </summary>
        public static string PolicyEnablement_Prompt {
            get {
                return ResourceManager.GetString("PolicyEnablement_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The right was granted and the scheduled task was created..
        /// </summary>
        public static string PolicyEnablement_RetrySuccess {
            get {
                return ResourceManager.GetString("PolicyEnablement_RetrySuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration.
        /// </summary>
        public static string ProgressControl_Duration {
            get {
                return ResourceManager.GetString("ProgressControl_Duration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error code.
        /// </summary>
        public static string ProgressControl_ErrorCode {
            get {
                return ResourceManager.GetString("ProgressControl_ErrorCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error information.
        /// </summary>
        public static string ProgressControl_ErrorInformation {
            get {
                return ResourceManager.GetString("ProgressControl_ErrorInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Files restored.
        /// </summary>
        public static string ProgressControl_FilesRestored {
            get {
                return ResourceManager.GetString("ProgressControl_FilesRestored", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} of {1} entries{2}.
        /// </summary>
        public static string ProgressControl_NumberOfBackupEntries {
            get {
                return ResourceManager.GetString("ProgressControl_NumberOfBackupEntries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to , {0} written.
        /// </summary>
        public static string ProgressControl_RestoreBytesWritten_Template {
            get {
                return ResourceManager.GetString("ProgressControl_RestoreBytesWritten_Template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size of backup.
        /// </summary>
        public static string ProgressControl_SizeOfBackup {
            get {
                return ResourceManager.GetString("ProgressControl_SizeOfBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading speed.
        /// </summary>
        public static string ProgressControl_ThroughputReadingInBytesPerSecond {
            get {
                return ResourceManager.GetString("ProgressControl_ThroughputReadingInBytesPerSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Writing speed.
        /// </summary>
        public static string ProgressControl_ThroughputWritingInBytesPerSecond {
            get {
                return ResourceManager.GetString("ProgressControl_ThroughputWritingInBytesPerSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to remove the selected entry?.
        /// </summary>
        public static string Remove_1Item_Msg {
            get {
                return ResourceManager.GetString("Remove_1Item_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove entries.
        /// </summary>
        public static string Remove_Items_Title {
            get {
                return ResourceManager.GetString("Remove_Items_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to remove the {0} selected entries?.
        /// </summary>
        public static string Remove_nItems_Msg {
            get {
                return ResourceManager.GetString("Remove_nItems_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No reports.
        /// </summary>
        public static string ReportFileCollectionViewModel_Count_0 {
            get {
                return ResourceManager.GetString("ReportFileCollectionViewModel_Count_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 report.
        /// </summary>
        public static string ReportFileCollectionViewModel_Count_1 {
            get {
                return ResourceManager.GetString("ReportFileCollectionViewModel_Count_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} reports.
        /// </summary>
        public static string ReportFileCollectionViewModel_Count_N {
            get {
                return ResourceManager.GetString("ReportFileCollectionViewModel_Count_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created.
        /// </summary>
        public static string RestoreImagesControl_CreationTime {
            get {
                return ResourceManager.GetString("RestoreImagesControl_CreationTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Depends on.
        /// </summary>
        public static string RestoreImagesControl_DependingOn {
            get {
                return ResourceManager.GetString("RestoreImagesControl_DependingOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        public static string RestoreImagesControl_Path {
            get {
                return ResourceManager.GetString("RestoreImagesControl_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        public static string RestoreImagesControl_Size {
            get {
                return ResourceManager.GetString("RestoreImagesControl_Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The report could not be copied to the clipboard. Please try again..
        /// </summary>
        public static string RestoreInfoDialog_CopyToClipboard_Failed {
            get {
                return ResourceManager.GetString("RestoreInfoDialog_CopyToClipboard_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report.
        /// </summary>
        public static string RestoreInfoDialog_ReportOnly_Title {
            get {
                return ResourceManager.GetString("RestoreInfoDialog_ReportOnly_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to reset the selection of files and folders?.
        /// </summary>
        public static string SelectFilesForBackupControl_Reset_Msg {
            get {
                return ResourceManager.GetString("SelectFilesForBackupControl_Reset_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset selection.
        /// </summary>
        public static string SelectFilesForBackupControl_Reset_Title {
            get {
                return ResourceManager.GetString("SelectFilesForBackupControl_Reset_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backup contains no volumes that can be restored..
        /// </summary>
        public static string SelectImagesToTargetsControl_NoVolumesInBackup_Msg {
            get {
                return ResourceManager.GetString("SelectImagesToTargetsControl_NoVolumesInBackup_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No volumes in backup.
        /// </summary>
        public static string SelectImagesToTargetsControl_NoVolumesInBackup_Title {
            get {
                return ResourceManager.GetString("SelectImagesToTargetsControl_NoVolumesInBackup_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not assigned.
        /// </summary>
        public static string SelectSourceTargetControl_NotAssigned {
            get {
                return ResourceManager.GetString("SelectSourceTargetControl_NotAssigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing....
        /// </summary>
        public static string SplashScreen_Initializing {
            get {
                return ResourceManager.GetString("SplashScreen_Initializing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} backups.
        /// </summary>
        public static string StatusBarControl_BackupStats {
            get {
                return ResourceManager.GetString("StatusBarControl_BackupStats", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {1} of {0} backups selected.
        /// </summary>
        public static string StatusBarControl_BackupStats_Selected {
            get {
                return ResourceManager.GetString("StatusBarControl_BackupStats_Selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cloning disk.
        /// </summary>
        public static string StatusBarControl_Clone {
            get {
                return ResourceManager.GetString("StatusBarControl_Clone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creating file backup.
        /// </summary>
        public static string StatusBarControl_CreateBackup {
            get {
                return ResourceManager.GetString("StatusBarControl_CreateBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creating image.
        /// </summary>
        public static string StatusBarControl_CreateImage {
            get {
                return ResourceManager.GetString("StatusBarControl_CreateImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleting backup.
        /// </summary>
        public static string StatusBarControl_DeleteBackup {
            get {
                return ResourceManager.GetString("StatusBarControl_DeleteBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleting report.
        /// </summary>
        public static string StatusBarControl_DeleteReport {
            get {
                return ResourceManager.GetString("StatusBarControl_DeleteReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Importing backup.
        /// </summary>
        public static string StatusBarControl_ImportBackup {
            get {
                return ResourceManager.GetString("StatusBarControl_ImportBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restoring files.
        /// </summary>
        public static string StatusBarControl_RestoreBackup {
            get {
                return ResourceManager.GetString("StatusBarControl_RestoreBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restoring image.
        /// </summary>
        public static string StatusBarControl_RestoreImage {
            get {
                return ResourceManager.GetString("StatusBarControl_RestoreImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validating file backup.
        /// </summary>
        public static string StatusBarControl_ValidateBackup {
            get {
                return ResourceManager.GetString("StatusBarControl_ValidateBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validating image.
        /// </summary>
        public static string StatusBarControl_ValidateImage {
            get {
                return ResourceManager.GetString("StatusBarControl_ValidateImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string SummaryBackupControl_Description {
            get {
                return ResourceManager.GetString("SummaryBackupControl_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: {1} %.
        /// </summary>
        public static string TaskbarIcon_Tooltip_Template {
            get {
                return ResourceManager.GetString("TaskbarIcon_Tooltip_Template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scheduled backup of #APPNAME#.
        /// </summary>
        public static string TaskScheduler_Description {
            get {
                return ResourceManager.GetString("TaskScheduler_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trial version: {0} days left..
        /// </summary>
        public static string TrialBarControl_DaysLeft {
            get {
                return ResourceManager.GetString("TrialBarControl_DaysLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The trial period has expired. Please register #APPNAME# to go on using it..
        /// </summary>
        public static string TrialBarControl_Expired {
            get {
                return ResourceManager.GetString("TrialBarControl_Expired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No images are mounted..
        /// </summary>
        public static string UnmountImageDialog_Msg_NoImagesMounted {
            get {
                return ResourceManager.GetString("UnmountImageDialog_Msg_NoImagesMounted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nothing to unmount.
        /// </summary>
        public static string UnmountImageDialog_Msg_NoImagesMounted_Title {
            get {
                return ResourceManager.GetString("UnmountImageDialog_Msg_NoImagesMounted_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The image could not be unmounted..
        /// </summary>
        public static string UnmountImageDialog_Msg_UnmountingFailed {
            get {
                return ResourceManager.GetString("UnmountImageDialog_Msg_UnmountingFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unmounting failed.
        /// </summary>
        public static string UnmountImageDialog_Msg_UnmountingFailed_Title {
            get {
                return ResourceManager.GetString("UnmountImageDialog_Msg_UnmountingFailed_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The image was unmounted..
        /// </summary>
        public static string UnmountImageDialog_Msg_UnmountingSucceeded {
            get {
                return ResourceManager.GetString("UnmountImageDialog_Msg_UnmountingSucceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unmounting successful.
        /// </summary>
        public static string UnmountImageDialog_Msg_UnmountingSucceeded_Title {
            get {
                return ResourceManager.GetString("UnmountImageDialog_Msg_UnmountingSucceeded_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Whole drive.
        /// </summary>
        public static string UnusedVolume_Drive {
            get {
                return ResourceManager.GetString("UnusedVolume_Drive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validation.
        /// </summary>
        public static string Validation_Label {
            get {
                return ResourceManager.GetString("Validation_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full backup.
        /// </summary>
        public static string BackupStrategy_Full {
            get {
                return ResourceManager.GetString("BackupStrategy_Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incremental backup.
        /// </summary>
        public static string BackupStrategy_Incremental {
            get {
                return ResourceManager.GetString("BackupStrategy_Incremental", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Differential backup.
        /// </summary>
        public static string BackupStrategy_Differential {
            get {
                return ResourceManager.GetString("BackupStrategy_Differential", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} (this one incremental).
        /// </summary>
        public static string BackupStrategy_IncrementalOf {
            get {
                return ResourceManager.GetString("BackupStrategy_IncrementalOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep the last {0} backups.
        /// </summary>
        public static string RetentionPolicy_Text {
            get {
                return ResourceManager.GetString("RetentionPolicy_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drives.
        /// </summary>
        public static string BackupSource_Drives {
            get {
                return ResourceManager.GetString("BackupSource_Drives", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Files and folders.
        /// </summary>
        public static string BackupSource_Files {
            get {
                return ResourceManager.GetString("BackupSource_Files", resourceCulture);
            }
        }
    }
}
