using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.WinApp.UI.Backup.Controls;
using System.Linq;
using System.Windows;

namespace MelsaRa.DiskImage.WinApp.UI.Backup;

using Texts = MelsaRa.DiskImage.Resources.Properties.Resources;

/// <summary>
/// The last page before a backup runs: what the set backs up, its name and comments, the file the
/// backup goes to, its schedule, and whether it runs now or is only saved.
/// </summary>
public partial class SummaryBackupControl : BaseControl
{
    private BackupSet BackupSet;
    private BackupFile NewBackupFile;
    /// <summary>
    /// Set when the schedule was changed here; its task is written when the page is left with Finish.
    /// </summary>
    private bool ScheduleChanged;

    /// <summary>
    /// Set by the wizard each time it opens this page.
    /// </summary>
    public Action<string> SetFinishTextCallback { get; set; }

    public SummaryBackupControl()
    {
        InitializeComponent();
        SelectTargetFileControl.UpdateButtonsCallback = () => UpdateButtonsCallback?.Invoke();
    }

    public override bool IsFinishVisible() => true;

    public override bool IsNextEnabled() => SelectTargetFileControl.IsValid;

    /// <summary>
    /// Shows the set and its next backup file. A set without a schedule runs now, since saving it
    /// alone would make no backup.
    /// </summary>
    public void Update(BackupSet backupSet, BackupFile newBackupFile)
    {
        BackupSet = backupSet;
        NewBackupFile = newBackupFile;
        ScheduleChanged = false;
        if (backupSet.Schedule == null || backupSet.Schedule.Recurrence == MelsaRa.DiskImage.Shared.Logic.Scheduling.Schedule.RecurrencePattern.None)
            backupSet.RunImmediately = true;

        DescriptionTextBox.Text = backupSet.Description;
        CommentsTextBox.Text = backupSet.Comments ?? string.Empty;
        SourceLabel.Text = BackupSetViewModel.MapBackupSourceLabel(backupSet);
        SourceText.Text = BackupSetViewModel.MapBackupSourceText(backupSet);
        StrategyText.Text = $"{Texts.BackupAndRestoreProgressControl_BackupStrategy}: {BackupSetViewModel.GetBackupStrategyDisplayText(backupSet.BackupSettings.BackupStrategy, false)}";
        bool isImage = backupSet.BackupScope != BackupScope.Files;
        ulong requiredSpace = isImage
            ? backupSet.SelectedDrivesAndPartitions?.Aggregate(0UL, (size, p) => size + (p.UsedSpaceSize ?? 0)) ?? 0
            : (ulong)MelsaRa.DiskImage.Shared.Configuration.SharedGlobals.DiskImageControl.DiskImageFileObjectList.Where(p => p.Selected == true).Sum(p => p.FilesLength ?? 0);
        SelectTargetFileControl.Init(isImage, backupSet.BackupSettings.ImageFormat, newBackupFile.Filename, requiredSpace);
        UpdateSchedule();
    }

    /// <summary>
    /// Writes the page's values into the set and its new backup file; a schedule changed here is
    /// written as the set's task.
    /// </summary>
    public void UpdateBackupSetAndBackupFile()
    {
        if (BackupSet == null)
            return;
        BackupSet.Description = DescriptionTextBox.Text.Trim();
        BackupSet.Comments = CommentsTextBox.Text;
        NewBackupFile.Description = BackupSet.Description;
        NewBackupFile.Comments = BackupSet.Comments;
        NewBackupFile.Filename = SelectTargetFileControl.Path;
        if (ScheduleChanged)
        {
            ScheduleChanged = false;
            ScheduleWriteTaskHelper.TryWriteTask(BackupSet.Schedule, App.RunInBackground, nameof(SummaryBackupControl), BackupSet.ID);
        }
    }

    private void UpdateSchedule()
    {
        ScheduleText.Text = BackupSetViewModel.GetScheduleText(BackupSet.Schedule);
        RunImmediatelyCheckBox.IsChecked = BackupSet.RunImmediately;
        UpdateButtonsCallback?.Invoke();
    }

    private void ScheduleButton_Click(object sender, RoutedEventArgs e)
    {
        if (SchedulingHelper.ShowScheduleDialog(BackupSet, true))
        {
            ScheduleChanged = true;
            UpdateSchedule();
        }
    }

    private void RunImmediatelyCheckBox_Click(object sender, RoutedEventArgs e)
    {
        BackupSet.RunImmediately = RunImmediatelyCheckBox.IsChecked == true;
        SetFinishTextCallback?.Invoke(BackupSet.RunImmediately ? Texts.Button_StartBackup : Texts.Button_SaveBackup);
        UpdateButtonsCallback?.Invoke();
    }
}
