using System.Windows.Controls;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls.SchedulingControl;

using Texts = MelsaRa.DiskImage.Resources.Properties.Resources;

/// <summary>
/// The strategy of one weekday of a weekly schedule: no backup (null), the set's own strategy, or a
/// fixed one.
/// </summary>
public class BackupStrategyControl : ComboBox
{
    private static readonly ScheduledBackupStrategy?[] Strategies =
        [null, ScheduledBackupStrategy.UsePredefined, ScheduledBackupStrategy.Full, ScheduledBackupStrategy.Incremental, ScheduledBackupStrategy.Differential];

    private bool _updating;

    public Action BackupStrategyChangedCallback { get; set; }

    public BackupStrategyControl()
    {
        MinWidth = 140;
        Items.Add(Texts.BackupStrategyControl_NoBackup);
        Items.Add(Texts.BackupStrategyControl_UsePredefined);
        Items.Add(Texts.BackupStrategy_Full);
        Items.Add(Texts.BackupStrategy_Incremental);
        Items.Add(Texts.BackupStrategy_Differential);
        SelectedIndex = 0;
    }

    public ScheduledBackupStrategy? BackupStrategy
    {
        get => SelectedIndex > 0 ? Strategies[SelectedIndex] : null;
        set
        {
            _updating = true;
            SelectedIndex = Array.IndexOf(Strategies, value);
            _updating = false;
        }
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        // Kept from bubbling: a parent listening for ComboBox selection changes would take it for
        // its own.
        e.Handled = true;
        if (!_updating)
            BackupStrategyChangedCallback?.Invoke();
    }
}
