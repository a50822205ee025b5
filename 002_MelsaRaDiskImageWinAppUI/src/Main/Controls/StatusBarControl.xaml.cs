using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.WinApp.UI.Main.Controls;

/// <summary>
/// The main window's status line: the running action with its progress, and the count of the
/// listed backups.
/// </summary>
public partial class StatusBarControl : UserControl
{
    public StatusBarControl()
    {
        InitializeComponent();
    }

    public void UpdateBackupStats(int count, int? selectedCount)
    {
        StatsText.Text = selectedCount.HasValue
            ? string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.StatusBarControl_BackupStats_Selected, count, selectedCount.Value)
            : string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.StatusBarControl_BackupStats, count);
    }

    /// <summary>The count texts of a list (e.g. "3 backups"), the selected one first when given.</summary>
    public void UpdateBackupStats(string displayCount, string? displaySelectedCount)
    {
        StatsText.Text = displaySelectedCount != null ? $"{displaySelectedCount} / {displayCount}" : displayCount;
    }

    public void UpdateStatus(ActionStatus actionStatus)
    {
        StatusText.Text = actionStatus.IsShowStats ? string.Empty : actionStatus.Text;
        Progress.Value = actionStatus.GlobalProgress;
        Progress.Visibility = actionStatus.GlobalProgress > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    public void ResetStatus()
    {
        StatusText.Text = string.Empty;
        Progress.Value = 0;
        Progress.Visibility = Visibility.Collapsed;
    }
}
