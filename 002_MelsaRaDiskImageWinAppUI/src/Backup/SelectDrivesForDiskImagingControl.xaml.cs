/*
 * Wizard page for choosing partitions to image from the shared global partition list, leaving out
 * optical drives and RAM disks. Init clears earlier selections, hooks the partition control and
 * builds its view model. Next is enabled only while some partition is selected.
 */
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using System.Linq;
using System.Windows;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Backup;

/// <summary>
/// Interaction logic for SelectDrivesForImagingControl.xaml
/// </summary>
public partial class SelectDrivesForImagingControl : BaseControl
{
    public override bool IsNextEnabled() => SharedGlobals.DiskImageControl.DiskImagePartitionList.AnySelected;

        
    public override bool IsPreviousCancel() => true;

    public void Init()
    {
        SharedGlobals.DiskImageControl.DiskImagePartitionList.UnselectAll();
        this.DiskImagePartitionControl.UpdateButtonsCallback = this.UpdateButtonsCallback;
        this.DiskImagePartitionControl.RefreshDrivesCallback = this.RefreshDrivesCallback;
        this.UpdateDiskImagePartitionControl();
    }

    public SelectDrivesForImagingControl()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Rescans disks under a wait cursor, then rebuilds the view model from the updated list.
    /// </summary>
    private void RefreshDrivesCallback()
    {
        using var _ = new WaitCursor();

        ((App)Application.Current).RescanDisks();
        this.UpdateDiskImagePartitionControl();
    }

    private void UpdateDiskImagePartitionControl()
    {
        // ToList takes a filtered copy, so later list changes appear only after the view model is
        // rebuilt.
        var viewModel = new DiskImagePartitionCollectionViewModel(SharedGlobals.DiskImageControl.DiskImagePartitionList
            .Where(p => !p.IsOptical && !p.IsRAMDISK).ToList());
        this.DiskImagePartitionControl.Init(viewModel, false);
    }
}
