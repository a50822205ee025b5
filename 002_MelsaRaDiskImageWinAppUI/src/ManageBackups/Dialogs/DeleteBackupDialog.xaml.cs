using System.Windows;
using MelsaRa.Shared.Lib.UI.Support;
using static MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.WinApp.UI.ManageBackups.Dialogs;

/// <summary>
/// Asks what goes with the selected items: the backup files, the reports, the scheduled task (only
/// offered when there is one). The given request sets the first choice; WhatShallBeDeleted holds the
/// answer after OK.
/// </summary>
public partial class DeleteBackupDialog : Window
{
    public DeletionRequest WhatShallBeDeleted { get; private set; }

    public DeleteBackupDialog(int selectedCount, DeletionRequest deletionRequest)
    {
        InitializeComponent();
        Owner = Application.Current?.MainWindow is { IsVisible: true } owner ? owner : null;
        this.CenterWindow();

        QuestionText.Text = string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.DeleteBackupDialog_Question, selectedCount);
        DeleteBackupsCheckBox.IsChecked = deletionRequest.DeleteBackups;
        DeleteReportsCheckBox.IsChecked = deletionRequest.DeleteReports;
        DeleteTaskCheckBox.IsChecked = deletionRequest.DeleteTask;
        DeleteTaskCheckBox.Visibility = deletionRequest.HasScheduledTask ? Visibility.Visible : Visibility.Collapsed;
        WhatShallBeDeleted = new DeletionRequest { HasScheduledTask = deletionRequest.HasScheduledTask };
        CheckBox_Click(this, null);
    }

    private void CheckBox_Click(object sender, RoutedEventArgs e)
    {
        WhatShallBeDeleted.DeleteBackups = DeleteBackupsCheckBox.IsChecked == true;
        WhatShallBeDeleted.DeleteReports = DeleteReportsCheckBox.IsChecked == true;
        WhatShallBeDeleted.DeleteTask = WhatShallBeDeleted.HasScheduledTask && DeleteTaskCheckBox.IsChecked == true;
        OKButton.IsEnabled = WhatShallBeDeleted.AnythingToDelete;
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
