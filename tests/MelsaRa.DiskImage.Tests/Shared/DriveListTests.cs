/*
 * Creates a disk image of a small folder, mounts its drive and fills the program-wide partition
 * list from the engine. It then checks mounting, selection and the clone target view models on
 * that list. The list belongs to SharedGlobals.DiskImageControl, so all tests share it. Rescan
 * follows every mount or unmount, because the tests read the list only as Init fills it after
 * RescanDisks. Each test starts with the image drive mounted. Dispose unmounts whatever the list
 * still shows as mounted and rescans, so no mount carries over to the next test.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W2/W7/W11: the drive list as the main app fills it from the engine (the program's one DiskImageControl), with a mounted image among the disks.</summary>
[Collection(nameof(PortableData))]
public class DriveListTests : IDisposable
{
    private readonly DiskImageEAL engine = new(null, null);
    private readonly DiskImagePartitionCollection list = SharedGlobals.DiskImageControl.DiskImagePartitionList;

    public DriveListTests(PortableData data)
    {
        string folder = Directory.CreateDirectory(Path.Combine(data.Folder, Guid.NewGuid().ToString("N"))).FullName;
        string source = Directory.CreateDirectory(Path.Combine(folder, "src")).FullName;
        File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
        string image = Path.Combine(folder, "disk.omg");
        // CreateImage returns 0 on success. The source folder is taken as a drive, and only its
        // used sectors are stored.
        Assert.Equal(0, engine.CreateImage([new Drive(source)], [], [], image, DiskImageEAL.CompressionTypes.Low, DiskImageEAL.ImageTypes.UsedSectorsOnly,
            DiskImageEAL.ImageFormat.DiskImage, null, null, null));
        // As the mount tool does for a whole disk of the image, then the main window's rescan.
        var imageDrive = Assert.Single(new BackupFile { Filename = image }.BackedUpVolumesInFile!, p => p.IsDrive).ImageDrive;
        Assert.NotNull(imageDrive.MountFromImage(image, string.Empty));
        Rescan();
    }

    public void Dispose()
    {
        // Every mounted drive is unmounted, including one a failing test left behind, before the
        // list is re-read.
        list.Where(p => p.IsDrive && p.IsMounted).ToList().ForEach(p => p.StorageObjectDrive.Unmount());
        Rescan();
    }

    private void Rescan()
    {
        engine.RescanDisks();
        list.Init(engine);
    }

    [Fact]
    public void MountedImageIsListedUntilUnmounted()
    {
        Assert.True(SharedGlobals.DiskImageControl.AnyDriveMounted);
        var mounted = Assert.Single(list, p => p.IsDrive && p.IsMounted);

        // Unmount returns 0 on success. After the rescan the drive's path must be gone from the
        // list.
        Assert.Equal(0u, mounted.StorageObjectDrive.Unmount());
        Rescan();

        Assert.False(SharedGlobals.DiskImageControl.AnyDriveMounted);
        Assert.DoesNotContain(list, p => p.Path == mounted.Path);
    }

    [Fact]
    public void TickingADiskSelectsItsVolumes()
    {
        // This is the first mounted drive, which is the image disk the constructor mounted.
        var disk = list.First(p => p.IsDrive && p.IsMounted);

        // Ticking the disk must cascade to each volume in Children and add the disk to
        // SelectedPartitions.
        disk.Selected = true;

        Assert.True(disk.Selected);
        Assert.NotEmpty(disk.Children);
        Assert.All(disk.Children, volume => Assert.True(volume.Selected));
        Assert.Contains(disk, list.SelectedPartitions);
    }

    /// <summary>As the clone wizard's summary gets it: the sources with a chosen target, copied; one target fits.</summary>
    [Fact]
    public void CopiedSourceKeepsItsTargetListVisible()
    {
        // The single source is an unmounted drive, so the machine needs a real drive besides the
        // image. Every drive is a target, but only mounted ones are enabled, and the test picks
        // the one target that is both assigned and enabled.
        var sources = new DiskImagePartitionCollectionViewModel(list.Where(p => p.IsDrive && !p.IsMounted).Take(1).ToList());
        var source = Assert.IsType<DiskImagePartitionViewModel>(Assert.Single(sources));
        var targets = new DiskImagePartitionCollectionViewModel(list.Where(p => p.IsDrive).ToList());
        foreach (var target in targets.OfType<DiskImagePartitionViewModel>())
        {
            target.Enabled = target.DiskImagePartition.IsMounted;
        }
        source.InitTargetList(targets);
        source.SelectedTargetItem = source.TargetList.Single(t => t.IsAssigned && t.IsItemEnabled);

        // Only sources with a chosen target partition are copied into a new collection view model.
        // The copy must still show its target list.
        var summary = new DiskImagePartitionCollectionViewModel(sources.Where(p => p.SelectedTargetItem?.TargetPartition != null).Cast<DiskImagePartitionViewModel>().ToList());

        Assert.True(Assert.IsType<DiskImagePartitionViewModel>(Assert.Single(summary)).IsTargetListVisible);
    }
}
