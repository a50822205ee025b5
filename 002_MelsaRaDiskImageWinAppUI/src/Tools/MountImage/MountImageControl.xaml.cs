using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using MelsaRa.DiskImage.Shared.Logic;
using MelsaRa.DiskImage.Shared.ViewModel;

namespace MelsaRa.DiskImage.WinApp.UI.Tools.MountImage;

/// <summary>
/// The volumes of an image with the drive letter each is mounted to; a disk is mounted whole.
/// </summary>
public partial class MountImageControl : UserControl
{
    private DiskImagePartitionCollectionViewModel _volumes;

    public MountImageControl()
    {
        InitializeComponent();
    }

    public Action UpdateButtonsCallback { get; set; }

    /// <summary>The disks and volumes that were given a target.</summary>
    public List<DiskImagePartitionViewModel> SelectedDrivesWithTargets =>
        _volumes?.OfType<DiskImagePartitionViewModel>().Where(p => p.SelectedTargetItem?.IsAssigned == true).ToList() ?? new List<DiskImagePartitionViewModel>();

    public void Init(DiskImagePartitionCollectionViewModel volumes)
    {
        _volumes = volumes;

        // Volumes are offered the free drive letters, disks the mount as a whole disk.
        var letters = new UnusedVolumeViewModelCollection();
        foreach (DiskImageControl.UnusedVolume letter in DiskImageControl.GetUnusedDriveLetters(true))
        {
            letters.Add(new UnusedVolumeViewModel(letter));
        }
        var wholeDisk = new UnusedVolumeViewModelCollection { new UnusedVolumeViewModel(new DiskImageControl.UnusedVolume(true)) };
        foreach (DiskImagePartitionViewModel volume in volumes.OfType<DiskImagePartitionViewModel>())
        {
            volume.DiskImagePartitionCollectionVM = volume.IsDrive ? wholeDisk : letters;
            volume.ResetTargetList();
        }

        DiskImagePartitionControl.UpdateButtonsCallback = () => UpdateButtonsCallback?.Invoke();
        DiskImagePartitionControl.Init(volumes, true);
    }
}
