using MelsaRa.DiskImage.EAL.Lib;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// The disks with their volumes and regions, each disk followed by its children; also a selection of them,
    /// as a backup set keeps it (matched to the live disks by device path).
    /// </summary>
    [Serializable]
    public class DiskImagePartitionCollection : List<DiskImagePartition>
    {
        /// <summary>
        /// Lists the machine's disks through the engine.
        /// </summary>
        public void Init(DiskImageEAL diskImageEAL)
        {
            var list = Enumerate(diskImageEAL, CancellationToken.None);
            Clear();
            AddRange(list);
        }

        public async System.Threading.Tasks.Task InitAsync(DiskImageEAL diskImageEAL, CancellationToken cancellationToken)
        {
            var list = await System.Threading.Tasks.Task.Run(() => Enumerate(diskImageEAL, cancellationToken), cancellationToken);
            Clear();
            AddRange(list);
        }

        /// <summary>
        /// The engine tells no partition type of a volume: each is a basic data partition, which can be
        /// selected, backed up and be a restore or clone target.
        /// </summary>
        private const Region.RegionFlags DataVolume = Region.RegionFlags.BASICDATAPARTITION;

        private static List<DiskImagePartition> Enumerate(DiskImageEAL diskImageEAL, CancellationToken cancellationToken)
        {
            var list = new List<DiskImagePartition>();
            long index = 0;
            foreach (var drive in diskImageEAL.GetDrives())
            {
                cancellationToken.ThrowIfCancellationRequested();
                var disk = new DiskImagePartition
                {
                    IsDrive = true, DiskIndex = index, Path = drive.GetDriveDeviceName(), Size = drive.GetSize(), Model = drive.GetModel(),
                    IsExternal = drive.IsRemovable(), IsUSBDrive = drive.IsRemovable(), IsMounted = drive.IsMounted(), StorageObjectDrive = drive,
                    Children = new DiskImagePartitionCollection(),
                };
                foreach (var volume in drive.GetVolumes())
                {
                    disk.Children.Add(new DiskImagePartition
                    {
                        DiskIndex = index, ParentDisk = disk, Name = volume.GetDriveLetter(), Path = volume.GetVolumeDeviceName(), Size = volume.GetSize(),
                        Free = volume.GetFreeSpace(), VolumeLabel = volume.GetLabel(), FileSystem = volume.GetFilesystem(), Model = disk.Model,
                        IsSystemVolume = volume.IsSystemVolume(), IsExternal = disk.IsExternal, IsUSBDrive = disk.IsUSBDrive, IsMounted = disk.IsMounted,
                        StorageObjectVolume = volume, RegionFlags = DataVolume,
                    });
                }
                foreach (var region in drive.GetRegions())
                {
                    disk.Children.Add(new DiskImagePartition
                    {
                        DiskIndex = index, ParentDisk = disk, Path = disk.Path + @"\" + region.GetOffset(), Size = region.GetSize(), Model = disk.Model,
                        IsEmptyRegion = true, RegionFlags = region.GetFlags(), RegionOffset = region.GetOffset(), IsExternal = disk.IsExternal,
                        StorageObjectRegion = region,
                    });
                }
                list.Add(disk);
                list.AddRange(disk.Children);
                index++;
            }
            return list;
        }

        /// <summary>
        /// The disks and volumes held in an image.
        /// </summary>
        public void InitFromImage(ImageInformation imageInformation)
        {
            Clear();
            var drives = imageInformation.GetDriveList();
            for (uint i = 0; i < drives.GetDriveCount(); i++)
            {
                var drive = drives.Get(i);
                var disk = new DiskImagePartition
                {
                    IsDrive = true, DiskIndex = i, Path = $@"{imageInformation.GetID()}\{drive.GetIndex()}", Size = drive.GetSize(), Model = drive.GetModel(),
                    IsResidingInImage = true, IsInImageContained = true, ImageDrive = drive, Children = new DiskImagePartitionCollection(),
                };
                var volumes = new ImageDriveVolumeList(drive);
                for (uint j = 0; j < volumes.GetCount(); j++)
                {
                    var volume = volumes.Get(j);
                    disk.Children.Add(new DiskImagePartition
                    {
                        DiskIndex = i, ParentDisk = disk, Name = FileOpsRoot(volume.GetName()), Path = $@"{disk.Path}\{volume.GetID()}", Size = volume.GetSize(),
                        Free = volume.GetFreeSpace(), VolumeLabel = volume.GetLabel(), FileSystem = volume.GetFilesystem(), Model = disk.Model,
                        IsSystemVolume = volume.IsSystemVolume(), IsResidingInImage = true, IsInImageContained = true, ImageVolume = volume,
                        RegionFlags = DataVolume,
                    });
                }
                Add(disk);
                AddRange(disk.Children);
            }
        }

        private static string FileOpsRoot(string name) => name.Length >= 2 && name[1] == ':' ? name[..2] : string.Empty;

        public bool IsWindowsVolumeContained => this.Any(p => p.IsWindowsVolume);

        public bool AnySelected => this.Any(p => p.Selected != false);

        /// <summary>
        /// The selection: wholly selected disks, and the selected volumes and regions of the others.
        /// </summary>
        public DiskImagePartitionCollection SelectedPartitions
        {
            get
            {
                var result = new DiskImagePartitionCollection();
                foreach (var p in this)
                {
                    if (p.IsDrive ? p.Selected == true : p.Selected == true && p.ParentDisk?.Selected != true)
                        result.Add(p);
                }
                return result;
            }
        }

        /// <summary>
        /// Every internal disk (not removable, not optical), as a selection for a whole-PC backup.
        /// </summary>
        public DiskImagePartitionCollection AllInternalDrives
        {
            get
            {
                var result = new DiskImagePartitionCollection();
                result.AddRange(this.Where(p => p.IsDrive && !p.IsExternal && !p.IsOptical && !p.IsRAMDISK && !p.IsMounted));
                return result;
            }
        }

        public DiskImagePartition? FindByName(string? name) =>
            string.IsNullOrEmpty(name) ? null : this.FirstOrDefault(p => string.Equals(p.Name, name.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The live disks and volumes that a stored selection names; null without a selection.
        /// </summary>
        public DiskImagePartitionCollection? GetSelectedPartitions(DiskImagePartitionCollection? selection)
        {
            if (selection == null)
                return null;
            var result = new DiskImagePartitionCollection();
            result.AddRange(this.Where(p => selection.Any(s => s.IsSame(p))));
            return result;
        }

        public void UnselectAll()
        {
            foreach (var p in this)
                p.Selected = false;
        }

        /// <summary>
        /// Selects the live disks and volumes a stored selection names, and nothing else.
        /// </summary>
        public void LoadSelectedPartitions(DiskImagePartitionCollection? selection)
        {
            UnselectAll();
            foreach (var p in GetSelectedPartitions(selection) ?? [])
                p.Selected = true;
        }
    }
}
