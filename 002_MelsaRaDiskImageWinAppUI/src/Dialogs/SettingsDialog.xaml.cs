/*
 * Shows user settings and backup settings in a modal WPF dialog, lets the user edit them and tells
 * the caller what changed. The constructor takes two SettingsEx.Clone results of each settings
 * object passed in a SettingsParameter: one is the fixed baseline and the other is the copy being
 * edited. Window_Loaded fills the controls through LoadSettings, hides the tabs for settings that
 * were not passed, and in read-only mode then disables part of the controls. Change handlers keep
 * dependent controls in step. OK runs SaveSettings, which writes the control values into
 * NewUserSettings, NewBackupSettings and the global settings, and only then sets DialogResult. The
 * caller can then read the *Changed properties, RestartApp and the new settings.
 */
using Microsoft.Win32.TaskScheduler;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.Shared.Lib.Base.Help;
using MelsaRa.Shared.Lib.Base.Settings;
using MelsaRa.Shared.Lib.Native;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : BaseHelpWindow
    {
        /// <summary>
        /// Kept so that Window_Loaded and LoadSettings can read IsReadOnly and IsFileBackup.
        /// </summary>
        private readonly SettingsParameter SettingsParam;
        /// <summary>
        /// Baseline for the comparisons below; it stays null when the parameter carried no user
        /// settings.
        /// </summary>
        private readonly UserSettings UserSettingsOriginal;
        private readonly BackupSettings BackupSettingsOriginal;

        /// <summary>
        /// When a baseline is null, ?. yields null, and null == false is false, so settings that
        /// were not passed never count as changed. The new settings only hold the control values
        /// after SaveSettings has run, so before OK this compares two untouched clones.
        /// </summary>
        public bool HaveSettingsChanged
        {
            get
            {
                return 
                    UserSettingsOriginal?.IsIdentical(NewUserSettings) == false
                    || BackupSettingsOriginal?.IsIdentical(NewBackupSettings) == false;
            }
        }

        public bool ImageFormatChanged
        {
            get
            {
                // If both objects are missing, null != null is false, so this reports no change.
                return NewBackupSettings?.ImageFormat != BackupSettingsOriginal?.ImageFormat;
            }
        }

        public bool TargetFoldersChanged
        {
            get
            {
                // Is false when NewBackupSettings is null, because the null-conditional result is
                // not false.
                return 
                    NewBackupSettings?.TargetFolders.IsIdentical(BackupSettingsOriginal?.TargetFolders) == false;
            }
        }

        public bool TemplateChanged
        {
            get
            {
                // A change to either the template path or the template file name counts as a
                // change.
                return
                    NewBackupSettings?.TemplatePath != BackupSettingsOriginal?.TemplatePath
                    || NewBackupSettings?.TemplateFileName != BackupSettingsOriginal?.TemplateFileName;
            }
        }

        public bool AppViewModeChanged
        {
            get
            {
                return NewUserSettings?.AppViewMode != UserSettingsOriginal?.AppViewMode;
            }
        }

        /// <summary>
        /// Only SaveSettings reads this, after it has stored the selected language, so the
        /// comparison sees the new value.
        /// </summary>
        private bool LanguageChanged
        {
            get
            {
                return NewUserSettings?.Language != UserSettingsOriginal?.Language;
            }
        }

        public bool RefreshOfDrivesRequired
        {
            get
            {
                // Always reports false.
                return false;
            }
        }

        /// <summary>
        /// The edited copies; SaveSettings fills them from the controls, and they are meant to be
        /// read after the dialog closes with DialogResult true.
        /// </summary>
        public UserSettings NewUserSettings { get; set; }
        public BackupSettings NewBackupSettings { get; set; }

        /// <summary>
        /// Position i in the compression combo box stands for element i of this list, so this order
        /// has to match the box's entries and not the enum order. None is not in the list:
        /// IndexOf(None) returns -1, which LoadSettings treats as compression switched off. For
        /// example, a SelectedIndex of 2 saves Extreme.
        /// </summary>
        private List<DiskImageEAL.CompressionTypes> MapCompressionTypeToIndex = new List<DiskImageEAL.CompressionTypes>()
        {
            DiskImageEAL.CompressionTypes.Low,
            DiskImageEAL.CompressionTypes.Normal,
            DiskImageEAL.CompressionTypes.Extreme,
            DiskImageEAL.CompressionTypes.Recovery,
            DiskImageEAL.CompressionTypes.High,
            DiskImageEAL.CompressionTypes.Maximum
        };

        public SettingsDialog(SettingsParameter settingsParameter)
        {
            this.InitializeComponent();
            this.SettingsParam = settingsParameter;
            // A settings object that was not passed leaves both fields null, and LoadSettings then
            // collapses its tabs.
            if (SettingsParam.UserSettings != null)
            {
                // Two separate Clone calls, so that the edited object and the baseline are
                // distinct results and edits do not show up in the comparison basis.
                this.UserSettingsOriginal = SettingsEx.Clone(this.SettingsParam.UserSettings);
                this.NewUserSettings = SettingsEx.Clone(this.SettingsParam.UserSettings);
            }
            if (SettingsParam.BackupSettings != null)
            {
                this.BackupSettingsOriginal = SettingsEx.Clone(this.SettingsParam.BackupSettings);
                this.NewBackupSettings = SettingsEx.Clone(this.SettingsParam.BackupSettings);
            }

            WindowEx.CenterWindow(this);
        }

        /// <summary>
        /// Copies the settings into the controls; the tabs of settings that were not given stay
        /// hidden.
        /// </summary>
        private void LoadSettings()
        {
            if (this.NewUserSettings != null)
            {
                // The language entries must exist before LanguageCode is set, because its setter
                // selects by position.
                this.InitLanguages();
                this.LanguageCode = this.NewUserSettings.Language;
                // Entries are added in Enum.GetValues order; UpdateAppViewMode later casts the
                // selected position back to the enum.
                foreach (SettingsBase.AppViewModeEnum viewMode in Enum.GetValues<SettingsBase.AppViewModeEnum>())
                {
                    this.Settings_AppViewMode.Items.Add(viewMode);
                }
                this.Settings_AppViewMode.SelectedItem = this.NewUserSettings.AppViewMode;
                // Fortress mode always logs, so the switch shows on and cannot be changed there.
                this.Settings_AppLogEnabled.IsChecked = SharedConfig.GlobalSettings.LogEnabled || SharedConfig.IsFortressMode;
                this.Settings_AppLogEnabled.IsEnabled = !SharedConfig.IsFortressMode;
                // Runs only when user settings are present; otherwise IsAdvancedSettingsEnabled
                // stays false and SaveAdvancedSettings does nothing.
                this.InitAdvancedSettings();
            }
            else
            {
                this.Settings_Tab_General.Visibility = Visibility.Collapsed;
                this.Settings_Tab_Log.Visibility = Visibility.Collapsed;
            }

            if (this.NewBackupSettings != null)
            {
                // A strategy that matches none of the three radios leaves all of them unchecked,
                // and SelectedBackupStrategy then reads Full.
                this.Settings_BackupStrategy_Full.IsChecked = this.NewBackupSettings.BackupStrategy == BackupStrategy.Full;
                this.Settings_BackupStrategy_Incremental.IsChecked = this.NewBackupSettings.BackupStrategy == BackupStrategy.Incremental;
                this.Settings_BackupStrategy_Differential.IsChecked = this.NewBackupSettings.BackupStrategy == BackupStrategy.Differential;
                this.Settings_ValidateBackups.IsChecked = this.NewBackupSettings.ValidateBackups;
                this.Settings_SkipValidationForRecoveryPartitions.IsChecked = this.NewBackupSettings.SkipValidationForRecoveryPartitions;
                this.Settings_ImageType_UsedSectors.IsChecked = this.NewBackupSettings.ImageType == DiskImageEAL.ImageTypes.UsedSectorsOnly;
                this.Settings_ImageType_Forensic.IsChecked = this.NewBackupSettings.ImageType == DiskImageEAL.ImageTypes.ForensicShadowy;
                this.Settings_ImageType_DirectForensic.IsChecked = this.NewBackupSettings.ImageType == DiskImageEAL.ImageTypes.ForensicDirect;
                this.Settings_ImageFormat_DiskImage.IsChecked = this.NewBackupSettings.ImageFormat == DiskImageEAL.ImageFormat.DiskImage;
                this.Settings_ImageFormat_VHD.IsChecked = this.NewBackupSettings.ImageFormat == DiskImageEAL.ImageFormat.VHD;
                this.Settings_ImageFormat_VHDX.IsChecked = this.NewBackupSettings.ImageFormat == DiskImageEAL.ImageFormat.VHDX;
                // Both Init methods add the 1 to 100 entries to their combo boxes before they
                // select an index.
                this.InitExecutionPolicy(this.NewBackupSettings.ExecutionPolicy);
                this.InitRetentionPolicy(this.NewBackupSettings.RetentionPolicy);

                // No compression keeps the list on Normal for when it is switched on again.
                int compressionIndex = this.MapCompressionTypeToIndex.IndexOf(this.NewBackupSettings.Compression);
                // Example: stored Compression None gives an index of -1, so the checkbox is
                // cleared and the box shows position 1 (Normal).
                this.CompressionType_Enabled.IsChecked = compressionIndex >= 0;
                this.CompressionTypeComboBox.SelectedIndex = compressionIndex >= 0 ? compressionIndex : this.MapCompressionTypeToIndex.IndexOf(DiskImageEAL.CompressionTypes.Normal);

                // The lists are copied into the controls, and Update then makes each control show
                // them.
                this.Settings_TargetFolders_FolderControl.TargetPathList.Copy(this.NewBackupSettings.TargetFolders);
                this.Settings_TargetFolders_FolderControl.Update();
                this.Settings_ExcludedFolders.FileFolderList.Copy(this.NewBackupSettings.ExcludedFileObjects);
                this.Settings_ExcludedFolders.Update();
                this.Settings_FileNameTemplateControl.TemplatePath = this.NewBackupSettings.TemplatePath;
                this.Settings_FileNameTemplateControl.TemplateFileName = this.NewBackupSettings.TemplateFileName;
                this.Settings_ReportEnabled.IsChecked = this.NewBackupSettings.ReportEnabled;

                // The order matters. UpdateCompression enables or disables compression by image
                // format. UpdateBackupTechnology forces UsedSectors for VHD or VHDX, which
                // overrides the image type loaded above. UpdateCompressionType runs last, so the
                // panel's enabled state follows the checkbox and the info text shows the selected
                // entry.
                this.UpdateCompression();
                this.UpdateBackupTechnology();
                this.UpdateCompressionType();

                // A file backup has no image type, format or compression of its own.
                if (this.SettingsParam.IsFileBackup)
                {
                    this.Settings_Tab_ImageType.Visibility = Visibility.Collapsed;
                    this.Settings_Tab_ImageFormat.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // Collapses every backup-related tab; the advanced tab depends only on the
                // user-settings branch.
                foreach (TabItem tab in new[] { Settings_Tab_BackupStrategy, Settings_Tab_ExecutionPolicy, Settings_Tab_RetentionPolicy, Settings_Tab_ImageType,
                             Settings_Tab_CompressionType, Settings_Tab_ImageFormat, Settings_Tab_Validation, Settings_Tab_Report, Settings_Tab_TargetFolders,
                             Settings_Tab_FileNameTemplate, Settings_Tab_ExcludedFilesAndFolders })
                {
                    tab.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Disables only the image type and image format radios and the excluded-folder and
        /// target-folder controls, then shows the read-only notice.
        /// </summary>
        private void SetControlsToReadOnly()
        {
            this.Settings_ImageType_UsedSectors.IsEnabled = false;
            this.Settings_ImageType_Forensic.IsEnabled = false;
            this.Settings_ImageType_DirectForensic.IsEnabled = false;
            this.Settings_ImageFormat_DiskImage.IsEnabled = false;
            this.Settings_ImageFormat_VHD.IsEnabled = false;
            this.Settings_ImageFormat_VHDX.IsEnabled = false;
            this.Settings_ExcludedFolders.IsEnabled = false;

            this.Settings_TargetFolders_FolderControl.IsEnabled = false;

            this.SettingsDialog_ReadOnlyMode.Visibility = Visibility.Visible;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // SaveSettings runs before DialogResult is set, so the new settings and RestartApp are
            // final when ShowDialog returns true.
            this.SaveSettings();
            this.DialogResult = true;
            this.Close();
        }

        private BackupStrategy SelectedBackupStrategy
        {
            get
            {
                if (Settings_BackupStrategy_Full.IsChecked == true)
                {
                    return BackupStrategy.Full;
                }
                else if (Settings_BackupStrategy_Incremental.IsChecked == true)
                {
                    return BackupStrategy.Incremental;
                }
                else if (Settings_BackupStrategy_Differential.IsChecked == true)
                {
                    return BackupStrategy.Differential;
                }

                // Falls back to Full when none of the radios is checked.
                return BackupStrategy.Full;
            }
        }

        private void SaveSettings()
        {
            if (this.NewUserSettings != null)
            {
                // Stored before LanguageChanged is read, because that property compares
                // NewUserSettings with the baseline.
                this.NewUserSettings.Language = this.LanguageCode;
                this.RestartApp |= LanguageChanged;
                // In fortress mode the global log flag is left alone; LoadSettings showed the
                // checkbox as on and disabled.
                if (!SharedConfig.IsFortressMode)
                {
                    SharedConfig.GlobalSettings.LogEnabled = Settings_AppLogEnabled.IsChecked == true;
                }

                this.UpdateAppViewMode();
                this.SaveAdvancedSettings();
            }

            if (this.NewBackupSettings != null)
            {
                this.NewBackupSettings.BackupStrategy = this.SelectedBackupStrategy;
                this.NewBackupSettings.ValidateBackups = this.Settings_ValidateBackups.IsChecked == true;
                this.NewBackupSettings.SkipValidationForRecoveryPartitions = this.Settings_SkipValidationForRecoveryPartitions.IsChecked == true;
                // If no image type radio is checked, the previous ImageType is kept; the format
                // block below works the same way.
                if (this.Settings_ImageType_UsedSectors.IsChecked == true)
                {
                    this.NewBackupSettings.ImageType = DiskImageEAL.ImageTypes.UsedSectorsOnly;
                }
                else if (this.Settings_ImageType_Forensic.IsChecked == true)
                {
                    this.NewBackupSettings.ImageType = DiskImageEAL.ImageTypes.ForensicShadowy;
                }
                else if (this.Settings_ImageType_DirectForensic.IsChecked == true)
                {
                    this.NewBackupSettings.ImageType = DiskImageEAL.ImageTypes.ForensicDirect;
                }

                if (this.Settings_ImageFormat_DiskImage.IsChecked == true)
                {
                    this.NewBackupSettings.ImageFormat = DiskImageEAL.ImageFormat.DiskImage;
                }
                else if (this.Settings_ImageFormat_VHD.IsChecked == true)
                {
                    this.NewBackupSettings.ImageFormat = DiskImageEAL.ImageFormat.VHD;
                }
                else if (this.Settings_ImageFormat_VHDX.IsChecked == true)
                {
                    this.NewBackupSettings.ImageFormat = DiskImageEAL.ImageFormat.VHDX;
                }

                this.NewBackupSettings.ExecutionPolicy.FullEveryNIncrementalEnabled = this.ExecutionPolicy_IncrementalBackup.IsChecked == true;
                // Positions are zero-based and the values start at 1: index 4 stores 5, and an
                // index of -1 (no selection) would store 0.
                this.NewBackupSettings.ExecutionPolicy.FullEveryNIncrementalCount = this.ExecutionPolicy_IncrementalBackup_ComboBox.SelectedIndex + 1;

                this.NewBackupSettings.RetentionPolicy.Enabled = this.RetentionPolicy_NumberOfBackups.IsChecked == true;
                this.NewBackupSettings.RetentionPolicy.MaxBackupsToRetain = this.RetentionPolicy_NumberOfBackups_ComboBox.SelectedIndex + 1;

                // This is the reverse of the mapping in LoadSettings: a cleared checkbox or no
                // selection stores None.
                if (this.CompressionType_Enabled.IsChecked == true && this.CompressionTypeComboBox.SelectedIndex >= 0)
                {
                    this.NewBackupSettings.Compression = this.MapCompressionTypeToIndex[CompressionTypeComboBox.SelectedIndex];
                }
                else
                {
                    this.NewBackupSettings.Compression = DiskImageEAL.CompressionTypes.None;
                }

                // Copied only when the control reports a change, and taken from
                // ChangedTargetPathList rather than the TargetPathList that LoadSettings filled.
                if (Settings_TargetFolders_FolderControl.HasChanged)
                {
                    this.NewBackupSettings.TargetFolders.Copy(Settings_TargetFolders_FolderControl.ChangedTargetPathList);
                }
                if (Settings_ExcludedFolders.HasChanged)
                {
                    this.NewBackupSettings.ExcludedFileObjects.Copy(Settings_ExcludedFolders.FileFolderList);
                }
                this.NewBackupSettings.TemplatePath = Settings_FileNameTemplateControl.TemplatePath;
                this.NewBackupSettings.TemplateFileName = Settings_FileNameTemplateControl.TemplateFileName;
                this.NewBackupSettings.ReportEnabled = Settings_ReportEnabled.IsChecked == true;
            }
        }

        private void UpdateAppViewMode()
        {
            if (this.NewUserSettings != null)
            {
                // Casts the list position to the enum, so each value's position in the list filled
                // by LoadSettings has to equal its numeric value.
                this.NewUserSettings.AppViewMode = (SettingsBase.AppViewModeEnum)this.Settings_AppViewMode.SelectedIndex;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The read-only step comes after loading. Otherwise UpdateBackupTechnology, which runs
            // inside LoadSettings, would enable the image type radios again.
            this.LoadSettings();
            if (this.SettingsParam.IsReadOnly)
            {
                SetControlsToReadOnly();
            }
        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void UpdateCompressionType()
        {
            if (this.CompressionTypeComboBox.SelectedItem != null)
            {
                // The selected entry's Tag holds the description shown here, so the cast and
                // ToString need each entry to be a ComboBoxItem with a Tag.
                this.Settings_CompressionType_Info.Text = ((ComboBoxItem)this.CompressionTypeComboBox.SelectedItem).Tag.ToString();
            }
            // The panel follows the checkbox; all three compression handlers route here.
            this.CompressionType_Panel.IsEnabled = this.CompressionType_Enabled.IsChecked == true;
        }

        private void CompressionTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCompressionType();
        }

        private void CompressionType_Enabled_CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            UpdateCompressionType();
        }

        private void ExecutionPolicy_FullBackup_CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            UpdateExecutionPolicy();
        }

        private void ExecutionPolicy_IncrementalBackup_CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            UpdateExecutionPolicy();
        }

        private void UpdateExecutionPolicy()
        {
            // The label and the count box are usable only while the "full every N incremental"
            // checkbox is checked.
            this.ExecutionPolicy_IncrementalBackup_ComboBox_Label.IsEnabled = this.ExecutionPolicy_IncrementalBackup_ComboBox.IsEnabled = this.ExecutionPolicy_IncrementalBackup.IsChecked == true;
        }

        private void InitExecutionPolicy(DiskImage.Shared.Configuration.Settings.ExecutionPolicy executionPolicy)
        {
            // The entries are the values 1 to 100, so value = index + 1.
            for (int i = 0; i < 100; i++) { this.ExecutionPolicy_IncrementalBackup_ComboBox.Items.Add(i + 1); }
            this.ExecutionPolicy_IncrementalBackup.IsChecked = executionPolicy.FullEveryNIncrementalEnabled;
            // Example: a count of 7 selects index 6; a count of 0 or 1 selects index 0, which
            // shows 1.
            this.ExecutionPolicy_IncrementalBackup_ComboBox.SelectedIndex = executionPolicy.FullEveryNIncrementalCount > 1 ? executionPolicy.FullEveryNIncrementalCount - 1 : 0;
            this.UpdateExecutionPolicy();
        }

        private void InitLanguages()
        {
            // The default entry comes first with an empty Tag, so culture i from
            // SharedGlobals.Localizations lands at position i + 1, which the LanguageCode setter
            // relies on.
            ComboBoxItem item = new ComboBoxItem { Content = MelsaRa.Shared.Lib.UI.Properties.Resources.LanguageUsed_Default, Tag = String.Empty };
            this.Settings_Language.Items.Add(item);
            foreach (string cultureCode in SharedGlobals.Localizations)
            {
                string languageName = SettingsBase.GetCultureName(cultureCode);
                item = new ComboBoxItem { Content = CapitalizeFirstLetter(languageName), Tag = cultureCode };
                this.Settings_Language.Items.Add(item);
            }
        }

        /// <summary>
        /// Uppercases only the first character with the current culture, so "français" becomes
        /// "Français"; null or empty input is returned unchanged.
        /// </summary>
        static string CapitalizeFirstLetter(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            return char.ToUpper(input[0]) + input.Substring(1);
        }

        private string LanguageCode
        {
            get
            {
                // Returns an empty string both when nothing is selected and when the default entry
                // is selected.
                return (this.Settings_Language.SelectedItem as ComboBoxItem)?.Tag as string ?? string.Empty;
            }
            set
            {
                // An unknown or empty code gives IndexOf -1, and -1 + 1 = 0 selects the default
                // entry. With Localizations ["de","fr"], "fr" selects position 2.
                this.Settings_Language.SelectedIndex = SharedGlobals.Localizations.IndexOf(value) + 1;
            }
        }

        private void Settings_ImageFormat_DiskImage_Click(object sender, RoutedEventArgs e)
        {
            // All three format radios share the same pair of updates, which recomputes compression
            // and image-type availability.
            this.UpdateCompression();
            this.UpdateBackupTechnology();
        }

        private void Settings_ImageFormat_VHD_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateCompression();
            this.UpdateBackupTechnology();
        }

        private void Settings_ImageFormat_VHDX_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateCompression();
            this.UpdateBackupTechnology();
        }

        private void UpdateCompression()
        {
            // When no format radio is checked, neither branch runs and the controls keep their
            // state.
            if (this.Settings_ImageFormat_DiskImage.IsChecked == true)
            {
                this.NoCompressionForVHD_Hint.Visibility = Visibility.Collapsed;
                this.CompressionType_Enabled.IsEnabled = true;
                this.CompressionType_Panel.IsEnabled = true;
            }
            else if (this.Settings_ImageFormat_VHD.IsChecked == true || this.Settings_ImageFormat_VHDX.IsChecked == true)
            {
                // For VHD or VHDX, compression is disabled and the hint is shown; the checkbox
                // value itself is not changed here.
                this.NoCompressionForVHD_Hint.Visibility = Visibility.Visible;
                this.CompressionType_Enabled.IsEnabled = false;
                this.CompressionType_Panel.IsEnabled = false;
            }
        }

        private void UpdateBackupTechnology()
        {
            if (this.Settings_ImageFormat_DiskImage.IsChecked == true)
            {
                this.NoBackupTechnologyForVHD_Hint.Visibility = Visibility.Collapsed;
                this.Settings_ImageType_Forensic.IsEnabled = true;
                this.Settings_ImageType_Forensic_Info.IsEnabled = true;
                // Direct forensic is offered only in fortress mode; otherwise it is disabled and
                // its hint is shown.
                if (SharedConfig.IsFortressMode)
                {
                    this.DirectForensic_Hint.Visibility = Visibility.Collapsed;
                    this.Settings_ImageType_DirectForensic.IsEnabled = true;
                    this.Settings_ImageType_DirectForensic_Info.IsEnabled = true;
                }
                else
                {
                    this.DirectForensic_Hint.Visibility = Visibility.Visible;
                    this.Settings_ImageType_DirectForensic.IsEnabled = false;
                    this.Settings_ImageType_DirectForensic_Info.IsEnabled = false;
                }
            }
            else if (this.Settings_ImageFormat_VHD.IsChecked == true || this.Settings_ImageFormat_VHDX.IsChecked == true)
            {
                this.NoBackupTechnologyForVHD_Hint.Visibility = Visibility.Visible;
                this.DirectForensic_Hint.Visibility = Visibility.Collapsed;
                // Forces used-sectors imaging, because both forensic types are disabled for VHD
                // and VHDX.
                this.Settings_ImageType_UsedSectors.IsChecked = true;
                this.Settings_ImageType_Forensic.IsEnabled = false;
                this.Settings_ImageType_Forensic_Info.IsEnabled = false;
                this.Settings_ImageType_DirectForensic.IsEnabled = false;
                this.Settings_ImageType_DirectForensic_Info.IsEnabled = false;
            }

        }
        private void RetentionPolicy_NumberOfBackups_CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateRetentionPolicy();
        }

        private void Settings_BackupStrategy_Changed(object sender, RoutedEventArgs e)
        {
            // Changing the strategy recomputes the retention controls, because retention depends
            // on whether Incremental is chosen.
            this.UpdateRetentionPolicy();
        }

        private void InitRetentionPolicy(RetentionPolicy retentionPolicy)
        {
            for (int i = 0; i < 100; i++) { this.RetentionPolicy_NumberOfBackups_ComboBox.Items.Add(i + 1); }
            this.RetentionPolicy_NumberOfBackups.IsChecked = retentionPolicy.Enabled;
            // Same mapping as the execution policy: MaxBackupsToRetain 10 selects index 9, and
            // values of 1 or less select index 0.
            this.RetentionPolicy_NumberOfBackups_ComboBox.SelectedIndex = retentionPolicy.MaxBackupsToRetain > 1 ? retentionPolicy.MaxBackupsToRetain - 1 : 0;
            this.UpdateRetentionPolicy();
        }

        private void UpdateRetentionPolicy()
        {
            // Retention is switched off for Incremental, and the hint explains why.
            this.RetentionPolicy_Panel.IsEnabled = this.SelectedBackupStrategy != BackupStrategy.Incremental;
            this.RetentionPolicyNotForIncremental_Hint.Visibility = this.SelectedBackupStrategy == BackupStrategy.Incremental ? Visibility.Visible : Visibility.Collapsed;
            // The count box and its label follow the retention checkbox, even while the whole
            // panel is disabled.
            this.RetentionPolicy_NumberOfBackups_ComboBox_Label.IsEnabled = this.RetentionPolicy_NumberOfBackups_ComboBox.IsEnabled = this.RetentionPolicy_NumberOfBackups.IsChecked == true;
        }

        /// <summary>
        /// Read by the caller after the dialog closes. SaveSettings only ever sets it to true and
        /// never back to false.
        /// </summary>
        public bool RestartApp { get; set; }

        #region Advanced settings

        /// <summary>
        /// Stays false unless InitAdvancedSettings found Shift held down, and then both loading and
        /// saving skip the advanced controls.
        /// </summary>
        private bool IsAdvancedSettingsEnabled = false;

        /// <summary>
        /// Initializes the advanced settings tab.
        /// The tab is hidden unless the shift key is pressed during initialization.
        /// </summary>
        private void InitAdvancedSettings()
        {
            // The Shift state is read once, while the dialog is loading.
            this.IsAdvancedSettingsEnabled = NativeMethods.IsShiftKeyPressed;
            this.Settings_Tab_Advanced.Visibility = this.IsAdvancedSettingsEnabled ? Visibility.Visible : Visibility.Collapsed;
            this.Settings_Tab_Advanced.IsEnabled = this.IsAdvancedSettingsEnabled;
            this.LoadAdvancedSettings();
        }

        /// <summary>
        /// Copies the values from the global settings into the ui controls.
        /// </summary>
        private void LoadAdvancedSettings()
        {
            if (this.IsAdvancedSettingsEnabled)
            {
                // Fortress mode always logs the engine, so the checkbox shows as on and cannot be
                // changed, matching the app log switch.
                this.Settings_EngineLogEnabled.IsChecked = SharedConfig.GlobalSettings.LogEngineEnabled || SharedConfig.IsFortressMode;
                this.Settings_EngineLogEnabled.IsEnabled = !SharedConfig.IsFortressMode;
                this.Settings_ReloadBackupFiles.IsChecked = SharedConfig.GlobalSettings.ReloadBackupFiles;
                this.Settings_ResetUserSettings.IsChecked = SharedConfig.GlobalSettings.ResetUserSettings;
            }
        }

        /// <summary>
        /// Copies the values from the ui controls into the global settings.
        /// </summary>
        private void SaveAdvancedSettings()
        {
            if (this.IsAdvancedSettingsEnabled)
            {
                // Writes the flag and asks for a restart only when the checkbox differs from the
                // stored value and fortress mode is off.
                if ((this.Settings_EngineLogEnabled.IsChecked == true) != SharedConfig.GlobalSettings.LogEngineEnabled && !SharedConfig.IsFortressMode)
                {
                    SharedConfig.GlobalSettings.LogEngineEnabled = this.Settings_EngineLogEnabled.IsChecked == true;
                    this.RestartApp = true;
                }

                SharedConfig.GlobalSettings.ReloadBackupFiles = this.Settings_ReloadBackupFiles.IsChecked == true;
                SharedConfig.GlobalSettings.ResetUserSettings = this.Settings_ResetUserSettings.IsChecked == true;
                // Either flag being set requests a restart, even if it was already set before the
                // dialog opened.
                this.RestartApp |= SharedConfig.GlobalSettings.ReloadBackupFiles;
                this.RestartApp |= SharedConfig.GlobalSettings.ResetUserSettings;
                // The static flag is set right before Save(false) writes the global settings.
                GlobalSettings.SaveAdvancedSettings = true;
                SharedConfig.GlobalSettings.Save(false);
            }
        }

        #endregion Advanced settings

        #region Settings Parameter Class
        /// <summary>
        /// Helper class to submit parameters for the settings dialog.
        /// </summary>
        public class SettingsParameter
        {
            /// <summary>
            /// The user settings.
            /// </summary>
            public UserSettings UserSettings { get; set; }

            /// <summary>
            /// The backup settings.
            /// </summary>
            public BackupSettings BackupSettings { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the settings are readonly.
            /// </summary>
            public bool IsReadOnly { get; set; }

            /// <summary>
            /// Gets or sets a value indicating wether the settings are for a file based backup.
            /// </summary>
            public bool IsFileBackup { get; set; }
        }

        #endregion Settings Parameter Class
    }
}
