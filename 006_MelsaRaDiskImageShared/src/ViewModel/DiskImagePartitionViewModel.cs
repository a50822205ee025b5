/*
 * View models wrap disk partitions, unused volumes, file folder entries and report files for data
 * binding. A partition view model reads most of its values straight from the wrapped
 * DiskImagePartition. It looks up its parent and child view models through the owning collection,
 * so a change to a selection or a target on a drive can refresh its volumes. Each source item
 * holds a TargetList that starts with the not-assigned entry, and the target chosen on a drive
 * hides the targets of the partitions under it. The file folder and report collections build one
 * view model per model item and keep indices and status summaries that the bindings read.
 */
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using static MelsaRa.DiskImage.Shared.Logic.DiskImageControl;
using MelsaRa.DiskImage.Shared.Logic.Support;
using MelsaRa.DiskImage.Shared.Support;
using MelsaRa.Shared.Lib.UI.Converter;
using MelsaRa.Shared.Lib.UI.MVVM;
using MelsaRa.Shared.Lib.UI.Support.Icons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using MelsaRa.DiskImage.Shared.Logic.Status;
using MelsaRa.DiskImage.Shared.Report;
using MelsaRa.Shared.Lib.Support;
using MelsaRa.DiskImage.EAL.Lib;
using static MelsaRa.DiskImage.EAL.Lib.Region;
using MelsaRa.DiskImage.Shared.Configuration.Settings;
using BackupSet = MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    public class DiskImagePartitionViewModel : DiskImagePartitionBaseViewModel
    {
        /// <summary>
        /// The wrapped partition that almost every property reads from, so a change to it shows
        /// only after the matching property change is raised.
        /// </summary>
        public DiskImagePartition DiskImagePartition;
        /// <summary>
        /// Owning collection used to find the view models of the parent disk and the children; when
        /// it is null, those lookups and the selection callback are skipped.
        /// </summary>
        DiskImagePartitionCollectionViewModel ParentCollection;
        /// <summary>
        /// Set only by the first constructor, so a copy made with the second constructor always has
        /// it false.
        /// </summary>
        readonly bool IsUnusedVolume;
        /// <summary>
        /// Static one-entry cache for TranslateDrive that every instance shares; it holds the last
        /// partition found together with the drive string that found it.
        /// </summary>
        static DiskImagePartitionViewModel LastDiskImagePartition;
        static string? LastDrive;

        /// <summary>
        /// Wraps a partition directly; isUnusedVolume keeps the selected target visible even when
        /// the parent drive already has a target.
        /// </summary>
        public DiskImagePartitionViewModel(DiskImagePartition diskImagePartition, DiskImagePartitionCollectionViewModel? diskImagePartitionViewModels = null, bool isUnusedVolume = false)
        {
            DiskImagePartition = diskImagePartition;
            IsUnusedVolume = isUnusedVolume;
            AddParent(diskImagePartitionViewModels);
        }

        /// <summary>
        /// Copy constructor that shares the source's partition and rebuilds its target list as new
        /// TargetItem objects, so later edits to either list do not reach the other.
        /// </summary>
        public DiskImagePartitionViewModel(DiskImagePartitionViewModel diskImagePartitionViewModel, DiskImagePartitionCollectionViewModel? diskImagePartitionViewModels = null)
        {
            DiskImagePartition = diskImagePartitionViewModel.DiskImagePartition;

            // Copies the backing field and skips the setter, so no change events fire, the
            // drive-children refresh does not run, and a null selection is copied as null.
            _SelectedTargetItem = diskImagePartitionViewModel._SelectedTargetItem;

            if (diskImagePartitionViewModel.TargetList != null)
            {
                TargetList = new ObservableCollection<TargetItem>();
                foreach (var item in diskImagePartitionViewModel.TargetList)
                {
                    // TargetPartition and IsNotAssignedTargetItem are carried over, so a copied
                    // not-assigned entry stays enabled and unassigned.
                    TargetList.Add(new TargetItem { TargetPartition = item.TargetPartition, IsNotAssignedTargetItem = item.IsNotAssignedTargetItem });
                }
            }

            AddParent(diskImagePartitionViewModels);
        }

        /// <summary>
        /// Stores the collection used for every parent, child and sibling lookup; it can be
        /// replaced after construction.
        /// </summary>
        public void AddParent(DiskImagePartitionCollectionViewModel diskImagePartitionViewModels)
        {
            ParentCollection = diskImagePartitionViewModels;
        }

        /// <summary>
        /// Equality is decided by the argument's IsEqual, not by reference.
        /// </summary>
        public bool IsDiskImagePartition(DiskImagePartition diskImagePartition)
        {
            return diskImagePartition.IsEqual(DiskImagePartition);
        }

        public override bool? Selected
        {
            get
            {
                return DiskImagePartition.Selected;
            }
            set
            {
                // Setting the same value again does nothing, so the notifications and the callback
                // below fire only on a real change.
                if (DiskImagePartition.Selected != value)
                {
                    DiskImagePartition.Selected = value;
                    RaisePropertyChanged(nameof(Selected));
                    // Volumes under a drive are told to re-read Selected, because a drive's
                    // selection change can alter what they show.
                    if (IsDrive)
                    {
                        for (int i = 0; i < DiskImagePartition.Children?.Count; i++)
                        {
                            var child = DiskImagePartition.Children[i];
                            var childViewModel = ParentCollection?.GetViewModel(child);
                            if (childViewModel != null)
                            {
                                childViewModel.RaisePropertyChanged(nameof(Selected));
                            }
                        }
                    }
                    // After the children, the parent disk's view model and then the
                    // collection-wide callback are notified, so a change made on a volume also
                    // reaches its drive.
                    ParentCollection?.GetViewModel(DiskImagePartition.ParentDisk)?.RaisePropertyChanged(nameof(Selected));
                    ParentCollection?.SelectionChangedCallback?.Invoke();
                }
            }
        }

        ImageSource _IconPath;
        bool _IconPathWasChecked;
        public ImageSource IconPath
        {
            get
            {
                // The icon is looked up once and cached; a separate flag is needed because
                // partitions that are neither volume nor drive leave the cached icon null.
                if (!_IconPathWasChecked)
                {
                    if (DiskImagePartition.IsVolume)
                    {
                        _IconPath = IconHelper.FindIconForFolder(DiskImagePartition.Name, IconReader.IconSize.Small, false);
                    }
                    else if (DiskImagePartition.IsDrive)
                    {
                        _IconPath = IconHelper.GetDefaultDriveIcon();
                    }

                    _IconPathWasChecked = true;
                }
                return _IconPath;
            }
        }

        public bool IsAnyParentDriveVisible
        {
            get
            {
                // Scans the whole parent collection, not only this partition's own drive: true if
                // any drive entry is not hidden, and false when there is no collection.
                return ParentCollection?.Any(p => p.IsDrive && !p.IsRegionHidden) == true;
            }
        }

        public bool IsVolumeAndDriveVisible
        {
            get
            {
                var result = false;
                // Drives always get false; volumes and other regions inherit the result of the
                // collection-wide check.
                if (!IsDrive)
                {
                    result = IsAnyParentDriveVisible;
                }
                return result;
            }
        }

        public override bool IsDrive
        {
            get
            {
                return DiskImagePartition.IsDrive;
            }
        }

        public bool IsVolume
        {
            get
            {
                return DiskImagePartition.IsVolume;
            }
        }

        public bool IsEmptyRegion
        {
            get
             {
                return DiskImagePartition.IsEmptyRegion;
            }
        }
        public bool IsEmptySpace
        {
            get
            {
                return DiskImagePartition.IsEmptySpace;
            }
        }
        public bool IsRegionOnly
        {
            get
            {
                return DiskImagePartition.IsRegionOnly;
            }
        }
        public ulong Size
        {
            get
            {
                return DiskImagePartition.Size;
            }
        }

        public ulong? Free
        {
            get
            {
                // IsOnlyAsInformation always returns false here, so the partition's value is
                // passed on unchanged.
                return IsOnlyAsInformation ? 0 : DiskImagePartition.Free;
            }
        }

        public ulong? UsedSpaceSize
        {
            get
            {
                return IsOnlyAsInformation ? 0 : DiskImagePartition.UsedSpaceSize;
                
            }
        }

        public long FillGradeValue
        {
            get
            {
                // Percentage of used space, truncated toward zero: a Size of 200 with 50 used
                // gives 25; a null used size counts as 0, and a zero Size gives 0 instead of
                // dividing by zero.
                return (long)(Size > 0 ? 100.0 * (UsedSpaceSize ?? 0) / Size : 0);
            }
        }

        public bool IsProgressVisible
        {
            get
            {
                return true;
            }
        }

        public bool IsControlActive
        {
            get
            {
                return true;
            }
        }

        public string Name
        {
            get
            {
                return DiskImagePartition.Name;
            }
        }

        public string VolumeLabel
        {
            get
            {
                return DiskImagePartition.VolumeLabel;
            }
        }

        public string FileSystem
        {
            get
            {
                // Null file system gives an empty string, which ToString and DisplayType then
                // treat as having no file system.
                return DiskImagePartition.FileSystem?.ToString().ToUpperInvariant() ?? string.Empty;
            }
        }

        public string Model
        {
            get
            {
                return DiskImagePartition.Model;
            }
        }

        public long DiskIndex
        {
            get
            {
                return DiskImagePartition.DiskIndex;
            }
        }

        public override bool IsRegionHidden
        {
            get
            {
                return DiskImagePartition.IsRegionHidden;
            }
        }

        public bool IsInImageContained
        {
            get
            {
                return DiskImagePartition.IsInImageContained;
            }
        }

        public bool IsResidingInImage
        {
            get
            {
                return DiskImagePartition.IsResidingInImage;
            }
        }

        public int EmptySpaceIndex
        {
            get
            {
                return DiskImagePartition.EmptySpaceIndex;
            }
        }

        public bool IsOnlyAsInformation
        {
            get
            {
                return false;
            }            
        }

        public string DisplayName
        {
            get 
            {
                var result = string.Empty;
                // The checks run in order, so an empty region shows the unallocated text even if
                // other flags are set; a region matching none of the cases gets an empty name.
                if (IsEmptyRegion)
                {
                    result = Resources.Properties.Resources.DiskImagePartition_Unallocated;
                }
                else if (IsDrive)
                {
                    result = Model;
                }
                else if (IsVolume)
                {
                    // Label "Data" and name "D:" give "Data (D:)"; with no label only the name
                    // shows, and with no name only the label.
                    result = string.IsNullOrEmpty(VolumeLabel) ? Name : (string.IsNullOrEmpty(Name) ? VolumeLabel : $"{VolumeLabel} ({Name})");
                }
                else if (IsEmptySpace)
                {
                    result = string.Format(Resources.Properties.Resources.DiskImagePartition_EmptySpace_Template, EmptySpaceIndex);
                }

                return result;
            }
        }
        
        public string DriveTypeText
        {
            get
            {
                if (IsDrive)
                {
                    // Only the three listed partition styles produce text; any other flag value,
                    // and every non-drive, gives an empty string, which DisplayType treats as a
                    // plain drive.
                    switch (DiskImagePartition.RegionFlags)
                    {
                        case RegionFlags.MBRPartition:
                            return Resources.Properties.Resources.DiskImagePartition_DriveType_MBR;
                        case RegionFlags.LDMPartition:
                            return Resources.Properties.Resources.DiskImagePartition_DriveType_LDM;
                        case RegionFlags.GPTPartition:
                            return Resources.Properties.Resources.DiskImagePartition_DriveType_GPT;
                    }
                }
                return string.Empty;
            }
        }

        public string DisplayType
        {
            get
            {
                if (IsEmptyRegion)
                {
                    return Resources.Properties.Resources.DiskImagePartition_Unallocated;
                }
                if (IsDrive)
                {
                    return string.IsNullOrEmpty(DriveTypeText) ? Resources.Properties.Resources.DiskImagePartition_Drive : string.Format(Resources.Properties.Resources.DiskImagePartition_Drive_Template, DriveTypeText);
                }
                else if (IsVolume)
                {
                    return string.Format(Resources.Properties.Resources.DiskImagePartition_Partition_Template, FileSystem);
                }
                // Regions that are neither empty, drive nor volume show a dash here, while
                // DisplayName shows empty-space text or nothing for them.
                return "-";
            }
        }


        public override UniqueID UniqueID
        {
            get
            {
                return DiskImagePartition.UniqueID;
            }
        }

        public override string ToString()
        {
            // Builds the display name followed by the file system and the formatted size in
            // brackets, for example "Data (D:) (NTFS, size text)"; each part is left out when it
            // is empty, zero or not convertible.
            var result = DisplayName;
            var additionalStr = new List<string>();
            if (!string.IsNullOrEmpty(FileSystem))
            {
                additionalStr.Add(FileSystem);
            }

            if (Size > 0)
            {
                var size = MelsaRa.Shared.Lib.UI.Converter.Converter.ConvertBytes(Size, 2, true);
                if (size != null)
                {
                    additionalStr.Add(size);
                }
            }

            if (additionalStr.Count > 0)
            {
                result = $"{result} ({string.Join(", ", additionalStr)})";
            }

            return result;
        }

        /// <summary>
        /// Maps a drive string to the display name of the first known partition whose non-empty
        /// Path the string ends with, compared ignoring case.
        /// </summary>
        public static string TranslateDrive(string? drive)
        {
            if (drive == null)
            {
                return string.Empty;
            }
            // Repeated calls with the same drive return the cached name without searching the
            // partition list again.
            if (LastDiskImagePartition != null && LastDrive != null && LastDrive.Equals(drive, StringComparison.InvariantCultureIgnoreCase))
            {
                return LastDiskImagePartition.DisplayName;
            }
            // Entries with an empty Path are skipped, because every string ends with an empty
            // string and would match the first such entry.
            var diskImagePartition = SharedGlobals.DiskImageControl.DiskImagePartitionList.FirstOrDefault(p =>  p.Path.Length > 0 && drive.EndsWith(p.Path, StringComparison.InvariantCultureIgnoreCase));
            if (diskImagePartition != null)
            {
                // The match is wrapped with the copy constructor and no parent collection, then
                // cached together with the drive string.
                LastDiskImagePartition = new(diskImagePartition);
                LastDrive = drive;
                return LastDiskImagePartition.DisplayName;
            }
            // When nothing matches, the input is returned as given and the cache is left as it
            // was.
            return drive;
        }

        public bool HasValidTarget 
        { 
            get
            {
                // Reads through SelectedTargetItem, so a partition whose parent drive has a target
                // reports false unless it is an unused volume.
                return SelectedTargetItem?.IsAssigned == true;
            }
        }

        public bool IsOptical
        {
            get
            {
                return DiskImagePartition.IsOptical;
            }
        }

        public bool IsTargetAvailable
        {
            get
            {
                // The not-assigned entry always counts as enabled, so more than one enabled entry
                // means at least one real target; a null list gives false.
                return TargetList?.Count(p => p.IsItemEnabled) > 1;
            }
        }

        public bool IsTargetListVisible
        {
            get
            {
                return IsTargetAvailable && !IsParentAsTargetSelected && !IsOnlyAsInformation;
            }
        }

        string UnusedVolumeLetter
        {
            get
            {
                if (IsUnusedVolume)
                {
                    // Only an unused volume's selection can hold an UnusedVolumeViewModel target;
                    // in every other case the letter is empty.
                    var unusedVolume = SelectedTargetItem?.TargetPartition as UnusedVolumeViewModel;
                    if (unusedVolume != null)
                    {
                        return unusedVolume.ToString();
                    }
                }
                return string.Empty;
            }
        }

        public string InfoText
        {
            get
            {
                // Checked in priority order: information-only first, then a parent drive that
                // already has a target, then no real target; an empty string means there is
                // nothing to show.
                if (IsOnlyAsInformation)
                {
                    return Resources.Properties.Resources.DiskImagePartitionControl_OnlyAsInformation;
                }
                if (IsParentAsTargetSelected)
                {
                    if (!IsUnusedVolume)
                    {
                        return Resources.Properties.Resources.DiskImagePartitionControl_ParentAsTargetSelected;
                    }
                    else
                    {
                        return string.Format(Resources.Properties.Resources.DiskImagePartitionControl_UnusedVolume_ParentAsTargetSelected, UnusedVolumeLetter); 
                    }
                }
                if (!IsTargetAvailable)
                {
                    return Resources.Properties.Resources.DiskImagePartitionControl_TargetNotAvailable;
                }
                return string.Empty;
            }
        }
        public bool IsInfoTextAvailable
        {
            get
            {
                return !string.IsNullOrEmpty(InfoText);
            }
        }

        public override bool IsParentAsTargetSelected
        {
            get
            {
                // True only when the parent disk's view model is found and has an assigned target;
                // partitions without a parent disk, and drives, give false.
                if (DiskImagePartition.ParentDisk != null)
                {
                    return ParentCollection?.GetViewModel(DiskImagePartition.ParentDisk)?.HasValidTarget == true;
                }
                return false;
            }
        }

        TargetItem? _SelectedTargetItem;

        public override TargetItem? SelectedTargetItem
        {
            get
            {
                System.Diagnostics.Debug.WriteLine($"SelectedTargetItem: Get: {_SelectedTargetItem?.TargetName}");
                // The stored choice is kept but hidden while the parent drive has a target, so it
                // shows again once the drive's target is cleared.
                return IsParentAsTargetSelected && !IsUnusedVolume ? null : _SelectedTargetItem;
            }
            set
            {
                System.Diagnostics.Debug.WriteLine($"SelectedTargetItem: Set: {value?.TargetName}");
                // Null is ignored, and so is a value equal to the current one; equality compares
                // the partitions' UniqueIDs, so two not-assigned entries count as the same choice.
                if (value != null && !value.Equals(_SelectedTargetItem))
                {
                    _SelectedTargetItem = value;
                    UpdateProperties();

                    // The other view models decide visibility and info text from the drive's
                    // target, so a new target on a drive refreshes every entry in the collection.
                    if (IsDrive)
                    {
                        if (ParentCollection != null)
                        {
                            foreach (var item in ParentCollection)
                            {
                                item.UpdateProperties();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises every property that depends on the selected target or on the parent's target,
        /// since none of them store their own state.
        /// </summary>
        public override void UpdateProperties()
        {
            RaisePropertyChanged(nameof(SelectedTargetItem));
            RaisePropertyChanged(nameof(IsTargetAvailable));
            RaisePropertyChanged(nameof(IsTargetListVisible));
            RaisePropertyChanged(nameof(IsOnlyAsInformation));
            RaisePropertyChanged(nameof(IsParentAsTargetSelected));
            RaisePropertyChanged(nameof(InfoText));
            RaisePropertyChanged(nameof(IsInfoTextAvailable));
        }

        public override void ResetTarget()
        {
            if (TargetList != null)
            {
                // Index 0 is the not-assigned entry placed first by ResetTargetList; if that entry
                // is already selected the setter does nothing, so properties are raised here
                // anyway.
                SelectedTargetItem = TargetList[0];
                UpdateProperties();
            }
        }

        public void UpdateTarget()
        {
            // For ordinary partitions HasValidTarget is false whenever IsParentAsTargetSelected is
            // true, because the getter hides the selection, so the reset branch runs only for
            // unused volumes.
            if (HasValidTarget && IsParentAsTargetSelected)
            {
                ResetTarget();
            }
            else
            {
                UpdateProperties();
            }
        }

        public override void ResetTargetList()
        {
            // The list is rebuilt from scratch, so earlier TargetItem objects are dropped and the
            // selection is reset afterwards.
            TargetList = new()
            {
                NotAssignedTargetItem
            };
            if (DiskImagePartitionCollectionVM != null)
            {
                foreach (var viewModel in DiskImagePartitionCollectionVM)
                {
                    // Hidden regions become targets only when the configuration allows empty
                    // regions.
                    if (SharedConfig.AreEmptyRegionsAllowed || !viewModel.IsRegionHidden)
                    {
                        var targetItem = new TargetItem() { TargetPartition = viewModel };
                        TargetList.Add(targetItem);
                    }
                }
            }
            ResetTarget();
        }
    }

    public class TargetItem : ObservableObject
    {
        public DiskImagePartitionBaseViewModel? TargetPartition { get; set; }

        public bool IsNotAssignedTargetItem { get; set; }
        public string TargetName
        {
            get
            {
                return ToString();
            }
        }


        public bool IsItemEnabled
        {
            get
            {
                // The not-assigned entry is always enabled; a real entry is enabled only when its
                // partition reports Enabled as true.
                return IsNotAssignedTargetItem || TargetPartition?.Enabled == true;
            }
        }

        public bool IsDrive
        {
            get
            {
                return TargetPartition?.IsDrive == true;
            }
        }

        public bool IsPadded
        {
            get
            {
                // Indents real non-drive targets, so volumes are shown under their drives and the
                // not-assigned entry and drives are not.
                return !IsNotAssignedTargetItem && !IsDrive;
            }
        }

        public override string ToString()
        {
            // Any item with no partition shows the not-assigned text, whatever its
            // IsNotAssignedTargetItem flag says.
            return IsAssigned ? TargetPartition?.ToString() ?? string.Empty : Resources.Properties.Resources.SelectSourceTargetControl_NotAssigned;
        }

        public override bool Equals(object? obj)
        {
            if (obj is TargetItem target)
            {
                // True when both sides lack a UniqueID, because the && binds before the ||, or
                // when the two UniqueIDs are equal; an item with no partition equals any item
                // whose UniqueID is null.
                return TargetPartition?.UniqueID == null && target.TargetPartition?.UniqueID == null || (TargetPartition?.UniqueID?.Equals(target.TargetPartition?.UniqueID) == true);
            }
            return false;
        }

        [ExcludeFromCodeCoverage]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool IsAssigned
        {
            get
            {
                return TargetPartition != null;
            }
        }
    }

    public class UnusedVolumeViewModel : DiskImagePartitionBaseViewModel
    {
        /// <summary>
        /// The wrapped unused volume supplies IsDrive, UniqueID and ToString for this view model.
        /// </summary>
        UnusedVolume UnusedDrive;
        /// <summary>
        /// Selection is kept in this view model rather than in a model object.
        /// </summary>
        bool? _Selected;
        public UnusedVolumeViewModel(UnusedVolume unusedDrive)
        {
            UnusedDrive = unusedDrive;
        }

        public override bool? Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                if (_Selected != value)
                {
                    _Selected = value;
                    RaisePropertyChanged(nameof(Selected));
                }
            }
        }

        public override bool IsDrive
        {
            get
            {
                return UnusedDrive.IsDrive;
            }
        }

        public override bool IsRegionHidden
        {
            get
            {
                // Never hidden, so an unused volume always passes the hidden-region filters used
                // when target lists are built.
                return false;
            }
        }

        /// <summary>
        /// Plain storage with no notification and no parent masking, since unused volumes have no
        /// parent drive.
        /// </summary>
        public override TargetItem? SelectedTargetItem
        {
            get;
            set;
        }

        public override bool IsParentAsTargetSelected
        {
            get
            {
                return false;
            }
        }

        public override UniqueID? UniqueID
        {
            get
            {
                return UnusedDrive.UniqueID;
            }
        }

        public override void UpdateProperties()
        {
        }

        public override void ResetTarget()
        {
        }

        public override void ResetTargetList()
        {
            TargetList = new()
            {
                NotAssignedTargetItem
            };
            if (DiskImagePartitionCollectionVM != null)
            {
                // Unlike the partition version, every entry is added without checking whether the
                // region is hidden.
                foreach (var item in DiskImagePartitionCollectionVM)
                {
                    var targetItem = new TargetItem() { TargetPartition = item };
                    TargetList.Add(targetItem);
                }
            }
            // ResetTarget does nothing for unused volumes, so the selected item is left unchanged
            // when the list is rebuilt.
            ResetTarget();
        }

        public override string ToString()
        {
            return UnusedDrive.ToString();
        }
    }

    public class UnusedVolumeViewModelCollection : DiskImagePartitionBaseCollectionViewModel
    {
        public UnusedVolumeViewModelCollection()
        { 
        }
    }

    public class FileFolderObjectCollectionViewModel : ObservableCollection<FileFolderObjectViewModel>
    {
        public FileFolderObjectCollectionViewModel()
        {
        }

        public FileFolderObjectCollectionViewModel(FileFolderObjectCollection fileFolderObjectCollection)
        {
            // Indices follow the order of the source collection, starting at 0.
            var counter = 0;
            foreach (var fileFolderObject in fileFolderObjectCollection)
            {
                Add(new FileFolderObjectViewModel(fileFolderObject, counter++));
            }
        }
        public void MoveDown(int index)
        {
            // The last item cannot move down and out-of-range indices are ignored; after a move
            // every item's index is recomputed.
            if (0 <= index && index < Count - 1)
            {
                Move(index, index + 1);
                RefreshIndex();
            }
        }

        public void MoveUp(int index)
        {
            // The first item cannot move up; any index from 1 to Count - 1 is accepted.
            if (0 < index && index < Count)
            {
                Move(index, index - 1);
                RefreshIndex();
            }
        }

        public void RefreshIndex()
        {
            // Every item is given its current position, so Index always matches the collection
            // order after a move.
            foreach(var p in this)
            {
                p.Index = IndexOf(p);
            }
        }
    }

    public class FileFolderObjectViewModel : ObservableObject
    {
        public FileFolderObject FileFolderObject;
        int _Index;
        ulong? _FreeSpace;

        public FileFolderObjectViewModel(FileFolderObject fileFolderObject, int index)
        {
            Index = index;
            FileFolderObject = fileFolderObject;
        }

        /// <summary>
        /// One-based number for display, so Index 0 shows as 1.
        /// </summary>
        public int DisplayIndex { get { return Index + 1; } }

        public int Index 
        { 
            get
            {
                return _Index;
            }
            set
            {
                if (value != _Index)
                {
                    _Index = value;
                    RaisePropertyChanged(nameof(Index));
                    // DisplayIndex is derived from Index, so both change events are raised.
                    RaisePropertyChanged(nameof(DisplayIndex));
                }
            }
        }
        public string Path
        {
            get
            {
                return FileFolderObject.Path;
            }
            set
            {
                if (FileFolderObject.Path != value)
                {
                    FileFolderObject.Path = value;
                    // Clearing the cache makes FreeSpace look up the new path's drive on its next
                    // read.
                    _FreeSpace = null;
                    RaisePropertyChanged(nameof(Path));
                    RaisePropertyChanged(nameof(FreeSpace));
                }
            }
        }

        public ulong FreeSpace
        {
            get
            {
                // The result is cached, including a fallback 0, so a failed or missing lookup is
                // not retried until Path changes.
                if (!_FreeSpace.HasValue)
                {
                    // A path that is not an existing directory reports 0 free bytes without
                    // querying its drive.
                    if (System.IO.Directory.Exists(Path))
                    {
                        try
                        {
                            // The free space is read for the root of the path, so every folder on
                            // the same drive reports the same value.
                            var driveLetter = System.IO.Path.GetPathRoot(Path);
                            if (driveLetter != null)
                            {
                                var fsProperties = FileSystemProperties.GetProperties(driveLetter, 3000);
                                // A null result from the properties lookup counts as 0 free bytes.
                                _FreeSpace = (ulong)(fsProperties?.FreeBytes ?? 0);
                            }
                            else
                            {
                                _FreeSpace = 0;
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception during the lookup is swallowed and reported as 0 free
                            // bytes.
                            _FreeSpace = 0;
                        }
                    }
                    else
                    {
                        _FreeSpace = 0;
                    }
                }
                return _FreeSpace.Value;
            }
        }

        public override string ToString()
        {
            return Path;
        }
    }

    public class ReportFileCollectionViewModel : ObservableCollection<ReportFileViewModel>
    {
        public ReportFileCollectionViewModel()
        {
        }

        public ReportFileCollectionViewModel(BackupSetCollection backupSets)
        {
            foreach (var backupSet in backupSets)
            {
                AddReportFiles(backupSet);
            }
        }

        public ReportFileCollectionViewModel(BackupSet backupSet)
        {
            AddReportFiles(backupSet);
        }

        private void AddReportFiles(BackupSet backupSet)
        {
            // One BackupSetViewModel is shared by all reports of the set, so they show the same
            // title and file type.
            var backupSetVM = new BackupSetViewModel(backupSet);
            foreach (var reportFile in backupSet.Reports)
            {
                // Invalid report files are skipped and never reach the list.
                if (reportFile.IsValid)
                {
                    var reportFileVM = new ReportFileViewModel(reportFile, backupSetVM);
                    Add(reportFileVM);
                }
            }
        }

        public StatusEnum WorstFileStatus
        {
            get
            {
                // An empty collection reports OK; the first Error stops the scan, and any Warning
                // outranks OK.
                var result = StatusEnum.OK;
                foreach (var item in this)
                {
                    if (item.ReportStatus == StatusEnum.Error)
                    {
                        return StatusEnum.Error;
                    }
                    if (item.ReportStatus == StatusEnum.Warning)
                    {
                        result = StatusEnum.Warning;
                    }
                }
                return result;
            }
        }
        public string DisplayCount
        {
            get
            {
                var count = Count;
                // Uses a separate resource text for 0 and for 1 items; only the text for any other
                // count receives the number.
                return count switch
                {
                    0 => Resources.Properties.Resources.ReportFileCollectionViewModel_Count_0,
                    1 => string.Format(Resources.Properties.Resources.ReportFileCollectionViewModel_Count_1),
                    _ => string.Format(Resources.Properties.Resources.ReportFileCollectionViewModel_Count_N, count),
                };
            }
        }

    }


    public class ReportFileViewModel : ObservableObject
    {
        public ReportFile ReportFile { get; set; }

        public BackupSetViewModel BackupSetViewModel { get; set; }


        public string Description
        {
            get
            {
                return ReportFile.Filename ?? string.Empty;
            }
        }

        public DateTime? ReportCreatedTime 
        { 
            get
            {
                return ReportFile.CreationTime;
            }
        }
        
        public StatusEnum ReportStatus
        { 
            get
            {
                return ReportFile.Status;
            }
        } 

        public string? DisplayBackupTitle
        {
            get
            {
                // Null when no backup set view model is attached.
                return BackupSetViewModel?.DisplayBackupTitle;
            }
        }

        public string? FileType
        {
            get
            {
                return BackupSetViewModel?.FileType;
            }
        }

        public string InitiationSourceText
        {
            get
            {
                // The initiation source is converted to text by the report creator, so the shown
                // wording comes from there.
                return ReportCreator.MapInitiationSource(ReportFile.InitiationSource);
            }
        }

        public ReportFileViewModel(ReportFile reportFile, BackupSetViewModel backupSetViewModel)
        {
            ReportFile = reportFile;
            BackupSetViewModel = backupSetViewModel;
        }

        public BackupSet.DeletionRequest GetDeletionRequest()
        {
            // The deletion request comes from the report file itself; this view model only passes
            // it on.
            return ReportFile.CreateDeletionRequest();
        }

    }
}
